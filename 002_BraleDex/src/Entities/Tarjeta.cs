namespace BraleDex.Entities
{
    /// <summary>
    /// A card to register; ExpireYear has four digits.
    /// </summary>
    public class Tarjeta
    {
        public long IdTarjeta { get; set; }

        public string CardNumber { get; set; }

        public string Csc { get; set; }

        public int ExpiresMonth { get; set; }

        public int ExpireYear { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public int PaymentType { get; set; }
    }
}
