/*
 * Detail page for the task sheet; its constructor only loads the compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor.UI;
using EvriDor.DataModel;
using PelroDex.DataModel;

namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TaskSheetTab : MIVATIXDetailPage
	{
		public TaskSheetTab()
		{
			InitializeComponent();
		}
	}
}
