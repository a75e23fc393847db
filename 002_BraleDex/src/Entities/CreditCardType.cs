namespace BraleDex.Entities
{
    /// <summary>
    /// The brand of a credit card.
    /// </summary>
    public enum CreditCardType
    {
        Unknown,
        Visa,
        MasterCard,
        Amex
    }
}
