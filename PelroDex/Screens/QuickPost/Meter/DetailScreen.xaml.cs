namespace PelroDex.Screens.QuickPost.Meter {
public partial class DetailScreen : global::EvriDor.UI.MIVATIXDetailPage {
    public DetailScreen() {
        this.InitializeComponent();
    }
    public override void AfterBusinessObjectAssignment() {
        base.AfterBusinessObjectAssignment();
        var meterReading = this.BusinessObject as PelroDex.DataModel.MIVATIXMeterReading;
        // The cast result is used unchecked, so this page assumes its BusinessObject is always a
        // MIVATIXMeterReading.
        if (meterReading.IsUtilityReading == null) {
            // A null IsUtilityReading becomes false, so the reading starts as not a utility
            // reading.
            meterReading.IsUtilityReading = false;
        }
    }
}
}
