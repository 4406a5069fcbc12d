/*
 * A detail page whose constructor only loads its XAML-defined layout.
 */
using Xamarin.Forms;
using EvriDor.UI;

namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
	public partial class ChecklistDetailScreen : MIVATIXDetailPage
	{
		public ChecklistDetailScreen()
		{
			InitializeComponent ();
		}
	}
}
