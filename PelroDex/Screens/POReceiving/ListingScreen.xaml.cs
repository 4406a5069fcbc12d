/*
 * Code-behind for a listing page that only loads its compiled XAML layout and adds no behaviour of
 * its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor.DataModel;
using EvriDor.UI;
using EvriDor;
using PelroDex.DataModel;

namespace PelroDex.Screens.POReceiving
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class ListingScreen : MIVATIXListingPage
	{
		public ListingScreen()
		{
			InitializeComponent ();
		}	
	}
}
