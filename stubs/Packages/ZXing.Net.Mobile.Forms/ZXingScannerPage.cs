// Stand-in for the ZXing.Net.Mobile and ZXing.Net.Mobile.Forms packages (not served here): the camera
// reads the text the stand-in device sets in ZXingScannerPage.NextScan. While the page is shown and
// scanning, each frame (every 200 ms) looks for it and reports it once as a QR code.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool? AutoRotate { get; set; }
        public bool? TryHarder { get; set; }
        public List<BarcodeFormat> PossibleFormats { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        bool _shown;

        /// <summary>
        /// The text the camera reads next; cleared when reported.
        /// </summary>
        public static string NextScan { get; set; }

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null)
        {
        }

        public bool IsScanning { get; set; }

        public event ScanResultDelegate OnScanResult;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _shown = true;
            IsScanning = true;
            if (!ReadFrame())
                Device.StartTimer(TimeSpan.FromMilliseconds(200), () => _shown && !ReadFrame());
        }

        protected override void OnDisappearing()
        {
            _shown = false;
            IsScanning = false;
            base.OnDisappearing();
        }

        bool ReadFrame()
        {
            var text = NextScan;
            var handler = OnScanResult;
            if (!IsScanning || text == null || handler == null) return false;
            NextScan = null;
            handler(new Result(text, null, null, BarcodeFormat.QR_CODE));
            return true;
        }
    }
}
