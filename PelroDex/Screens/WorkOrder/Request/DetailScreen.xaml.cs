using Xamarin.Forms.Xaml;
using EvriDor.UI;

namespace PelroDex.Screens.WorkOrder.Request
{
    /// <summary>
    /// A service request, typically created from an item's "Create Request" option.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailScreen : MIVATIXDetailPage
    {
        public DetailScreen()
        {
            InitializeComponent();
        }
    }
}
