// Stand-in for the ZXing.Net.Mobile.Forms package (not served by any registry here).
// There is no camera to scan with: the host hands in the scanned text through ReportScan,
// and the page raises OnScanResult with a ZXing.Result while it is scanning.
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Called with each code that is read.
    /// </summary>
    public delegate void ScanResultDelegate(Result result);

    /// <summary>
    /// The scanner page.
    /// </summary>
    public class ZXingScannerPage : ContentPage
    {
        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; } = true;

        /// <summary>
        /// Reports a code read by the (host's) scanner.
        /// </summary>
        public void ReportScan(string text)
        {
            if (IsScanning)
            {
                OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.CODE_128));
            }
        }
    }
}
