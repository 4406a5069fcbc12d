/*
 * Code-behind for a tabbed page whose content is defined entirely in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor.UI;
using PelroDex.UI;
namespace PelroDex.Screens.Inventory.BiomedEquipment
{
	public partial class DetailScreen : global::EvriDor.UI.MIVATIXTabbedPage
	{
public DetailScreen ()
		{
			// Builds the controls declared in XAML; without this call the page stays empty.
			InitializeComponent ();
		}

	}
}
