/*
 * Page subclass whose constructor only loads the layout declared in its XAML markup.
 */
using Xamarin.Forms;
using EvriDor.UI;

namespace PelroDex.Screens.WorkOrder.History
{
	public partial class TaskDetailScreen : MIVATIXDetailPage
	{
		public TaskDetailScreen()
		{
			InitializeComponent();
		}
	}
}
