/*
 * Declares three models for work order transactions: labor entries, parts posted to a work order,
 * and parts required by a task. Each feed-named property is bound by attribute to a server feed
 * field, and `[SQLite.Ignore]` properties are computed from stored foreign keys through
 * `BelongsToLookup`. A new labor record is prefilled from the current technician in
 * `InitializeNewObject`, and `SetupDetailsFromTask` can then rebind it to a work order task and
 * choose a trade for it. Validation on the labor and required-part models sets or clears named
 * transient errors, so each check reflects only the current field values. Required parts can also
 * be pulled from the server for a single work order.
 */
using System;
using System.Collections.Generic;
using EvriDor.DataModel;
using System.Threading.Tasks;
using System.Linq;
using EvriDor;
using SQLite;
using PelroDex.Screens.QuickPost.Labor;

namespace PelroDex.DataModel
{
	/// <summary>
	/// Labor time posted by a technician, optionally against a work order and task; the display
	/// number is the work order number.
	/// </summary>
	[MIVATIXSyncableModel]
	[MIVATIXFeedCategory("TransactionBusinessObjects")]
	[MIVATIXFeedClass("WorkOrderLabor")]
	[MIVATIXFeedName("f_workorderLabor")]
	[MIVATIXPrefix("Fwor")]
	[MIVATIXPrimaryKeyFeedName("fwor_pk")]
	[MIVATIXListingScreenType(typeof(ListingScreen))]
	[MIVATIXDetailScreenType(typeof(PelroDex.Screens.QuickPost.Labor.DetailScreen))]
	[MIVATIXItemTypeId(81)]
	public class MIVATIXWorkOrderLabor : MIVATIXBusinessObject
	{
		public override string RecordNumberForDisplay {
			get {
				return FworWoNumber;
			}
		}

		/// <summary>
		/// Runs the base initialization first and then copies defaults from the current technician.
		/// The trade is chosen in this order: the technician's default trade, then the only trade
		/// link, then the first link flagged preferred. The transaction date is set to now even
		/// when there is no current technician.
		/// </summary>
		public override void InitializeNewObject ()
		{
			base.InitializeNewObject ();

			MIVATIXPersonnel currentTech = MIVATIXPersonnel.CurrentTech;

			if (currentTech != null) {
				FworWkId = currentTech.Id;
				WkLastFirstName = currentTech.WkLastFirstName;
				FworCstId = currentTech.WkCstId;
				CstCode = currentTech.CstCode;
				FworShftId = currentTech.WkShftId;

				// Default position and trade are read only when the server API version is at least
				// 5.1.45; on older versions `FworFtrId` stays unset here and the trade-link
				// fallback below decides it.
				if (MIVATIXUtility.ApiVersionAtLeast ("5.1.45")) {
					if (currentTech.DefaultPositionId != null) {
						FworPosId = currentTech.DefaultPositionId;
					}

				}

				if (MIVATIXUtility.ApiVersionAtLeast ("5.1.45")) {
					if (currentTech.DefaultTradeId != null) {
						FworFtrId = currentTech.DefaultTradeId;
						FtrDescription = currentTech.DefaultTradeDescription;
					}
				}

				// Fallback when no default trade was applied. If the technician has no trade
				// links, or several links and none is preferred, the trade stays null.
				if (FworFtrId == null) {
					List<MIVATIXPersonnelTradeLink> tradeList = currentTech.PersonnelTradeLinks;
					// With exactly one link, that link's trade is used whether or not it is
					// flagged preferred.
					if (tradeList.Count == 1) {
						MIVATIXPersonnelTradeLink link = tradeList.Last ();
						FworFtrId = link.WkftrFtrId;
					} else {
						foreach (var link in tradeList) {
							if (link.WkftrPreferred) {
								FworFtrId = link.WkftrFtrId;
								break;
							}
						}
					}
				}
			}

			FworTransDate = DateTime.Now;
		}

		private string availableTradesForCurrentTask = null;

		#region Attributes

		[MIVATIXFeedName ("fwor_ftr_fk")]
		public long? FworFtrId
		{
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_hours")]
		public double? FworHours
		{
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_ti_fk")]
		public long? FworTiId
		{
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_wk_fk")]
		public long? FworWkId
		{
			get;
			set;
		}

		[MIVATIXFeedName ("cst_code")]
		public string CstCode
		{
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_cst_fk")]
		public long? FworCstId
		{
			get;
			set;
		}

		[MIVATIXFeedName ("fo_description")]
		public string FoDescription
		{
			get;
			set;
		}

		[MIVATIXFeedName ("ftr_description")]
		public string FtrDescription
		{
			get;
			set;
		}

		[MIVATIXFeedName ("shft_code")]
		public string ShftDescription
		{
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_closeSchedule")]
		public bool FworCloseSchedule {
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_closeTask")]
		public bool FworCloseTask {
			get;
			set;
		}

		[MIVATIXFeedName ("fo_code")]
		public string FoCode {
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_pos_fk")]
		public long? FworPosId {
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_finishTask")]
		public bool FworFinishTask {
			get;
			set;
		}

		[MIVATIXFeedName ("clear_open_distributions_on_close")]
		public bool ClearOpenDistributionsOnClose {
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_class_fk")]
		public long? FworClassId {
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_tassgn_fk")]
		public long? FworTassgnId {
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_laborComments")]
		public string FworLaborComments {
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_noCharge")]
		public bool FworNoCharge {
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_shft_fk")]
		public long? FworShftId {
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_transDate")]
		public DateTime? FworTransDate {
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_woTask_fk")]
		public long? FworWotaskId {
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_xCoordinate")]
		public double? FworXCoordinate {
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_yCoordinate")]
		public double? FworYCoordinate {
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_beginingxCoordinate")]
		public double? FworBeginningXCoordinate {
			get;
			set;
		}

		[MIVATIXFeedName ("fwor_beginingyCoordinate")]
		public double? FworBeginningYCoordinate {
			get;
			set;
		}

		[MIVATIXFeedName ("wk_Name")]
		public string WkLastFirstName {
			get;
			set;
		}

		[MIVATIXFeedName ("woPKForMobile")]
		public long? FworWoId {
			get;
			set;
		}

		[MIVATIXFeedName ("taskComments")]
		public string TaskComments {
			get;
			set;
		}

		[MIVATIXFeedName ("wo_number")]
		public string FworWoNumber {
			get;
			set;
		}

		[MIVATIXFeedName ("didSaveLaborToNewWorkOrder")]
		public bool DidSaveLaborToNewWorkOrder {
			get;
			set;
		}

		#endregion

		#region Validation

		/// <summary>
		/// Overridden to return true for every labor record.
		/// </summary>
		public override bool WaitForAllFksBeforePushing {
			get {
				return true;
			}
		}
		/// <summary>
		/// Runs two independent checks, each owning its own transient error key, so fixing one
		/// field clears only its own message.
		/// </summary>
		public override void PerformInternalValidation ()
		{
			base.PerformInternalValidation ();

			// Only labor tied to a work order is checked. A non-productive time type is removed
			// from the record as well as reported.
			if (FworWoId != null) {
				if (TimeType != null && !TimeType.TiProductiveTime) {
					FworTiId = null;
					SetTransientError ("IndirectTimeTypeError", MIVATIXUtility.Translate ("iPadSystemMessages/msgIndirectTimeType", "Indirect time type prohibited for direct labor."));
				} else {
					ClearTransientError ("IndirectTimeTypeError");
				}
			}

			// Example: a date one day ahead on productive labor with `FworWoId` set sets the error
			// and returns before the clear below. A future date on non-productive labor, or on
			// labor without a work order, reaches the clear.
			if (FworTransDate != null && FworTransDate > DateTime.Now) {
				if (TimeType != null && TimeType.TiProductiveTime) {
					if (FworWoId != null) {
						SetTransientError ("DeviceFutureDateCompareError", MIVATIXUtility.Translate ("iPadSystemMessages/msgNoFutureDates", "Future dates are not permitted for productive labor"));
						return;
					}
				}
			}

			ClearTransientError ("DeviceFutureDateCompareError");
		}

		#endregion

		#region Custom Properties

		/// <summary>
		/// Each access resolves the object again from the current foreign key, so changing
		/// `FworWoId` changes what this returns.
		/// </summary>
		[SQLite.Ignore]
		public MIVATIXWorkOrder WorkOrder {
			get{ return BelongsToLookup<MIVATIXWorkOrder>(FworWoId); }
		}

		[SQLite.Ignore]
		public MIVATIXWorkOrderTask WorkOrderTask {
			get{ return BelongsToLookup<MIVATIXWorkOrderTask>(FworWotaskId); }
		}

		[SQLite.Ignore]
		public MIVATIXTimeType TimeType {
			get{ return BelongsToLookup<MIVATIXTimeType>(FworTiId); }
		}

		[SQLite.Ignore]
		public MIVATIXPersonnel LaborTech {
			get{ return BelongsToLookup<MIVATIXPersonnel>(FworWkId); }
		}

		[SQLite.Ignore]
		public MIVATIXWorkOrder ActiveWorkOrder {
			get {
				return WorkOrder;
			}
		}

		[SQLite.Ignore]
		public MIVATIXWorkOrderTask ActiveWorkOrderTask {
			get {
				return WorkOrderTask;
			}
		}

		/// <summary>
		/// True only when technician preference 1180 exists and its `BoolValue` is true. A missing
		/// preference or a null value gives false.
		/// </summary>
		[SQLite.Ignore]
		public bool AllowPostForOtherTechs
		{
			get
			{
				return MIVATIXTechnicianPref.GetPreferenceById (1180)?.BoolValue == true;
			}
		}

		/// <summary>
		/// FworWkId is assigned before the trade step because LaborTech, which that step reads, is
		/// looked up from FworWkId. This overwrites any technician chosen earlier with
		/// MIVATIXUtility.WkId.
		/// </summary>
		public void SetupDetailsFromTask(MIVATIXWorkOrderTask tsk)
		{
			FworWotaskId = tsk.Id;
			FworWoId = tsk.WotaskWoId;
			FworWkId = MIVATIXUtility.WkId;
			FoCode = tsk.FoCode;
			FoDescription = tsk.FoDescription;
			FworWoNumber = tsk.WoNumber;
			// Shift and cost center code come from the current technician and become null when
			// there is none. `FworCstId` is not set here; it is updated only by the trade step
			// below.
			FworShftId = MIVATIXPersonnel.CurrentTech?.WkShftId;
			CstCode = MIVATIXPersonnel.CurrentTech?.CstCode;
			// The time type comes from the repair center of the task's work order. It becomes null
			// if any link in that chain is missing, replacing any earlier value.
			FworTiId = tsk?.WorkOrder?.RepairCenter?.RcTiId;

			AssignDefaultTradeIfPossibleFromTask (tsk);


		}

		/// <summary>
		/// Loads the task for `FworWotaskId` from the shared connection and does nothing if no task
		/// is found.
		/// </summary>
		public void AssignDefaultTradeIfPossible()
		{
			MIVATIXWorkOrderTask tsk = MIVATIXUtility.SharedDbConnection.FindById<MIVATIXWorkOrderTask> (FworWotaskId);
			if (tsk != null) {
				AssignDefaultTradeIfPossibleFromTask (tsk);
			}
		}

		/// <summary>
		/// Acts only when the task has exactly one trade and `LaborTech` resolves. In that case it
		/// copies the technician's cost center and picks the task's trade if the technician is
		/// linked to it, otherwise the technician's default trade. Example: a task with trade 7 and
		/// a technician linked to trades 3 and 7 gives `FworFtrId` 7. A task with zero or two
		/// trades leaves every field unchanged.
		/// </summary>
		public void AssignDefaultTradeIfPossibleFromTask(MIVATIXWorkOrderTask tsk)
		{
			MIVATIXPersonnel technician = LaborTech;

			var taskTrades = tsk.TaskTrades;
			if (taskTrades.Count == 1) {
				MIVATIXWorkOrderTaskTrade taskTrade = taskTrades.Last ();
				// only assign the trade if the technician can work said trade
				if (technician != null) {
					FworCstId = technician.WkCstId;
					CstCode = technician.CstCode;

					var links = technician.SortedPersonnelTradeLinks;
					bool found = false;
					foreach (MIVATIXPersonnelTradeLink link in links) {
						if (link.WkftrFtrId == taskTrade.WotradeFtrId) {
							FworFtrId = taskTrade.WotradeFtrId;
							found = true;
							break;
						}
					}
					// tech can't do task trade; pull in default
					if (!found) {
						MIVATIXPersonnelTradeLink defaultLink = technician.DefaultTradeLink;
						FworFtrId = defaultLink.WkftrFtrId;
					}
				}
			}
		}

		/// <summary>
		/// A record with no time type counts as productive, so `RequireTimerForProdLabor` can be
		/// true before a time type is chosen.
		/// </summary>
		[SQLite.Ignore]
		public bool IsProductiveTime {
			get {
				return TimeType?.TiProductiveTime ?? true;
			}
		}

		[SQLite.Ignore]
		public bool MobileTimerOnly {
			get {
				return MIVATIXTechnicianPref.GetPreferenceById(1266)?.BoolValue == true;
			}
		}

		/// <summary>
		/// Checks the "WO_TIMER" timer against the task. When `MobileTimerOnly` is false, both this
		/// and `NeedsMobileTimer` are false, so they are opposites only while that preference is
		/// on.
		/// </summary>
		[SQLite.Ignore]
		public bool HasMobileTimer
		{
			get {
				return MobileTimerOnly && MIVATIXWorkTimer.ForTimerType("WO_TIMER").IsTimerActiveOnObject (WorkOrderTask);
			}
		}

		[SQLite.Ignore]
		public bool NeedsMobileTimer
		{
			get {
				return MobileTimerOnly && !MIVATIXWorkTimer.ForTimerType("WO_TIMER").IsTimerActiveOnObject (WorkOrderTask);
			}
		}

		[SQLite.Ignore]
		public bool RequireTimerForProdLabor
		{
			get {
				return MobileTimerOnly && IsProductiveTime;
			}
		}

		[SQLite.Ignore]
		public bool HasWorkOrder
		{
			get
			{
				return FworWoId != null;
			}
		}

		/// <summary>
		/// The getter always asks the linked task and returns an empty string when there is no
		/// task. A value given to the setter is stored in the private field, which the getter does
		/// not read.
		/// </summary>
		[SQLite.Ignore]
		public string AvailableTradesForCurrentTask
		{
			get {
				if (WorkOrderTask != null) {
					return WorkOrderTask.AvailableTradesForCurrentTask;
				}

				return "";
			}

			set {
				availableTradesForCurrentTask = value;
			}
		}

		public bool DidComeFromWO { get; set; }

		public bool DidNotComeFromWO { get { return !DidComeFromWO; } }
		#endregion
	}

	/// <summary>
	/// Part or material posted to a work order and task; the display number is the SKU.
	/// </summary>
	[MIVATIXSyncableModel]
	[MIVATIXFeedCategory("TransactionBusinessObjects")]
	[MIVATIXFeedClass("WorkOrderPart")]
	[MIVATIXFeedName("f_WorkOrderPart")]
	[MIVATIXPrefix("F")]
	[MIVATIXPrimaryKeyFeedName("f_pk")]
	[MIVATIXItemTypeId(156)]
	[MIVATIXDetailScreenType (typeof(PelroDex.Screens.QuickPost.Material.DetailScreen))]
	public class MIVATIXWorkOrderPart : MIVATIXBusinessObject
	{
		public override string RecordNumberForDisplay {
			get {
				return this.FSku;
			}
		}

		[SQLite.Ignore]
		public MIVATIXWorkOrder WorkOrder {
			get{ return BelongsToLookup<MIVATIXWorkOrder>(FWoId); }
		}

		[SQLite.Ignore]
		public MIVATIXWorkOrderTask WorkOrderTask {
			get{ return BelongsToLookup<MIVATIXWorkOrderTask>(FWoTaskId); }
		}

		[SQLite.Ignore]
		public bool AllowPostForOtherTechs
		{
			get
			{
				return MIVATIXTechnicianPref.GetPreferenceById (1180)?.BoolValue == true;
			}
		}

		/// <summary>
		/// Sets only the transaction date and the worker id from `MIVATIXUtility.WkId`. Unlike
		/// labor, no cost center or shift defaults are copied.
		/// </summary>
		public override void InitializeNewObject ()
		{
			base.InitializeNewObject ();

			FTransDate = DateTime.Now;
			FWkId = MIVATIXUtility.WkId;
		}

		private string availableTradesForCurrentTask = null;

		#region Attributes

		[MIVATIXFeedName ("f_quantity")]
		public decimal? FQuantity
		{
			get;
			set;
		}

		[MIVATIXFeedName ("f_wk_fk")]
		public long? FWkId
		{
			get;
			set;
		}

		[MIVATIXFeedName ("wo_pk")]
		public long? FWoId
		{
			get;
			set;
		}

		[MIVATIXFeedName ("wo_number")]
		public string FWoNumber
		{
			get;
			set;
		}

		[MIVATIXFeedName ("f_woTask_fk")]
		public long? FWoTaskId
		{
			get;
			set;
		}

		[MIVATIXFeedName ("cst_code")]
		public string CstCode {
			get;
			set;
		}

		[MIVATIXFeedName ("f_cst_fk")]
		public long? FCstId
		{
			get;
			set;
		}

		[MIVATIXFeedName ("fo_description")]
		public string FoDescription
		{
			get;
			set;
		}

		[MIVATIXFeedName ("pa_description")]
		public string PaDescription
		{
			get;
			set;
		}

		[MIVATIXFeedName ("fo_code")]
		public string FoCode {
			get;
			set;
		}

		[MIVATIXFeedName ("f_noCharge")]
		public bool FNoCharge
		{
			get;
			set;
		}

		[MIVATIXFeedName ("ser_serialNumber")]
		public string FSerialNumber
		{
			get;
			set;
		}

		[MIVATIXFeedName ("inv_record_code")]
		public string FSku
		{
			get;
			set;
		}

		[MIVATIXFeedName ("f_transDate")]
		public DateTime? FTransDate
		{
			get;
			set;
		}

		[MIVATIXFeedName ("f_xCoordinate")]
		public double? FXCoordinate
		{
			get;
			set;
		}

		[MIVATIXFeedName ("f_yCoordinate")]
		public double? FYCoordinate
		{
			get;
			set;
		}

		[MIVATIXFeedName ("WK_LST_1ST")]
		public string WkLastFirstName
		{
			get;
			set;
		}

		[MIVATIXFeedName ("serialized")]
		public bool PaSerialized
		{
			get;
			set;
		}

		#endregion

		public override bool WaitForAllFksBeforePushing {
			get {
				return true;
			}
		}

		/// <summary>
		/// Same rule as on labor: the value comes from the linked task, or is an empty string
		/// without one, and the setter does not affect the getter.
		/// </summary>
		[SQLite.Ignore]
		public string AvailableTradesForCurrentTask
		{
			get {
				if (WorkOrderTask != null) {
					return WorkOrderTask.AvailableTradesForCurrentTask;
				}

				return "";
			}

			set {
				availableTradesForCurrentTask = value;
			}
		}

		/// <summary>
		/// Passes straight through to the base preflight and adds no part-specific work.
		/// </summary>
		public override object PreflightPush ()
		{
			return base.PreflightPush ();
		}

		/// <summary>
		/// The push result is not read, so no fields are updated from the server response.
		/// </summary>
		public override void PostflightPush(object preflightObj, Newtonsoft.Json.Linq.JObject result)
		{
		}
	}

	/// <summary>
	/// Part required by a work order task, including vendor, unit and an optional email contact.
	/// </summary>
	[MIVATIXSyncableModel]
	[MIVATIXFeedName ("f_workorderrequiredPart")]
	[MIVATIXFeedCategory("TransactionBusinessObjects")]
	[MIVATIXFeedClass("WorkOrder")]
	[MIVATIXPrefix("Woreqpa")]
	[MIVATIXPrimaryKeyFeedName("unique_pk")]
	public class MIVATIXWorkOrderRequiredPart : MIVATIXBusinessObject
	{
		[Ignore]
		public MIVATIXWorkOrderTask WorkOrderTask {
			get { return BelongsToLookup<MIVATIXWorkOrderTask>(WoreqpaWotaskId); }
		}

		/// <summary>
		/// Builds a new dictionary on each access. It maps path names to types, including the
		/// nested path from the task to its work order.
		/// </summary>
		[SQLite.Ignore]
		public override Dictionary<string, Type> AdditionalEncapsulationObjectMethods
		{
			get
			{
				var methods = new Dictionary<string, Type>();
				methods.Add("WorkOrderTask", typeof(MIVATIXWorkOrderTask));
				methods.Add("WorkOrderTask.WorkOrder", typeof(MIVATIXWorkOrder));

				return methods;
			}
		}

		/// <summary>
		/// A blank email clears the error, and an email starting with "#" is not format checked and
		/// also clears it. Example: "#stores" clears the error, while a value that fails
		/// `MIVATIXEmail.ValidateEmail` sets it.
		/// </summary>
		public override void PerformInternalValidation()
		{
			base.PerformInternalValidation();

			if (!String.IsNullOrWhiteSpace(WoreqpaEmail))
			{
				if (WoreqpaEmail.StartsWith("#"))
				{
					ClearTransientError("InternalEmailCheck");
				}
				else
				{
					if (!MIVATIXEmail.ValidateEmail(WoreqpaEmail))
					{
						SetTransientError("InternalEmailCheck", MIVATIXUtility.Translate("iPadSystemMessages/msgEmailFormatInvalid", "The email address is invalid"));
					}
					else
					{
						ClearTransientError("InternalEmailCheck");
					}
				}
			}
			else
			{
				ClearTransientError("InternalEmailCheck");
			}
		}

		/// <summary>
		/// Does nothing when the network is unreachable or the id is not positive. A null id also
		/// fails the `&gt; 0` comparison, so both 0 and null skip the request.
		/// </summary>
		public static async Task PullRequiredPartsForWorkOrderId(long? wo_id)
		{
			if (MIVATIXUtility.IsNetworkReachable ())
			{
				if (wo_id > 0 && wo_id != null)
				{
                    // The work order id is passed as the pk query parameter of the execute path.
                    await VStatic.For<MIVATIXWorkOrderRequiredPart>().PullFromServerWithAPIPath($"/Execute/PullRequiredPartsForWO?pk={wo_id}", true);
				}
			}
		}

		/// <summary>
		/// Holds an explicit selection for the current session only, as it is excluded from the
		/// table.
		/// </summary>
		[Ignore]
		private int? PartOTPSelection { get; set; }

		/// <summary>
		/// An explicit selection wins; otherwise the value is derived from `IsOTP`. The setter
		/// keeps `IsOTP` in step: only 69 makes it true. Example: setting null stores null and
		/// makes `IsOTP` false, so the getter then returns 68.
		/// </summary>
		[Ignore]
		public int? CurrentPartOTPSelection { get {
				if (PartOTPSelection != null) {
					return PartOTPSelection;
				} else {
					return IsOTP ? 69 : 68;
				}
			}
			set {
				PartOTPSelection = value;
				IsOTP = (PartOTPSelection == 69);
			}
		}

		#region Attributes
		[MIVATIXFeedName("woreqpa_pk")]
		public long? WoreqpaId { get; set; }

		[MIVATIXFeedName("woreqpa_wotask_fk")]
		public long? WoreqpaWotaskId { get; set; }

		[MIVATIXFeedName("woreqpa_wo_fk")]
		public long? WoreqpaWoId { get; set; }

		[MIVATIXFeedName("woreqpa_pa_fk")]
		public long? WoreqpaPaId { get; set; }

		[MIVATIXFeedName("woreqpa_wk_fk")]
		public long? WoreqpaWkId { get; set; }

		[MIVATIXFeedName("woreqpa_ven_fk")]
		public long? WoreqpaVenId { get; set; }

		[MIVATIXFeedName("woreqpa_um_fk")]
		public long? WoreqpaUmId { get; set; }

		[MIVATIXFeedName("woreqpa_comment")]
		public string WoreqpaComment { get; set; }

		[MIVATIXFeedName("woreqpa_email")]
		public string WoreqpaEmail { get; set; }

		[MIVATIXFeedName("woreqpa_requiredDate")]
		public DateTime? WoreqpaRequiredDate { get; set; }

		[MIVATIXFeedName("pa_code")]
		public string PaCode { get; set; }

		[MIVATIXFeedName("pa_description")]
		public string PaDescription { get; set; }

		[MIVATIXFeedName("pa_unitofMeasure")]
		public string PaUnitOfMeasure { get; set; }

		/// <summary>
		/// Non-nullable, so a missing value reads as 0.
		/// </summary>
		[MIVATIXFeedName("unitcostforPO")]
		public decimal PaUnitCostForPO { get; set; }

		/// <summary>
		/// Carries no feed name attribute, unlike the neighbouring fields.
		/// </summary>
		public int? PaQuantityOnHand { get; set; }

		[MIVATIXFeedName("woreqpa_unitOfMeasure")]
		public string WoreqpaUnitOfMeasure { get; set; }

		[MIVATIXFeedName("wk_name")]
		public string WkName { get; set; }

		[MIVATIXFeedName("fo_code")]
		public string FoCode { get; set; }

		[MIVATIXFeedName("fo_description")]
		public string FoDescription { get; set; }

		[MIVATIXFeedName("wo_number")]
		public string WoNumber { get; set; }

		[MIVATIXFeedName("ven_name")]
		public string VenName { get; set; }

		[MIVATIXFeedName("woreqpa_disabledistrib")]
		public bool WoreqpaDisabledistrib { get; set; }

		[MIVATIXFeedName("isOTP")]
		public bool IsOTP { get; set; }

		/// <summary>
		/// The getter always reports `QuantityBalance`, or 0 when that is null, and assignments are
		/// discarded. Example: a `QuantityBalance` of 2.5 reads as 2.5, and null reads as 0.
		/// </summary>
		[ MIVATIXFeedName("woreqpa_quantity")]
		public double? WoreqpaQuantity { get { return QuantityBalance.GetValueOrDefault(); }
            set

			{
			
			}
		}

		[MIVATIXFeedName("woreqpa_convertedQuantity")]
		public double? WoreqpaConvertedQuantity { get; set; }

		/// <summary>
		/// Source for `WoreqpaQuantity`; set this field to change the quantity the record reports.
		/// </summary>
		[MIVATIXFeedName("quantityBalance")]
		public double? QuantityBalance { get; set; }

		[MIVATIXFeedName("woreqpa_itemcode")]
		public string WoreqpaItemCode { get; set; }

		[MIVATIXFeedName("woreqpa_itemdesc")]
		public string WoreqpaItemDesc { get; set; }

		[MIVATIXFeedName("woreqpa_itemcost")]
		public decimal? WoreqpaItemCost { get; set; }

		[MIVATIXFeedName("partSource")]
		public string partSource { get; set; }

		[MIVATIXFeedName("partSourceLabel")]
		public string partSourceLabel { get; set; }


		#endregion
	}
}
