/*
 * Code-behind for a build-time-compiled XAML page deriving from MIVATIXListingPage; it only loads
 * its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor.UI;


namespace PelroDex.Screens.Inventory.Area
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListingScreen : MIVATIXListingPage
    {
        public ListingScreen()
        {
            // Creates the controls declared in the page's XAML; without this call the page shows
            // none of them.
            InitializeComponent();
        }
    }
}
