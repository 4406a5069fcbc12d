/*
 * Persists one work order task as a feed-mapped record and derives its display, permission and
 * rule state from related records. Properties with feed attributes are stored, while those marked
 * SQLite.Ignore are computed on each read from lookups, direct queries on the shared connection,
 * and technician preferences fetched by numeric id. CanSetTerminalDateOnTask chains langstring
 * state, work order editability, resolution rules and check completion to gate the finish and
 * close date controls. PerformInternalValidation sets and clears transient errors, and
 * ProcessCompletionDateWithWorkOrderObject rolls task dates up to the parent work order and flags
 * both for sync. The task is also its own timed object, so a running timer becomes a prefilled
 * labor line.
 */
namespace PelroDex.DataModel
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using EvriDor;
	using EvriDor.DataModel;
	using EvriDor.UI;
	using SQLite;
	using Xamarin.Forms;

	/// <summary>
	/// Each feed-attributed property below maps to a column of the feed named here; members marked
	/// SQLite.Ignore are not stored as columns and are recomputed when read.
	/// </summary>
	[MIVATIXFeedCategory("TransactionBusinessObjects")]
	[MIVATIXFeedClass("WorkOrderTask")]
	[MIVATIXPrefix("Wotask")]
	[MIVATIXPrimaryKeyFeedName("woTask_pk")]
	[MIVATIXItemTypeId(182)]
	[MIVATIXFeedName("f_workOrderTask")]
	[MIVATIXDependentModel]
	public class MIVATIXWorkOrderTask : MIVATIXBusinessObject, ITMATimableObject
	{
		[MIVATIXFeedName("woTask_wo_fk")]
		public long? WotaskWoId { get; set; }

		[MIVATIXFeedName("woTask_finishDate")]
		public DateTime? WotaskFinishDate { get; set; }

		[MIVATIXFeedName("woTask_DueDate")]
		public DateTime? WotaskDueDate { get; set; }

		[MIVATIXFeedName("wotask_resolution_fk")]
		public long? WotaskResolutionId { get; set; }

		[MIVATIXFeedName("woTask_fo_fk")]
		public long? WotaskFoId { get; set; }        

		/// <summary>
		/// This property and WotaskFjCombinedId share the feed name fo_fj_fk but carry opposite
		/// conditions, "&gt;=7" here and "&lt;7" there, so only one of them maps that column under
		/// a given condition.
		/// </summary>
		[MIVATIXFeedName("fo_fj_fk", ">=7")]
		public long? WotaskFjId { get; set; }

		[MIVATIXFeedName("fo_fjs_fk", ">=7")]
		public long? WotaskFjsId { get; set; }

		[MIVATIXFeedName("fj_description")]	
		public string FjDescription { get; set; }

		[MIVATIXFeedName("ftr_description")]
		public string FtrDescription { get; set; }

		[MIVATIXFeedName("woTask_AssignedToMyself")]
		public bool WotaskAssignedToMyself { get; set; }

		[MIVATIXFeedName("wo_number")]
		public string WoNumber { get; set; }

		[MIVATIXFeedName("GIN_PK")]
		public long? GinId { get; set; }

		[MIVATIXFeedName("fb_name")]
		public string FbName { get; set; }

		[MIVATIXFeedName("fo_code")]
		public string FoCode { get; set; }

		[MIVATIXFeedName("fo_description")]
		public string FoDescription { get; set; }

		[MIVATIXFeedName("resolution_desc")]	
		public string ResolutionDescription { get; set; }

		[MIVATIXFeedName("clear_open_distributions_on_close")]
		public bool ClearOpenDistributionsOnClose { get; set; }

		[MIVATIXFeedName("has_open_distributions")]		
		public bool HasOpenDistributions { get; set; }

		[MIVATIXFeedName("woTask_completionDate")]
		public DateTime? WotaskCompletionDate { get; set; }

		[MIVATIXFeedName("woTask_notLocated")]
		public bool WotaskNotLocated { get; set; }

		[MIVATIXFeedName("woTask_workNotDone")]
		public bool WotaskWorkNotDone { get; set; }

		[MIVATIXFeedName("woTask_failedPM")]
		public bool WotaskFailedPM { get; set; }

		[MIVATIXFeedName("wotask_ven_fk")]
		public long? WotaskVenId { get; set; }

		[MIVATIXFeedName("ven_name")]
		public string VenName { get; set; }

		[MIVATIXFeedName("GIN_CODE")]
		public string GinCode { get; set; }

		[MIVATIXFeedName("GIN_NAME")]
		public string GinName { get; set; }

		[MIVATIXFeedName("woTask_requireAcknowledgement")]
		public bool WotaskRequireAcknowledgement { get; set; }

		[MIVATIXFeedName("wotask_acknowledgedby_fk")]
		public long? WotaskAcknowledgedById { get; set; }

		[MIVATIXFeedName("wotask_acknowledgedDate")]
		public DateTime? WotaskAcknowledgedDate { get; set; }

		[MIVATIXFeedName("wotask_status")]
		public string WotaskStatus { get; set; }

		[MIVATIXFeedName("wotask_ss_fk")]
		public long? WotaskSsId { get; set; }

		[MIVATIXFeedName("woTask_fa_fk")]
		public long? WotaskFaId { get; set; }

		[MIVATIXFeedName("fa_description")]
		public string FaDescription { get; set;}

		[MIVATIXFeedName("taskCloseSchedule")]
		public bool TaskCloseSchedule { get; set; }

		[MIVATIXFeedName("didCloseTaskFromGI")]
		public bool DidCloseTaskFromGI { get; set;}

		[MIVATIXFeedName("didLaborFinishTask")]
		public bool DidLaborFinishTask { get; set; }

		[MIVATIXFeedName("wo_actionRequested")]
		public string WoActionRequested { get; set; }

		[MIVATIXFeedName("wo_pri_fk")]
		public long? WoPriId { get; set; }

		[MIVATIXFeedName("wo_rc_fk")]
		public long? WoRcId { get; set; }

		[MIVATIXFeedName("woRequestdate")]
		public DateTime? WoRequestDate { get; set; }

		[MIVATIXFeedName("pri_description")]
		public string PriDescription { get; set; }

		[MIVATIXFeedName("fu_unitid")]
		public string FuUnitNumber { get; set; }

		[MIVATIXFeedName("isPostable")]
		public bool IsPostable { get; set; }

		[MIVATIXFeedName("isPending")]
		public bool IsPending { get; set; }

		[SQLite.Ignore]
		public bool WotaskFinishTask { get; set; }

		[SQLite.Ignore]
		public bool WotaskCloseTask { get; set; }

		[MIVATIXFeedName("wotask_ftr_fk")]
		public long? WotaskFtrId { get; set; }

		[MIVATIXFeedName("ftr_code", ">=7")]
		public string FtrCode { get; set; }

		[SQLite.Ignore]
		public bool DidLaborCloseTask { get; set; }

		/// <summary>
		/// Null means no override, so CurrentWorkOrder falls back to the WorkOrder lookup by
		/// WotaskWoId; assigning null restores that fallback.
		/// </summary>
		private MIVATIXWorkOrder currentWorkOrder = null;
		[SQLite.Ignore]
		public MIVATIXWorkOrder CurrentWorkOrder 
		{
			get
			{
				return currentWorkOrder == null ? WorkOrder : currentWorkOrder; 
			}

			set
			{
				currentWorkOrder = value;
			}
		}

		[SQLite.Ignore]
		public string WoNumberDisplay
		{
			get
			{
				// A blank or whitespace work order number shows as "* New *"; this expects
				// CurrentWorkOrder to resolve to a work order.
				return string.IsNullOrWhiteSpace(CurrentWorkOrder.WoNumber) ? "* New *" : CurrentWorkOrder.WoNumber;
			}
		}

		[SQLite.Ignore]
		public bool HasMobileGeneralInspectionModule
		{
			get
			{
				return MIVATIXUtility.HasMobileGeneralInspection > 0;
			}
		}

		[SQLite.Ignore]
		public bool AllowResolution
		{
			get
			{
				return false;
			}
		}

		[SQLite.Ignore]
		public string StatusItemsString
		{
			get
			{
				// Joins the status codes with spaces, for example "T L !" when the timer runs on
				// this task and a labor line has a sync error.
				return string.Join(" ", StatusItems);
			}
		}

		[SQLite.Ignore]
		public List<string> StatusItems
		{
			get
			{
				// Codes are added in a fixed order: timer, posted labor, error marker, assignment.
				// Each read queries labor, parts, schedules and the timer again.
				var list = new List<string>();
				// The timer code appears only when the WO_TIMER timer is running and is timing
				// this task's Id.
				if (MIVATIXWorkTimer.ForTimerType("WO_TIMER").IsRunning() && MIVATIXWorkTimer.ForTimerType("WO_TIMER").TimedObjectId == Id)
				{
					list.Add(MIVATIXUtility.Translate("iPadSystemMessages", "msgTimer", "T"));
				}

				var didPostLabor = false;
				var postedLabOrLabError = false;
				foreach (var labor in LaborLines)
				{
					// Any labor line at all counts as posted labor, whatever its sync state.
					didPostLabor = true;
					if (!string.IsNullOrEmpty(labor.SyncErrorCode))
					{
						postedLabOrLabError = true;
					}
				}

				// Parts are read straight from the shared connection by task id, so part errors
				// count toward the "!" marker along with labor errors.
				var parts = MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXWorkOrderPart>(
					new Dictionary<string, object> { { "FWotaskId", Id } }
				);
				foreach (MIVATIXWorkOrderPart part in parts)
				{
					if (!string.IsNullOrEmpty(part.SyncErrorCode))
					{
						postedLabOrLabError = true;
					}
				}

				if (didPostLabor)
				{
					list.Add(MIVATIXUtility.Translate("iPadSystemMessages", "msgPostedLabor", "L"));
				}
				if (postedLabOrLabError)
				{
					// A single "!" is added however many labor lines or parts carry a sync error
					// code.
					list.Add("!");
				}

				if (IsAssignedToMyself)
				{
					list.Add(MIVATIXUtility.Translate("iPadSystemMessages", "msgAssigned", "A"));
				}

				return list;
			}
		}

		[SQLite.Ignore]
		public bool TimerButtonVisible
		{
			get
			{
				var label = MIVATIXUtility.GetLangstring("WorkOrderTask/btnStartTimer");
				// A missing langstring leaves the timer button visible; only a langstring marked
				// not visible hides it.
				return label == null || label.IsVisible;
			}
		}

		[SQLite.Ignore]
		public string FoPMTaskSheet
		{
			get
			{
				return this.JobLibrary == null ? null : this.JobLibrary.FoPMTaskSheet;
			}

			set
			{
				// The value is dropped when the task has no job library, because the job library
				// holds the sheet.
				var jobLibrary = this.JobLibrary;
				if (jobLibrary != null)
				{
					jobLibrary.FoPMTaskSheet = value;
				}
			}
		}

		/// <summary>
		/// Maps each dependent record type to the property on it that holds this task's id. A new
		/// dictionary is built on every read.
		/// </summary>
		public override Dictionary<Type, string> DependentClasses
		{
			get
			{
				return new Dictionary<Type, string>
				{
					{
						typeof(MIVATIXWorkOrderLabor),
						"FworWotaskId"
					},
					{
						typeof(MIVATIXWorkOrderPart),
						"FWoTaskId"
					},
					{
						typeof(MIVATIXWorkOrderCharge),
						"ExWotaskId"
					},
					{
						typeof(MIVATIXWorkOrderItemLink),
						"WolnkWotaskId"
					}
				};
			}
		}

		/// <summary>
		/// Keys match the list properties of this class that return each element type, such as
		/// TaskTrades for MIVATIXWorkOrderTaskTrade.
		/// </summary>
		public override Dictionary<string, Type> AdditionalEncapsulationObjectMethods
		{
			get
			{
				return new Dictionary<string, Type>
				{
					{ "TaskTrades", typeof(MIVATIXWorkOrderTaskTrade) },
					{ "ScheduleLines", typeof(MIVATIXWorkOrderTaskSchedule) },
					{ "CheckResults", typeof(MIVATIXMasterCheckResult) },
					{ "TaskComments", typeof(MIVATIXWorkOrderTaskComment) },
					{ "RequiredParts", typeof(MIVATIXWorkOrderRequiredPart) }
				};
			}
		}

		[SQLite.Ignore]
		public List<MIVATIXWorkOrderTaskTrade> TaskTrades
		{
			get
			{
				return HasManyLookup<MIVATIXWorkOrderTaskTrade>("WotradeWotaskId", true, true);
			}
		}

		[SQLite.Ignore]
		public MIVATIXWorkOrder WorkOrder
		{
			get
			{
				return BelongsToLookup<MIVATIXWorkOrder>(WotaskWoId);
			}
		}

		[SQLite.Ignore]
		public MIVATIXJobLibrary JobLibrary
		{
			get
			{
				return BelongsToLookup<MIVATIXJobLibrary>(WotaskFoId);
			}
		}

		[SQLite.Ignore]
		public List<MIVATIXWorkOrderTaskSchedule> ScheduleLines
		{
			get
			{
				return HasManyLookup<MIVATIXWorkOrderTaskSchedule>("WosWotaskId");
			}
		}

		[SQLite.Ignore]
		public List<MIVATIXMasterCheckResult> CheckResults
		{
			get
			{
				return HasManyLookup<MIVATIXMasterCheckResult>("ClrWotaskId");
			}
		}

		[SQLite.Ignore]
		public List<MIVATIXWorkOrderRequiredPart> RequiredParts
		{
			get
			{
				return HasManyLookup<MIVATIXWorkOrderRequiredPart>("WoreqpaWotaskId");
			}
		}

		[SQLite.Ignore]
		public List<MIVATIXWorkOrderTaskComment> TaskComments
		{
			get
			{
				return HasManyLookup<MIVATIXWorkOrderTaskComment>("WotWotaskId");
			}
		}

		[SQLite.Ignore]
		public MIVATIXJobLibraryResolutionLink Resolution
		{
			get
			{
				return BelongsToLookup<MIVATIXJobLibraryResolutionLink>(this.WotaskResolutionId, false);
			}
		}

		[SQLite.Ignore]
		public List<MIVATIXTrainingRequest> TrainingRequests
		{
			get
			{
				return HasManyLookup<MIVATIXTrainingRequest>("TreqWotaskId");
			}
		}

		[SQLite.Ignore]
		public MIVATIXGenInspectionResult GeneralInspectionResult
		{
			get
			{
				return BelongsToLookup<MIVATIXGenInspectionResult>(this.GinId, false);
			}
		}

		[SQLite.Ignore]
		public List<MIVATIXWorkOrderLabor> LaborLines
		{
			get
			{
				return HasManyLookup<MIVATIXWorkOrderLabor>("FworWotaskId");
			}
		}
			
		public override void PerformInternalValidation()
		{
			// The base validation runs first, so the task-level errors below are applied after it.
			base.PerformInternalValidation();

			DateTime? completionDate = WotaskCompletionDate;
			// A null date compares as false against DateTime.Now, so a missing completion date
			// clears the error rather than setting it.
			if (completionDate > DateTime.Now)
			{
				SetTransientError("FutureDateCompareTaskCompletionError", MIVATIXUtility.Translate("iPadSystemMessages/msgFutureDatesNotPermitted", "Future dates are not permitted for completion dates"));
			}
			else
			{
				ClearTransientError("FutureDateCompareTaskCompletionError");
			}
				
			DateTime? finishDate = WotaskFinishDate;
			if (finishDate > DateTime.Now)
			{
				SetTransientError("FutureDateCompareTaskFinishError", MIVATIXUtility.Translate("iPadSystemMessages/msgFutureDatesNotPermitted", "Future dates are not permitted for finish dates"));
			}
			else
			{
				ClearTransientError("FutureDateCompareTaskFinishError");
			}

			// This step only ever clears the priority error, and only when preference 29 is
			// positive and the work order has a priority.
			var preference = MIVATIXTechnicianPref.GetPreferenceById(29);
			if (preference != null && preference.IntValue > 0)
			{
				if (WorkOrder.WoPriId != null)
				{
					ClearTransientError("mGOWorkOrderIdentity/txtPriority");
				}
			}

			if (MIVATIXUtility.IsRefresh)
			{
				// && binds tighter than ||, so this reads (trade set and forced) or not forced.
				// When trades are not forced, the errors are always cleared.
				if (WotaskFtrId != null && ForceTrades || !ForceTrades)
				{
					ClearTransientError("mGOWorkOrderTask/lblTrade");
					ClearTransientError("mGOWorkOrderTask/txtTrade");
					ClearTransientError("mGOWorkOrderTask/txtSingleTrade");
				}
			}
			else if (ForceTrades && !string.IsNullOrWhiteSpace(TradeIdListString) || !ForceTrades)
			{
				ClearTransientError("mGOWorkOrderTask/lblTrade");
				ClearTransientError("mGOWorkOrderTask/txtTrade");
				ClearTransientError("mGOWorkOrderTask/txtSingleTrade");
			}
		}

		[SQLite.Ignore]
		public string TradeIdListString
		{
			get
			{
				// Links whose SyncStatus is "3" are left out; ids are joined with ", ", so trades
				// 4 and 9 give "4, 9" and no trades give an empty string.
				var list = this.TaskTrades.ToList();
				var l = new List<long>(list.Count());
				foreach (var ttrade in list)
				{
					if (ttrade.SyncStatus != "3")
					{
						var a = ttrade.Trade.Id;
						l.Add(a);
					}
				}
				return string.Join(", ", l).TrimEnd(',');
			}
			set
			{
				// Hands the id string to the base helper together with the link property names for
				// the task and the trade.
				base.SetHasAndBelongsToManyIdString<MIVATIXWorkOrderTaskTrade>("WotradeWotaskId", "WotradeFtrId", value);
			}
		}
			
		public async Task<MIVATIXGenInspectionResult> LoadInspection()
		{
			// A null or zero GinId means there is no inspection to load, so null is returned
			// without a lookup.
			if (this.GinId == null || this.GinId == 0L)
			{
				return null;
			}

			var inspection = this.GeneralInspectionResult;

			if (inspection != null)
			{
				return inspection;
			}

			// Only when the local record is missing and the network is reachable is the inspection
			// fetched by id; offline, the result is null.
			if (MIVATIXUtility.IsNetworkReachable() && inspection == null)
			{
				return await MIVATIXBusinessObject.PullUsingId<MIVATIXGenInspectionResult>((long)this.GinId);	
			}

			return inspection;
		}

		[SQLite.Ignore]
		public string RcSearchTargetForTaskCode
		{
			get
			{
				var pref = MIVATIXTechnicianPref.GetPreferenceById(1174);
				// A missing preference counts as not enforced.
				var workCodesEnforced = pref == null ? false : pref.BoolValue == true;

				if (workCodesEnforced && this.WorkOrder != null && this.WorkOrder.WoRcId != null)
				{
					// The id is wrapped in commas, so WoRcId 15 gives ",15,"; when not enforced,
					// or when there is no work order or code, the result is a lone ",".
					return string.Format(",{0},", this.WorkOrder.WoRcId);
				}

				return ",";
			} 
		}

		public ITMATimableObject GetTimedObject(string timerType)
		{
			// Every timer type times the task itself.
			return this;
		}
			
		public Page GetWorkTimerDetailPage(MIVATIXWorkTimer timer)
		{
			var detailScreen = new Screens.QuickPost.Labor.DetailScreen();

			var laborLine = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderLabor>();
			laborLine.SetupDetailsFromTask(this);
			laborLine.DidComeFromWO = true;
			// Elapsed hours are rounded to two places, so a timer at 1 hour 20 minutes posts 1.33
			// hours.
			laborLine.FworHours = Math.Round(timer.GetWorkTimeSpan().TotalHours, 2);
			// The worker and the cost fields come from the current technician, not from the task.
			laborLine.FworWkId = MIVATIXUtility.WkId;
			laborLine.FworCstId = MIVATIXPersonnel.CurrentTech.WkCstId;
			laborLine.CstCode = MIVATIXPersonnel.CurrentTech.CstCode;

			detailScreen.BusinessObject = laborLine;

			return detailScreen;
		}

		public bool HasSchedule()
		{
			// Collects schedule lines that have no worker id.
			var filtered = new List<MIVATIXWorkOrderTaskSchedule>();
			this.ScheduleLines.ForEach(obj =>
			{
				if (obj.WosWkId == null)
					filtered.Add(obj);
				return;
			});

			// True when every schedule line has a worker id, which includes a task with no
			// schedule lines; one unassigned line makes it false.
			return filtered.Count == 0;
		}

		[SQLite.Ignore]
		public bool RequiredResolutionNotSet
		{
			get
			{
				return false;
			}
		}

		[SQLite.Ignore]
		public bool WorkOrderTaskCanBeEdited
		{
			get
			{
				// Outside the mobileMIVATIXGo client, tasks are always editable. Inside it, a closed
				// task is locked unless its work order is in edit, pending or error status, or
				// closed work orders are allowed to be edited.
				if (MIVATIXApi.SharedInstance.MIVATIXClientNameCore != "mobileMIVATIXGo")
				{
					return true;
				}

				var editStatus = CurrentWorkOrder.EditStatus;
				if (editStatus.Equals("edit") || editStatus.Equals("pending") || editStatus.Equals("error"))
				{
					return true;
				}

				// Only a task with a completion date reaches the closed-edit rule; an open task
				// falls through to true.
				if (WotaskCompletionDate != null && !CurrentWorkOrder.CanEditClosedWOs)
				{
					return false;
				}

				return true;
			}
		}

		public bool CanSetTerminalDateOnTask(string controlname, bool is_finish)
		{
			// The control is looked up under the client's langstring prefix plus "WorkOrderTask";
			// a missing langstring counts as both enabled and visible.
			var langstring = MIVATIXUtility.GetLangstring(MIVATIXApi.SharedInstance.MIVATIXLangStringPrefix + "WorkOrderTask", controlname);
			if (!(langstring?.IsEnabled ?? true))
			{
				return false;
			}
			if (!(langstring?.IsVisible ?? true))
			{
				return false;
			}

			var workOrder = CurrentWorkOrder;
			if (workOrder == null)
			{
				return false;
			}
			if (!workOrder.WorkOrderCanBeEdited)
			{
				return false;
			}
			// is_finish picks which work order permission applies: the finish date permission for
			// finish controls, the close date permission for completion controls.
			if (!(is_finish ? workOrder.AllowUserToPopulateFinishDateOnWO : workOrder.AllowUserToPopulateCloseDateOnWO))
			{
				return false;
			}

			var preference = MIVATIXTechnicianPref.GetPreferenceById(29);
			// With preference 29 positive, a task without a job library or with no resolutions on
			// it is blocked outright; with resolutions, a required one must be chosen.
			if (preference != null && preference.IntValue > 0)
			{
				var jobLibrary = JobLibrary;
				if (jobLibrary != null && jobLibrary.Resolutions.Count > 0)
				{
					if (jobLibrary.FoRequireResolution == 1 && WotaskResolutionId == null)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}

			// This covers job library checks under the work order check preference; its inspection
			// branch never blocks, so inspection completion is tested separately below.
			if (HasRequiredUncompletedChecks)
			{
				return false;
			}

			var giChecksRequired = MIVATIXTechnicianPref.GetPreferenceById(1417)?.BoolValue;
			// Inspection checks are tested only when preference 1417 is true and the task has an
			// inspection id.
			if (giChecksRequired == true && GinId != null && !CompletedAllGIRequiredChecks())
			{
				return false;
			}

			return true;
		}

		[SQLite.Ignore]
		public bool CanSetFinishDateOnTask
		{
			// The four properties below differ only in the control name they look up and whether
			// the finish or the close permission applies.
			get
			{
				return CanSetTerminalDateOnTask("txtFinishDate", true);
			}
		}

		[SQLite.Ignore]
		public bool CanSetCloseDateOnTask
		{
			get
			{
				return CanSetTerminalDateOnTask("txtCompletion", false);
			}
		}

		[SQLite.Ignore]
		public bool CanSetFinishDateCheckboxOnTask
		{
			get
			{
				return CanSetTerminalDateOnTask("chkFinishTask", true);
			}
		}

		[SQLite.Ignore]
		public bool CanSetCloseDateCheckboxOnTask
		{
			get
			{
				return CanSetTerminalDateOnTask("chkCloseTask", false);
			}
		}

		[SQLite.Ignore]
		public bool HasUncompletedGIChecks
		{
			get
			{
				// Constant false, so the inspection branch of HasRequiredUncompletedChecks never
				// reports open checks.
				return false;
			}
		}

		public bool CompletedAllGIRequiredChecks(MIVATIXGenInspectionResult insp = null)
		{
			// Stays true when there is no inspection id or no local inspection record, so a
			// missing inspection does not block.
			var allCompleted = true;
			if (GinId != null)
			{
				if (insp == null)
				{
					// Without a passed-in inspection, it is loaded from the local database by
					// GinId only, never from the server.
					var inspections = MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXGenInspectionResult>(
						new Dictionary<string, object> { { "Id", GinId } }
					);
					if (inspections.Count > 0)
					{
						insp = inspections[0];
					}
				}

				if (insp != null)
				{
					// An inspection that is still checked out counts as incomplete, whatever its
					// answers are.
					if (insp.CheckedOut.ToUpper().Equals("YES"))
					{
						allCompleted = false;
					}
					else
					{
						foreach (var section in insp.SectionResults)
						{
							// The inner break only leaves the check loop, so these flag tests stop
							// the section and item loops after the first failure.
							if (!allCompleted)
							{
								break;
							}
							foreach (var item in section.ItemResults)
							{
								if (!allCompleted)
								{
									break;
								}
								foreach (var check in item.CheckResults)
								{
									// A not-applicable check is skipped, and the scan moves on to
									// the remaining checks on that item.
									if (check.GcrNotApplicable == true)
									{
										continue;
									}

									if (check.GcrHasPassFail && !check.GcrNotApplicable.GetValueOrDefault() && (check.GcrPassed == 2 || check.GcrPassed == null))
									{
										allCompleted = false;
										break;
									}

									// A check with a value or comment field fails when that field
									// is blank or whitespace, for example a required value of "
									// ".
									if (check.GcrHasValue && string.IsNullOrWhiteSpace(check.GcrValue) && !check.GcrNotApplicable.GetValueOrDefault())
									{
										allCompleted = false;
										break;
									}

									if (check.GcrHasComment && string.IsNullOrWhiteSpace(check.GcrComments) && !check.GcrNotApplicable.GetValueOrDefault())
									{
										allCompleted = false;
										break;
									}
								}
							}
						}
					}
				}
			}
			return allCompleted;
		}

		[SQLite.Ignore]
		public bool HasUncompletedChecks
		{
			get
			{
				// No job library or no check list means there is nothing outstanding.
				var checks = JobLibrary?.Checks;
				if (checks == null)
				{
					return false;
				}

				foreach (var check in checks)
				{
					// One query runs per job library check, matching results by check id and this
					// task's id.
					var results = MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXMasterCheckResult>(
						new Dictionary<string, object> { { "ClrChkId", check.FochkChkId }, { "ClrWoTaskId", Id } }
					);
					// A check with no result at all counts as uncompleted.
					if (results.Count == 0)
					{
						return true;
					}
					foreach (var result in results)
					{
						// A result counts only when it is completed and also carries a worker id.
						if (!result.IsCompleted || result.ClrWkId == null)
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		[SQLite.Ignore]
		public bool HasRequiredUncompletedChecks
		{
			get
			{
				// Job library checks matter only when the work order level check preference is
				// set.
				if (MIVATIXWorkOrder.HasCheckRequirementPreferenceSet && HasUncompletedChecks)
				{
					return true;
				}

				if (ChecksRequiredForGI && GinId != null)
				{
					return HasUncompletedGIChecks;
				}

				return false;
			}
		}

		[SQLite.Ignore]
		public bool ChecksRequiredForGI
		{
			get
			{
				// A missing preference reads as false, because null == true is false.
				return MIVATIXTechnicianPref.GetPreferenceById(1417)?.BoolValue == true;
			}
		}

		public bool ForceTrades
		{
			get
			{
				return MIVATIXTechnicianPref.GetPreferenceById(1165)?.BoolValue == true;
			}
		}

		[SQLite.Ignore]
		public bool ShouldRequestAcknowledgement
		{
			get
			{
				return false;
			}
		}

		[SQLite.Ignore]
		public bool IsAssignedToMyself
		{
			get
			{
				// The current worker id is compared against each schedule line; the stored flag
				// alone is also enough.
				var wkId = MIVATIXUtility.WkId;
				if (WotaskAssignedToMyself)
				{
					return true;
				}

				foreach (var schedule in ScheduleLines)
				{
					if (schedule.WosWkId == wkId)
					{
						return true;
					}
				}
				return false;
			}
		}

		[SQLite.Ignore]
		public bool ShowLaborRequiredForFinish
		{
			get
			{
				// With a missing preference, null > 0 is false; HasLabor, which may query, is
				// evaluated only when the preference is positive.
				return MIVATIXTechnicianPref.GetPreferenceById(1433)?.IntValue > 0 && !HasLabor;
			}
		}

		[SQLite.Ignore]
		public bool ShowLaborRequiredForClose
		{
			get
			{
				return MIVATIXTechnicianPref.GetPreferenceById(1434)?.IntValue > 0 && !HasLabor;
			}
		}

		/// <summary>
		/// Labor blocks the finish or the close; the task tab's Labor Required view shows by it.
		/// </summary>
		[SQLite.Ignore]
		public bool ShowLaborRequired
		{
			get
			{
				return ShowLaborRequiredForFinish || ShowLaborRequiredForClose;
			}
		}

		[SQLite.Ignore]
		public bool HasLabor
		{
			get
			{
				var workOrder = CurrentWorkOrder;
				// A negative work order id uses the cached flag for new work orders, and a
				// positive id uses the server labor flag; an id of 0 skips both and goes to the
				// query.
				if (workOrder.Id < 0 && workOrder.HasLaborToSaveForNewWO == true)
				{
					return true;
				}
				if (workOrder.Id > 0 && workOrder.HasSavedLaborOnServer == true)
				{
					return true;
				}

				// Labor is queried by work order id, so labor on any task of the work order
				// counts.
				var labor = MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXWorkOrderLabor>(
					new Dictionary<string, object> { { "FworWoId", workOrder.Id } }
				);
				if (labor.Count <= 0)
				{
					return false;
				}
				if (workOrder.Id < 0)
				{
					// Caches the result on a negative-id work order, so later reads return early
					// without querying again.
					workOrder.HasLaborToSaveForNewWO = true;
				}
				return true;
			}
		}

		[SQLite.Ignore]
		public bool IsTaskMultiTrade
		{
			get
			{
				// A null trade list gives null > 1, which is false.
				return TaskTrades?.Count > 1;
			}
		}

		[SQLite.Ignore]
		public bool ShowAsMultiTrade
		{
			get
			{
				// Outside refresh this is always true; during refresh it needs a saved work order
				// id and more than one trade.
				if (MIVATIXUtility.IsRefresh)
				{
					return WotaskWoId > 0 && TaskTrades?.Count > 1;
				}
				return true;
			}
		}

		[SQLite.Ignore]
		public bool AllowAssignToSelf
		{
			get
			{
				var preference = MIVATIXTechnicianPref.GetPreferenceById(1183);
				if (preference == null)
				{
					// A missing preference allows self-assignment; otherwise any nonzero value
					// allows it.
					return true;
				}
				return preference.IntValue != 0;
			}
		}

		[SQLite.Ignore]
		public string IsAssignedToMyselfString
		{
			get
			{
				return IsAssignedToMyself ? "Y" : "N";
			}
		}

		[SQLite.Ignore]
		public bool ShouldShowAcknowledgement
		{
			get
			{
				return WotaskAcknowledgedDate != null;
			}
		}

		[SQLite.Ignore]
		public bool HideNotification
		{
			get
			{
				// Hidden only when the task names a job library that exists locally and has a
				// positive shutdown notification value.
				return WotaskFoId != null && JobLibrary != null && JobLibrary.FoShutdownNotification > 0;
			}
		}

		[SQLite.Ignore]
		public string AvailableTradesForCurrentTask
		{
			get
			{
				return AvailableTradesForTask(this);
			}
		}

		[MIVATIXFeedName("fo_fj_fk", "<7")]
		[SQLite.Ignore]
		public long? WotaskFjCombinedId
		{
			get
			{
				// The fjs id takes precedence, so fjs 12 with fj 3 gives 12, and a null fjs gives
				// 3.
				return WotaskFjsId ?? WotaskFjId;
			}
			set
			{
				// A value that is not found as a MIVATIXJobType is passed on with a null job type, and
				// SetCombinedIds then decides which of the two ids it fills.
				var jobType = value != null ? MIVATIXUtility.SharedDbConnection.FindById<MIVATIXJobType>(value) : null;
				long? fjId = null;
				long? fjsId = null;
				// Both ids are rewritten on every set, so the one that SetCombinedIds leaves null
				// is cleared.
				MIVATIXUtility.SetCombinedIds(value, out fjId, out fjsId, jobType?.Id, null);
				WotaskFjId = fjId;
				WotaskFjsId = fjsId;
			}
		}

		public MIVATIXTrade GetDefaultTradeForTech(MIVATIXPersonnel tech)
		{
			// Intersects the technician's trade ids with the task's trade ids; with tech trades
			// {1, 2} and task trades {2, 5}, trade 2 is the single match.
			var techTradeIdList = tech.PersonnelTradeLinks.Select(techt => techt.WkftrFtrId).ToList();
			var matchingTrades = TaskTrades.Where(ttrade => techTradeIdList.Contains(ttrade.WotradeFtrId)).ToList();

			if (matchingTrades.Count == 1)
			{
				return matchingTrades.First().Trade;
			}
			// With no match, the technician's default trade is used.
			if (matchingTrades.Count == 0)
			{
				return tech.DefaultTradeLink.Trade;
			}
			// Several matches are ambiguous, so null is returned and no trade is chosen.
			return null;
		}

		public string AvailableTradesForTask(MIVATIXWorkOrderTask task)
		{
			var codes = new List<string>();
			foreach (var taskTrade in task.TaskTrades)
			{
				if (taskTrade == null)
				{
					continue;
				}

				// A link without a code is filled from the trade table on the in-memory link; this
				// method does not save it, and a trade that is not found is left out.
				if (string.IsNullOrWhiteSpace(taskTrade.FtrCode))
				{
					if (taskTrade.WotradeFtrId != null)
					{
						var trade = MIVATIXUtility.SharedDbConnection.FindById<MIVATIXTrade>(taskTrade.WotradeFtrId);
						if (trade != null)
						{
							taskTrade.FtrCode = trade.FtrCode;
							taskTrade.FtrDescription = trade.FtrDescription;
							codes.Add(taskTrade.FtrCode);
						}
					}
				}
				else
				{
					codes.Add(taskTrade.FtrCode);
				}
			}

			var result = "";
			foreach (var code in codes)
			{
				result = result + code + ", ";
			}
			// Removes the trailing ", ", so codes A and B give "A, B" and no codes give "".
			result = result.TrimEnd(' ', ',');
			return result;
		}

		public void ProcessCompletionDateWithWorkOrderObject(MIVATIXWorkOrder wo)
		{
			var completionDate = WotaskCompletionDate;
			var finishDate = WotaskFinishDate;

			if (finishDate != null && wo.AllowUserToPopulateFinishDateOnWO)
			{
				foreach (var task in wo.WorkOrderTasks)
				{
					// This task is skipped in the loop because its own date is already the
					// starting value.
					if (task.Id != Id)
					{
						if (task.WotaskFinishDate == null)
						{
							// One other task without a finish date stops the roll-up, and the work
							// order finish date is left unchanged.
							finishDate = null;
							break;
						}
						// Keeps the later date, so this task at 14:00 and other tasks at 09:00 and
						// 16:00 give 16:00.
						finishDate = finishDate >= task.WotaskFinishDate ? finishDate : task.WotaskFinishDate;
					}
				}

				if (finishDate != null)
				{
					// The Finished status is set only when the work order had no finish date
					// before and preference 1033 is positive.
					if (wo.WoFinishDate == null)
					{
						var preference = MIVATIXTechnicianPref.GetPreferenceById(1033);
						if (preference != null && preference.IntValue > 0)
						{
							wo.WoStatus = MIVATIXUtility.Translate("iPadSystemMessages/lblFinished", "Finished");
						}
					}
					wo.WoFinishDate = finishDate;
				}
			}

			if (completionDate != null && wo.AllowUserToPopulateCloseDateOnWO)
			{
				foreach (var task in wo.WorkOrderTasks)
				{
					if (task.Id != Id)
					{
						if (task.WotaskCompletionDate == null)
						{
							completionDate = null;
							break;
						}
						completionDate = completionDate >= task.WotaskCompletionDate ? completionDate : task.WotaskCompletionDate;
					}
				}

				if (completionDate != null)
				{
					// Unlike the finish branch, the Completed status is reapplied on every roll-up
					// while preference 1033 is positive.
					var preference = MIVATIXTechnicianPref.GetPreferenceById(1033);
					if (preference != null && preference.IntValue > 0)
					{
						wo.WoStatus = MIVATIXUtility.Translate("iPadSystemMessages/lblComplete", "Completed");
					}
					wo.WoCompletionDate = completionDate;
				}
			}

			// The task's sync status moves to "2" when it has changes or is "0"; the work order
			// moves to "2" only from "0", so its other statuses are kept.
			if (HasChanges || SyncStatus.Equals("0"))
			{
				SyncStatus = "2";
				if (wo.SyncStatus.Equals("0"))
				{
					wo.SyncStatus = "2";
				}
			}
		}

	}
}
