// Stand-in for the PayPal.Forms package (PayPal Mobile SDK and card.io, not served here).
// PayPal is billing: RequestFuturePayments answers that the user did not consent (Cancelled) unless a
// test has set NextFuturePayments. ScanCard reads the card the stand-in device gives in NextScan
// ("NUMBER MM/YYYY CVV"); with none set the scan is cancelled.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PayPal.Forms.Abstractions;

[assembly: InternalsVisibleTo("BraleDex.Tests")]

namespace PayPal.Forms.Abstractions
{
    public enum PayPalStatus { Cancelled, Successful, Error }

    public enum CardIOLogo { None }

    public enum CreditCardType { Unknown, Visa, Mastercard, Amex }

    public class FuturePaymentsResult
    {
        public PayPalStatus Status { get; set; }
        public string ErrorMessage { get; set; }
        public FuturePaymentsServerResponse ServerResponse { get; set; }
    }

    public class FuturePaymentsServerResponse
    {
        public FuturePaymentsResponse Response { get; set; }
    }

    public class FuturePaymentsResponse
    {
        /// <summary>
        /// The authorization code the app's server exchanges for PayPal future payments.
        /// </summary>
        public string Code { get; set; }
    }

    public class ScanCardResult
    {
        public PayPalStatus Status { get; set; }
        public Card Card { get; set; }
    }

    public class Card
    {
        public string CardNumber { get; set; }
        public string Cvv { get; set; }
        public int ExpiryMonth { get; set; }
        public int ExpiryYear { get; set; }
        public CreditCardType CardType { get; set; }
    }
}

namespace PayPal.Forms
{
    public static class CrossPayPalManager
    {
        public static PayPalManagerImplementation Current { get; } = new PayPalManagerImplementation();
    }

    public class PayPalManagerImplementation
    {
        /// <summary>
        /// The answer the next RequestFuturePayments gives; only a test sets it. Cleared when given.
        /// </summary>
        public static FuturePaymentsResult NextFuturePayments { get; internal set; }

        /// <summary>
        /// The card the next ScanCard reads, "NUMBER MM/YYYY CVV"; cleared when read.
        /// </summary>
        public static string NextScan { get; set; }

        public Task<FuturePaymentsResult> RequestFuturePayments()
        {
            var result = NextFuturePayments ?? new FuturePaymentsResult { Status = PayPalStatus.Cancelled };
            NextFuturePayments = null;
            return Task.FromResult(result);
        }

        public Task<ScanCardResult> ScanCard(CardIOLogo scanLogo)
        {
            var scan = NextScan;
            NextScan = null;
            if (string.IsNullOrWhiteSpace(scan))
                return Task.FromResult(new ScanCardResult { Status = PayPalStatus.Cancelled });

            var parts = scan.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            var expiry = parts[1].Split('/');
            var card = new Card
            {
                CardNumber = parts[0],
                ExpiryMonth = int.Parse(expiry[0]),
                ExpiryYear = int.Parse(expiry[1]),
                Cvv = parts[2],
                CardType = parts[0][0] == '4' ? CreditCardType.Visa
                    : parts[0][0] == '5' ? CreditCardType.Mastercard
                    : parts[0][0] == '3' ? CreditCardType.Amex
                    : CreditCardType.Unknown
            };
            return Task.FromResult(new ScanCardResult { Status = PayPalStatus.Successful, Card = card });
        }
    }
}
