namespace BraleDex.Helpers.Dialogs
{
    /// <summary>
    /// Payment choice stored as an int in Settings.TypePayment; Card and Paypal match the 0/1
    /// payload of the "gotoCard" message, None means nothing chosen yet.
    /// </summary>
    public enum PaymentType
    {
        None = -1,
        Card = 0,
        Paypal = 1
    }
}
