/*
 * Turns an inspection check into a new work order with one task and one task trade, and makes the
 * order this page's business object. Most values come from the check's own defaults, then from its
 * inspection's defaults, then from the repair center and job library records in the shared
 * database. The check and order are tied both ways by id and number. All fields are set first,
 * then the three objects are linked and the remaining loading is awaited.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PelroDex.DataModel;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;

namespace PelroDex.Screens.GeneralInspection
{
	/// <summary>
	/// Convert to work order.
	/// </summary>
	public partial class ConvertToWorkOrder : MIVATIXDetailPage
	{
		public async Task InitializeFromCheck (MIVATIXGenInspectionCheckResult chk)
		{
			var db = MIVATIXUtility.SharedDbConnection;

			string firstComment = WorkOrderTaskComment?.WotComment;


			//**Original Data Save Section

			var girItemResult = chk.ItemResult;
			var gir = girItemResult.SectionResult.InspectionResult;

			var wo = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrder> ();
			var wotask = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderTask> ();
			var wotask_trade =
			MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderTaskTrade> ();
			BusinessObject = wo;


			// The number must exist before it is copied to the check below and to the task later.
			wo.AutogenerateTemporaryWONumber ();
			wo.SkipTaskCheck = true;
			AdditionalManagedObjects.Add (wo);
			wo.MarkAsDeviceOriginated ();
			wo.MobileGcrId = chk.Id;
			chk.WoNumber = wo.WoNumber;
			// The check is recorded as not passed and as applicable once it is converted.
			chk.GcrPassed = 0;
			chk.GcrNotApplicable = false;
			wo.MobileGinId = gir.Id;
			wo.GcrId = chk.Id;
			wo.WoRequestor = MIVATIXUtility.UserFirstLastName;
			wo.WoRequestorEmail = MIVATIXPersonnel.CurrentTech?.WkEmail;
			wo.MobileOrigWoNumber = gir.WorkOrderTask.WoNumber;

			// Each pair of id and display text comes from the same source, so the shown name
			// always matches the stored id.
			if (chk.GcrDefaultRcId != null) {
				wo.WoRcId = chk.GcrDefaultRcId;
				wo.RcName = chk.RcName;
			} else {
				wo.WoRcId = gir.GinDefaultRcId;
				wo.RcName = gir.RcName;
			}

			if (chk.GcrDefaultPriId != null) {
				wo.WoPriId = chk.GcrDefaultPriId;
				wo.PriDescription = chk.PriDescription;
			} else {
				wo.WoPriId = gir.GinDefaultPriId;
				wo.PriDescription = gir.PriDescription;
			}

			if (chk.GcrDefaultWcId != null) {
				wo.WoWcCombinedId = chk.GcrDefaultWcId;
				wo.WcDescription = chk.WcDescription;
				// The status id is copied only in refresh mode, and only when the check supplies
				// the work class.
				if (MIVATIXUtility.IsRefresh) {
					wo.WoWcsId = chk.GcrDefaultWcsId;
				}
			} else {
				wo.WoWcCombinedId = gir.GinDefaultWcId;
				wo.WcDescription = gir.WcDescription;
			}

			// Starts as false. A repair center can only switch it to true, because a false or null
			// charge default leaves it unchanged.
			wo.WoCharge = false;

			if (wo.WoRcId != null) {
				var rcs = db.QueryForRecords<MIVATIXRepairCenter>(
					new Dictionary<string, object> {
						{ "Id", wo.WoRcId },
					}
				);
				// Repair center values fill only priority and work class ids still null after the
				// check and inspection defaults. No description is set for them here.
				if (rcs.Count > 0) {
					var rc = rcs [0];
					if (wo.WoPriId == null) {
						wo.WoPriId = rc.RcPriId;
					}
					if (wo.WoWcCombinedId == null) {
						wo.WoWcCombinedId = rc.RcWcId;
					}
					if (rc.RcChargeDef == true) {
						wo.WoCharge = rc.RcChargeDef;
					}
				}
			}

			var itemType = girItemResult.GirItemTypeId;
			if (itemType != null) {
				long itemTypeId = itemType.GetValueOrDefault ();
				// Item types 7 to 10 each write the item id and tag text into their own set of
				// fields. Any other value leaves these fields untouched.
				switch (itemTypeId) {
					case 7:
						wo.WoFuId = girItemResult.GirItemId;
						wo.FuUnitNumber = girItemResult.TagNumber;
						wo.FuDescription = girItemResult.TagDescription;
						wo.WoItemTypeId = girItemResult.GirItemTypeId;
						break;
					case 8:
						wo.WoFfId = girItemResult.GirItemId;
						wo.FfDescription = girItemResult.TagDescription;
						wo.WoItemTypeId = girItemResult.GirItemTypeId;
						break;
					case 9:
						wo.WoFbId = girItemResult.GirItemId;
						wo.FbCode = girItemResult.TagNumber;
						wo.FbName = girItemResult.TagDescription;
						wo.WoItemTypeId = girItemResult.GirItemTypeId;
						break;
					case 10:
						wo.WoFdId = girItemResult.GirItemId;
						wo.FdCode = girItemResult.TagNumber;
						wo.FdName = girItemResult.TagDescription;
						wo.WoItemTypeId = girItemResult.GirItemTypeId;
						break;
				}
			}

			// A null type id fails every comparison and skips this block. Negative ids also match
			// neither range.
			if (girItemResult.GirItemTypeId >= 0 && girItemResult.GirItemTypeId <= 6 || girItemResult.GirItemTypeId > 10) {
				wo.WoItemTypeId = girItemResult.GirItemTypeId;
				wo.WoTagId = girItemResult.GirItemId;
				wo.WoTagNumber = girItemResult.TagNumber;
				wo.WoTagDescription = girItemResult.TagDescription;
				
				// Offline, for any type but 3, the location fields are copied from the
				// inspection's own work order, overwriting the switch above.
				if (!(MIVATIXUtility.IsNetworkReachable ())) {
				if (girItemResult.GirItemTypeId != 3) {
					var tmpWo = gir.WorkOrder;
					wo.WoFuId = tmpWo.WoFuId;
					wo.FuUnitNumber = tmpWo.FuUnitNumber;
					wo.FuDescription = tmpWo.FuDescription;
					wo.FuRoomNumber = tmpWo.FuRoomNumber;

					wo.WoFfId = tmpWo.WoFfId;
					wo.FfCode = tmpWo.FfCode;
					wo.FfDescription = tmpWo.FfDescription;

					wo.WoFbId = tmpWo.WoFbId;
					wo.FbCode = tmpWo.FbCode;
					wo.FbName = tmpWo.FbName;

					wo.WoFdId = tmpWo.WoFdId;
					wo.FdCode = tmpWo.FdCode;
					wo.FdName = tmpWo.FdName;
				}
				}
			}

			wotask.MarkAsDeviceOriginated ();
			wotask.WotaskWoId = wo.Id;
			wotask.WoNumber = wo.WoNumber;

			if (chk.GcrDefaultFoId != null) {
				wotask.WotaskFoId = chk.GcrDefaultFoId;
				wotask.FoDescription = chk.FoDescription;
			} else {
				wotask.WotaskFoId = gir.GinDefaultFoId;
				wotask.FoDescription = gir.FoDescription;
			}

			if (chk.GcrDefaultFtrId != null) {
				wotask_trade.WotradeFtrId = chk.GcrDefaultFtrId;
				wotask_trade.FtrDescription = chk.FtrDescription;
			} else {
				wotask_trade.WotradeFtrId = gir.GinDefaultFtrId;
				// This branch takes both the trade id and the description from the inspection.
				wotask_trade.FtrDescription = gir.FtrDescription;
			}

			if (wotask.WotaskFoId != null) {
				var jobs = db.QueryForRecords<MIVATIXJobLibrary>(
					new Dictionary<string, object> {
						{ "Id", wotask.WotaskFoId },
					}
				);
				if (jobs.Count > 0) {
					var job = jobs[0];
					wotask.WotaskFjCombinedId = job.FoFjId;
					wotask.FjDescription = job.FjDescription;

					var pref = MIVATIXTechnicianPref.GetPreferenceById(1032);
					// When preference 1032 holds 1, the job description becomes the requested
					// action, and the check text is appended after it.
					if (pref?.IntValue == 1) {
						wo.WoActionRequested = job.FoDescription;
					}
				}
			}
			// With no prior action, the text starts with a line break. A check described as "Leak"
			// gives "\nCheck: Leak", assuming the translation returns its default text.
			if (String.IsNullOrWhiteSpace (wo.WoActionRequested)) {
				wo.WoActionRequested =
					"\n" + MIVATIXUtility.Translate ("mGOGenInspectionConvertToWO/lblCheck", "Check: ") +
					chk.GcrDescription;

			} else {
				wo.WoActionRequested +=
					"\n" + MIVATIXUtility.Translate ("mGOGenInspectionConvertToWO/lblCheck", "Check: ") +
					chk.GcrDescription;

			}
			if (!String.IsNullOrWhiteSpace (chk.GcrValue)) {
				wo.WoActionRequested += "\n" + MIVATIXUtility.Translate ("mGOGenInspectionConvertToWO/lblCheck", "Value: ") + chk.GcrValue;
			}
			if (!String.IsNullOrWhiteSpace (chk.GcrComments)) {
				wo.WoActionRequested += "\n" + MIVATIXUtility.Translate ("mGOGenInspectionConvertToWO/lblCheck", "Comments: ") + chk.GcrComments;
			}
			wo.WoRequestDate = DateTime.Now;
			// A due date is set only when the priority has both an interval type and an interval.
			// Otherwise the task keeps whatever due date it had.
			if (wo.WoPriId != null && wo.Priority.PriDueIntervalType != null && wo.Priority.PriDueInterval != null) {
				wotask.WotaskDueDate = wo.Priority.AddPriorityTime (wo.WoRequestDate);
			}

			// This runs after every field is set, so the links see the final ids.
			SetupBasicRelationships (wo, wotask, wotask_trade);
			await MoreLoading ();
		}
	}
}
