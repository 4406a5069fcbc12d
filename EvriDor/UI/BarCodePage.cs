/*
 * Shows a barcode: a Done button sits above a web view, and the web view draws the value with a
 * jQuery barcode plugin from inline HTML. The two-argument constructor first runs the
 * parameterless one to build the layout, then fills in the web view. Done pops the page off the
 * navigation stack.
 */
using System;
using Xamarin.Forms;
namespace EvriDor.UI
{
    public class BarCodePage : MIVATIXContentPage
    {
        public BarCodePage()
        {
            MIVATIXStackLayout stackLayout = new MIVATIXStackLayout();
            MIVATIXButton btnDone = new MIVATIXButton();
            btnDone.Text = MIVATIXUtility.Translate("iPadSystemButtons/btnDone", "Done");
            BarCodeWebView = new WebView { VerticalOptions = LayoutOptions.FillAndExpand };
            stackLayout.Children.Add(btnDone);
            stackLayout.Children.Add(BarCodeWebView);
            this.Content = stackLayout;
            btnDone.Clicked += Btn_Clicked;
        }
        public WebView BarCodeWebView { get; set; }
        /// <summary>
        /// Chaining to this() creates BarCodeWebView, and SetupWebView writes to that property, so
        /// the Source assignment depends on this order.
        /// </summary>
        public BarCodePage(string barcode, string encoding) : this()
        {
            SetupWebView(barcode, encoding);
        }
        void SetupWebView(string barcode, string encoding)
        {
            HtmlWebViewSource html = new HtmlWebViewSource();
            // Relative script sources such as jquery.js resolve against the Android asset folder.
            html.BaseUrl = "file:///android_asset/";
            html.Html = "<html><head>" +
                "<script type='text/javascript' src='jquery.js'></script>" +
                "<script type='text/javascript' src='jquery-barcode.js'></script>" +
                "</head><body>" +
                "<center><div id='barcode' ></div></center>" +
                "<script type='text/javascript'>$('#barcode').barcode('" + EscapeForScript(barcode) + "', '" + EscapeForScript(encoding) + "', {'barHeight':75,'barWidth':2,'showHRI':true});</script>" +
                "</body></html>";
            BarCodeWebView.Source = html;
        }
        static string EscapeForScript(string value)
        {
            if (value == null)
            {
                return null;
            }
            // Backslashes are doubled first so the ones added for quotes are not doubled again.
            // Quotes are escaped for the single-quoted script literal, and < becomes \x3C so a
            // value containing </script> cannot close the script block. For example, a'b becomes
            // a\'b. A null result concatenates as empty text.
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("<", "\\x3C");
        }
        public string BarCodeString { get; set; }
        public string BarCodeEncoding { get; set; }
        public override void PageDidLoad()
        {
            base.PageDidLoad();
        }
        void Btn_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
