using Xamarin.Forms;
using EvriDor.UI;
using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.Screens.Debug.Langstrings
{
	public partial class ListingScreen : MIVATIXListingPage
    {
        /// <summary>
        /// Read-only MIVATIXLangstring listing whose columns, source and settings come from the XAML.
        /// </summary>
        public ListingScreen()
        {
            InitializeComponent();
        }
    }
}
