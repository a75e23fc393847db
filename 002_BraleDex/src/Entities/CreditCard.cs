/*
 * Holds card details as entered, plus a redacted number stored separately; nothing here derives
 * one from the other.
 */
namespace BraleDex.Entities
{
    public class CreditCard
    {
        public virtual CreditCardType CardType { get; set; }

        public int ExpiryYear { get; set; }

        public string Cvv { get; set; }

        public string CardholderName { get; set; }

        public string CardNumber { get; set; }

        public int ExpiryMonth { get; set; }

        public string RedactedCardNumber { get; set; }
    }
}
