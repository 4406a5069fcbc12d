/*
 * Code-behind for a Xamarin.Forms page whose layout comes from paired XAML markup.
 */
using EvriDor.UI;
using PelroDex.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens.Inventory.ITEquipment
{
    public partial class ListingScreen : MIVATIXListingPage
    {
        /// <summary>
        /// InitializeComponent builds the XAML-declared controls.
        /// </summary>
        public ListingScreen(){ InitializeComponent(); }
	}
}
