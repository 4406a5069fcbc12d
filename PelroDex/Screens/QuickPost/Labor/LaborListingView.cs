/*
 * Blocks a server search on the labor listing when no advanced-option criteria are set, showing a
 * translated alert on the containing page instead; otherwise the base class search runs.
 */
using System;

namespace PelroDex.Screens.QuickPost.Labor {
    public class LaborListingView: EvriDor.UI.MIVATIXListingView {
        protected override void SearchButton_Clicked(object sender, EventArgs e) {
            if (!HasAdvancedOptionsData) {
                var title = EvriDor.MIVATIXUtility.Translate("iPadSystemMessages", "titleNoCriteria", "No Criteria");
                var message = EvriDor.MIVATIXUtility.Translate("iPadSystemMessages", "msgNoCriteria", "Server Search requires date range criteria from Advanced Options to retrieve past labor charges");
                EvriDor.MIVATIXUtility.FindContainingPage(this).DisplayAlert(title, message, EvriDor.MIVATIXUtility.OK_BUTTON_TITLE);
                return;
            }

            // Reached only when advanced options hold data.
            base.SearchButton_Clicked(sender, e);
        }
    }
}
