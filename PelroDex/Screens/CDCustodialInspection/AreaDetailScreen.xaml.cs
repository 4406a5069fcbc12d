/*
 * Screen for an inspection area link, with two handlers that act on the page's bound business
 * object. Completing the inspection sets IphDate to the current time and then calls the page's
 * SaveClicked, either at once or after a preference check and a confirmation. Taking a signature
 * copies the captured signature's id onto the link and sets its sync status, without calling save.
 */
using System;
using Xamarin.Forms;
using EvriDor.UI;
using EvriDor;
using EvriDor.DataModel;
using PelroDex.DataModel;
using PelroDex.Screens;
using PelroDex.Screens.RoomInspection;


namespace PelroDex.Screens.CDCustodialInspection
{
	public partial class AreaDetailScreen : MIVATIXTabbedPage
	{
		public AreaDetailScreen ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Status "C" stamps the completion date and saves. Otherwise, when technician preference
		/// 1134 exists with value 0, completion is refused. In all other cases the inspector is
		/// asked to confirm that some points are unfinished, and a confirmed area is completed.
		/// </summary>
		public async void CompleteInspectionPressed(object o, EventArgs e) {
			// Both handlers assume the bound object is a room inspection area link; the as cast
			// gives null for any other type.
			MIVATIXRoomInspectionAreaLink cdAreaLink = this.BusinessObject as MIVATIXRoomInspectionAreaLink;

			if (cdAreaLink.CompletionStatusCode.Equals ("C")) {
				cdAreaLink.IphDate = DateTime.Now;
				SaveClicked (o, e);
			} else if(MIVATIXTechnicianPref.GetPreferenceById(1134) != null && MIVATIXTechnicianPref.GetPreferenceById(1134).IntValue == 0) {
				// On this path nothing is stamped or saved; the alert only informs.
				MIVATIXUtility.DisplayAlert(this, MIVATIXUtility.Translate(@"iPadSystemMessages/titleCannotComplete", "Cannot Complete"), MIVATIXUtility.Translate(@"iPadSystemMessage/msgCannotCompleteInspection", "This inspection cannot be completed until all inspection points have been completed"), MIVATIXUtility.OK_BUTTON_TITLE);
			} else {
				// Cancelling returns before IphDate is set, leaving the link unchanged.
				if (!await MIVATIXUtility.FindContainingPage(this).DisplayAlert(MIVATIXUtility.Translate(@"iPadSystemMessages/lblConfirm", "Confirm"), MIVATIXUtility.Translate(@"iPadSystemMessages/msgConfirmAllPointsNotComplete", "Some inspection points have not been completed. Are you sure you want to complete this inspection?"), MIVATIXUtility.CONFIRM_LABEL, MIVATIXUtility.CANCEL_BUTTON_TITLE)) {
					return;
				}
				cdAreaLink.IphDate = DateTime.Now;
				SaveClicked (o, e);
			}
		}

		public async void TakeSignaturePressed(object o, EventArgs e) {
			MIVATIXRoomInspectionAreaLink cdAreaLink = this.BusinessObject as MIVATIXRoomInspectionAreaLink;
			MIVATIXSignature sig = await MIVATIXSignaturePage.TakeSignatureForBusinessObject(this, this.BusinessObject, false, null);
			// A null signature leaves the link untouched.
			if(sig != null)
			{
				cdAreaLink.SigItemId = sig.SigItemId;
				cdAreaLink.SyncStatus = "2";
			}
		}
	}
}
