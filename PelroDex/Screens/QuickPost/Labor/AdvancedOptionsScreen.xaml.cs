/*
 * Code-behind for a compiled XAML page whose clicked handler resets both the dateFrom and dateTo
 * controls through ClearDate.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor.UI;
using PelroDex.DataModel;
using Newtonsoft.Json;

namespace PelroDex.Screens.QuickPost.Labor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancedOptionsScreen : MIVATIXAdvancedOptionsPage
    {
        public AdvancedOptionsScreen()
        {
            InitializeComponent();
        }
       
        void clicked(object sender, System.EventArgs e)
        {
            // Both bounds are cleared together, so no half-set date range remains.
            this.dateFrom.ClearDate();
            this.dateTo.ClearDate();
        }
    }

}
