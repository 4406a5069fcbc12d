using Xamarin.Forms;

using EvriDor.UI;

using PelroDex.Screens.Inventory;

namespace PelroDex.Screens.Inventory.Vehicle {
	/// <summary>
	/// This is the detail page for a vehicle.
	/// </summary>
	public partial class DetailScreen : MIVATIXTabbedPage {

		///////////////////////////////////////////////////////////////////////////
		// Constructors and Destructors
		///////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Create a detail page for editing a vehicle.
		/// </summary>
		public DetailScreen() {
			// Builds the tabs, conversion options and field bindings declared in
			// DetailScreen.xaml; all screen behaviour comes from that markup and the base page.
			InitializeComponent();
		}

	}
}
