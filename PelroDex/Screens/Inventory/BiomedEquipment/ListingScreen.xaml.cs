/*
 * Listing page whose constructor does nothing beyond loading its paired XAML markup.
 */
using System.Resources;

using Xamarin.Forms;
using EvriDor.UI;

namespace PelroDex.Screens.Inventory.BiomedEquipment
{
    public partial class ListingScreen : MIVATIXListingPage
    {
        public ListingScreen()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
