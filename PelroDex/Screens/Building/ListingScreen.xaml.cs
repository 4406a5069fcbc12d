using Xamarin.Forms;

using EvriDor;
using EvriDor.UI;

namespace PelroDex.Screens.Building
{
    // Página para navegar sobre os nossos dados...
    public partial class ListingScreen : MIVATIXListingPage
    {
        public ListingScreen() : base()
        {
            // Loads the XAML, which supplies the listing view, filter and fields.
            InitializeComponent();
        }
    }
}
