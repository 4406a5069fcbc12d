using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor.UI;
using PelroDex.DataModel;
using Newtonsoft.Json;
using EvriDor;
using System.Linq;

namespace PelroDex.Screens.QuickPost.Material
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListingScreen : MIVATIXListingPage
    {
        public ListingScreen()
        {
            InitializeComponent();
            // Lists rows newest first by descending Id. The query casts every element to
            // MIVATIXWorkOrderPart, so any other item type throws InvalidCastException; an empty list
            // stays empty.
            qppart_list.CustomPostProcessFunction = lst =>
            {
                return (from MIVATIXWorkOrderPart x in lst
                        orderby x.Id descending
                        select x).ToList<object>();
            };
        }
    }

}
