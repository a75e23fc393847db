namespace BraleDex.Entities
{
    /// <summary>
    /// A stored payment method; IdTipo is 64 for a card and 65 for PayPal.
    /// </summary>
    public class MetodoPago
    {
        public long? IdMetodoPago { get; set; }

        public int IdTipo { get; set; }

        public bool IsPaypal { get; set; }

        public string CardNumber { get; set; }

        public string ExpireText { get; set; }

        public string CardType { get; set; }

        public string TextoPrincipal { get; set; }
    }
}
