/*
 * Code-behind for a compiled XAML page deriving from MIVATIXListingPage; it only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor.UI;
namespace PelroDex.Screens.Inventory.Asset
{	
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ListingScreen : MIVATIXListingPage
	{	
		public ListingScreen ()
		{
			// Builds the XAML-declared controls, so named elements exist only after this call.
			InitializeComponent ();
		}
	}
}
