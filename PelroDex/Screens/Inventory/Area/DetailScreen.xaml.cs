/*
 * Code-behind whose whole layout comes from the paired XAML, loaded when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor.UI;
using PelroDex.UI;

namespace PelroDex.Screens.Inventory.Area
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DetailScreen : EvriDor.UI.MIVATIXTabbedPage
	{
		public DetailScreen()
		{
			// Builds the XAML-declared elements; named ones stay null until this runs.
			InitializeComponent();
		}
	}
}
