/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor;
using EvriDor.UI;

using PelroDex.UI;

namespace PelroDex.Screens.WorkOrder.WorkOrder
{	
	public partial class AdvancedOptionsScreen : MIVATIXAdvancedOptionsPage
	{
		public AdvancedOptionsScreen ()
		{
			// Builds the XAML-declared controls, which can't be used before this call.
			InitializeComponent ();
		}
	}
}
