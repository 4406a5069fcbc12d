/*
 * Drives a tabbed screen for one inspection area link, which is read from BusinessObject. The
 * point list is sorted by IrhIphId. Completing the area stamps IphDate and hands saving to
 * SaveClicked. When the completion status is not "C", technician preference 1134 and a
 * confirmation prompt decide first. After the link is assigned, the area's work order history is
 * pulled from the server and the listing is reloaded.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Collections.Generic;
using System.Linq;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using Newtonsoft.Json;
using Plugin.Media.Abstractions;
using PelroDex.DataModel;

namespace PelroDex.Screens.RoomInspection {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AreaDetailScreen : MIVATIXTabbedPage {

        public AreaDetailScreen() {
            InitializeComponent();

            // Each time the point list loads records, they are reordered ascending by IrhIphId
            // before display.
            PointList.CustomPostProcessFunction = (List<Object> records) => {
                return records.OrderBy(
                    (point) => (point as MIVATIXRoomInspectionAreaPointLink).IrhIphId
                ).ToList();
            };

        }

        public async void CompleteInspection_Clicked(object o, EventArgs e)
        {
            MIVATIXRoomInspectionAreaLink areaLink = this.BusinessObject as MIVATIXRoomInspectionAreaLink;
            // A "C" status code bypasses both the preference check and the confirmation prompt.
            if (areaLink.CompletionStatusCode.Equals("C"))
            {
                //iph_status should be 'C' when iph_date is not null (means it was completed)
                areaLink.IphDate = DateTime.Now;

                SaveClicked(o, e);
                return;
            }

            MIVATIXTechnicianPref pref = MIVATIXTechnicianPref.GetPreferenceById(1134);
            // If preference 1134 is absent, pref?.IntValue is null, and null == 0 is false, so the
            // user reaches the confirmation prompt instead of being blocked.
            if (pref?.IntValue == 0)
            {
                MIVATIXUtility.DisplayAlert(this,
                    MIVATIXUtility.Translate("iPadSystemMessages/titleCannotComplete", "Cannot Complete"),
                    MIVATIXUtility.Translate("iPadSystemMessage/msgCannotCompleteInspection", "This inspection cannot be completed until all inspection points have been completed"),
                    MIVATIXUtility.OK_BUTTON_TITLE);
                return;
            }

            //Confirm completion
            if (await MIVATIXUtility.FindContainingPage(this).DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/lblConfirm", "Confirm"),
                MIVATIXUtility.Translate("iPadSystemMessages/msgConfirmAllPointsNotComplete", "Some inspection points have not been completed. Are you sure you want to complete this inspection?"),
                MIVATIXUtility.CONFIRM_LABEL,
                MIVATIXUtility.CANCEL_BUTTON_TITLE))
            {
                // IphDate must be set before SaveClicked so that the save includes the completion
                // date.
                areaLink.IphDate = DateTime.Now;
                SaveClicked(o, e);
            }
        }


        public async void TakeSignature_Clicked(object o, EventArgs e)
        {
            MIVATIXRoomInspectionAreaLink areaLink = this.BusinessObject as MIVATIXRoomInspectionAreaLink;
            MIVATIXSignature sig = await MIVATIXSignaturePage.TakeSignatureForBusinessObject(this, this.BusinessObject);
            // A null result leaves the link untouched, so no signature id or sync status is
            // written.
            if(sig != null)
            {
                areaLink.SigItemId = sig.SigItemId;
                areaLink.SyncStatus = "2";
            }
        }

        public override void AfterBusinessObjectAssignment()
        {
            base.AfterBusinessObjectAssignment();
            MIVATIXRoomInspectionAreaLink areaLink = this.BusinessObject as MIVATIXRoomInspectionAreaLink;
            // The pull is not awaited, so the screen shows immediately, and the continuation runs
            // whether or not the pull succeeded.
            VStatic.For<MIVATIXRoomInspectionWorkOrderHistory>()
                .PullFromServerWithAPIPath($"/Execute/RoomInspectionWOListPull?areaLinkPk={areaLink.Id}", true)
                .ContinueWith((tmp) => {
                    // ContinueWith may run off the UI thread, so the listing reload is marshalled
                    // to the main thread.
                    Device.BeginInvokeOnMainThread(() => {
                        area_wo_listingView.ReloadData();
                        return;
                    });
                    return;
                });
        }
    }
}
