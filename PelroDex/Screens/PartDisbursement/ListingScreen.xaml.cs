/*
 * Code-behind for a XAML page deriving from MIVATIXListingPage; construction loads its
 * markup-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor;
using EvriDor.UI;

namespace PelroDex.Screens.PartDisbursement
{
	public partial class ListingScreen : MIVATIXListingPage
	{
        public ListingScreen()
        {
            InitializeComponent();
        }
    }
}
