/*
 * Code-behind whose constructor only loads the page's XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor.UI;

namespace PelroDex.Screens.Inventory.Vehicle
{
    public partial class ListingScreen : MIVATIXListingPage
    {
        public ListingScreen()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
