/*
 * Detail page for a meter reading; once its business object is assigned, the reading is marked as
 * a utility reading if that flag is still unset.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor.UI;
using PelroDex.DataModel;

namespace PelroDex.Screens.QuickPost.UtilityMeter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailScreen : MIVATIXDetailPage
    {
        public DetailScreen()
        {
            InitializeComponent();
        }

        public override void AfterBusinessObjectAssignment()
        {
            base.AfterBusinessObjectAssignment();

            // The cast assumes this screen is bound to a MIVATIXMeterReading.
            MIVATIXMeterReading lBusinessMeterReading = (this.BusinessObject as MIVATIXMeterReading);

            // Only an unset flag is defaulted to true, so an explicit false already on the reading
            // is kept.
            if (!lBusinessMeterReading.IsUtilityReading.HasValue)
                lBusinessMeterReading.IsUtilityReading = true;
        }
    }
}
