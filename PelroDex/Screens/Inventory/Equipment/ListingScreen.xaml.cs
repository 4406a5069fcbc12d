/*
 * Code-behind for a build-time-compiled XAML page that adds nothing to its MIVATIXListingPage
 * base.
 */
using EvriDor.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens.Inventory.Equipment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListingScreen : MIVATIXListingPage
    {
		public ListingScreen()
		{
			// Builds the controls declared in the paired XAML markup.
			InitializeComponent();
		}
    }
}
