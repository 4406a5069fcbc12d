using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor;
using EvriDor.UI;
using EvriDor.DataModel;

using PelroDex.DataModel;

namespace PelroDex.Screens.CDCustodialRefresh
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CDAreaDetailRefresh : MIVATIXTabbedPage
    {
        public CDAreaDetailRefresh()
        {
            InitializeComponent();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Used for debugging
            EvriDor.DataModel.MIVATIXBusinessObject bo = this.BusinessObject;
        }


        /// <summary>
        /// The handler is async void because it is wired to a XAML Activated event.
        /// </summary>
        public async void CompleteInspectionPressed(object o, EventArgs e)
        {

            TMACDAreaLinkRefresh webBO = this.BusinessObject as TMACDAreaLinkRefresh;

            // If this is already flagged as complete, only record the time INSPECTED (which may be
            // different from the time completed) and save.

            if (webBO.CompletionStatusCode.Equals("C"))
            {
                // Only the inspection time is refreshed here; the completion status is already "C"
                // and is left unchanged.
                webBO.IphDate = DateTime.Now;
                SaveClicked(o, e);
                return;
            }

            //  Configurable pref to prevent inspector from completing area before all inspection points are done
            if (EvriDor.DataModel.MIVATIXTechnicianPref.GetPreferenceById(1134)?.IntValue == 0)
            {
                MIVATIXUtility.DisplayAlert(this, MIVATIXUtility.Translate("iPadSystemMessages/titleCannotComplete", "Cannot Complete"), MIVATIXUtility.Translate("iPadSystemMessage/msgCannotCompleteInspection", "This inspection cannot be completed until all inspection points have been completed"), MIVATIXUtility.OK_BUTTON_TITLE);
                return;
            }
            else { 
                // The confirmation is shown on the containing page rather than this tab; answering
                // Cancel returns without saving.
                if (await MIVATIXUtility.FindContainingPage(this).DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/lblConfirm", "Confirm"),
                    MIVATIXUtility.Translate("iPadSystemMessages/msgConfirmAllPointsNotComplete", "Some inspection points have not been completed. Are you sure you want to complete this inspection?"),
                    MIVATIXUtility.CONFIRM_LABEL, MIVATIXUtility.CANCEL_BUTTON_TITLE) == false)
                {
                    return;
                }
            }

            webBO.IphDate = DateTime.Now;
            SaveClicked(o, e);
        }


        /// <summary>
        /// Takes a signature for the area and, once one is taken, links it and flags the
        /// area so that its attachments are uploaded.
        /// </summary>
        public async void TakeSignaturePressed(object o, EventArgs e)
        {
            TMACDAreaLinkRefresh webBO = this.BusinessObject as TMACDAreaLinkRefresh;


            // A null result means no signature was taken, so the area is left untouched.
            MIVATIXSignature sig = await MIVATIXSignaturePage.TakeSignatureForBusinessObject(this, this.BusinessObject, false, (int)MIVATIXItemType.RoomInspection);
            if (sig != null)
            {
                webBO.SigItemId = sig.SigItemId;
                // Setting SyncStatus to "2" is what flags the area so its attachments, including
                // this signature, are queued for upload.
                webBO.SyncStatus = "2";
            }


        }
    }
}
