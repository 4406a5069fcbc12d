/*
 * Holds one work order in the local SQLite store and maps each stored property to a server feed
 * field through MIVATIXFeedName. It checks itself before saving, fills in defaults from technician
 * preferences when a new order is created, and takes part in push and pull. On push,
 * IsReadyForPushing is asked first, and after the server replies, PostflightPush moves
 * device-created tasks and their labor, parts, charges and item links onto the server-issued ids
 * and number. Related records are reached through HasManyLookup, BelongsToLookup and direct
 * queries on MIVATIXUtility.SharedDbConnection. The many flag properties read technician
 * preferences by id or by name, and most of them give false when the preference is missing.
 */
using System;
using SQLite;
using EvriDor;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Linq;
using EvriDor.DataModel;
using PelroDex.Screens.WorkOrder.WorkOrder;
using Newtonsoft.Json.Linq;

namespace PelroDex.DataModel
{
    /// <summary>
    /// PostflightPush reads the server reply using the same names given here, "f_WorkOrder" for the
    /// feed and "wo_pk" for the primary key.
    /// </summary>
    [MIVATIXSyncableModel]
	[MIVATIXFeedCategory("TransactionBusinessObjects")]
	[MIVATIXFeedClass("WorkOrder")]
    [MIVATIXFeedName("f_WorkOrder")]
    [MIVATIXPrefix("Wo")]
    [MIVATIXLinkedDocumentsWindowId(1364)]
	[MIVATIXPrimaryKeyFeedName("wo_pk")]
    [MIVATIXItemTypeId(24)]
    [MIVATIXDetailScreenType(typeof(DetailScreen))]
    public class MIVATIXWorkOrder : MIVATIXBusinessObject
    {
        /// <summary>
        /// Returns WoNumberDisplay, so an order without a number shows "* New *" rather than an
        /// empty string.
        /// </summary>
        public override string RecordNumberForDisplay
        {
            get
            {
                return WoNumberDisplay;
            }
        }

        [Ignore()]
        public override Dictionary<string, Type> AdditionalEncapsulationObjectMethods
        {
            get
            {
                // Each key is a property path, and a dotted key names a property on every task.
                // When IsRefresh is true the map has six entries and leaves out
                // WorkOrderTasks.TrainingRequests and GroupItemCheckOffMembers. Otherwise it has
                // all eight entries.
                return MIVATIXUtility.IsRefresh ? new Dictionary<string, Type>() {
					{ "WorkOrderTasks", typeof(MIVATIXWorkOrderTask) },
					{"WorkOrderTasks.TaskTrades", typeof(MIVATIXWorkOrderTaskTrade) },
					{ "WorkOrderTasks.ScheduleLines", typeof(MIVATIXWorkOrderTaskSchedule) },
                    { "WorkOrderTasks.CheckResults", typeof(MIVATIXMasterCheckResult) },
                    { "WorkOrderTasks.TaskComments", typeof(MIVATIXWorkOrderTaskComment) },
                    { "GroupItems", typeof(MIVATIXGroupItem) }
                } :
                new Dictionary<string, Type>() {
                    { "WorkOrderTasks", typeof(MIVATIXWorkOrderTask) },
					{"WorkOrderTasks.TaskTrades", typeof(MIVATIXWorkOrderTaskTrade) },
					{ "WorkOrderTasks.ScheduleLines", typeof(MIVATIXWorkOrderTaskSchedule) },
                    { "WorkOrderTasks.CheckResults", typeof(MIVATIXMasterCheckResult) },
                    { "WorkOrderTasks.TaskComments", typeof(MIVATIXWorkOrderTaskComment) },
                    { "WorkOrderTasks.TrainingRequests", typeof(MIVATIXTrainingRequest) },
                    { "GroupItems", typeof(MIVATIXGroupItem) },
                    { "GroupItemCheckOffMembers", typeof(MIVATIXWorkOrderGroupItemCheckOffMember) }
                };
            }
        }

        public override Dictionary<Type, string> DependentClasses
        {
            get
            {
                // Each dependent type is paired with the name of its column that holds this work
                // order's id. IsReadyForPushing and StatusItems query labor by "FworWoId" and
                // parts by "FWoId". PostflightPush writes ExWoId and WolnkWoId on charges and item
                // links.
                return new Dictionary<Type, string> {
                    { typeof(MIVATIXWorkOrderLabor), "FworWoId" },
                    { typeof(MIVATIXWorkOrderPart), "FWoId" },
                    { typeof(MIVATIXWorkOrderCharge), "ExWoId" },
                    { typeof(MIVATIXWorkOrderItemLink), "WolnkWoId" } };
            }
        }

        /// <summary>
        /// Because of [Ignore] this flag is not stored and starts as false on every new instance,
        /// so it must be set on the same instance that is then validated.
        /// </summary>
        [Ignore()]
        public bool SkipTaskCheck { get; set; } = false;

        /// <summary>
        /// Each rule sets or clears its own named transient error, so clearing one key never
        /// touches another. The base validation runs first, so its errors are already in place
        /// before these rules run.
        /// </summary>
        public override void PerformInternalValidation()
        {
            base.PerformInternalValidation();

            // The error is raised only when all nine location and tag fields are empty: the four
            // location ids, the tag number, and the four codes. Filling any single one of them,
            // for example only FbCode, clears it.
            if (WoFdId == null && WoFfId == null && WoFbId == null && WoFuId == null && String.IsNullOrWhiteSpace(WoTagNumber) && String.IsNullOrWhiteSpace(FdCode) && String.IsNullOrWhiteSpace(FbCode) && String.IsNullOrWhiteSpace(FfCode) && String.IsNullOrWhiteSpace(FuUnitNumber))
            {
                SetTransientError("LocationTagRequired", "Location or Tag is required");
            }
            else
            {
                ClearTransientError("LocationTagRequired");
            }

            // A tag is required only for item types 0 through 6 and 300; a null item type, or any
            // other value, never raises this error.
            if ((String.IsNullOrWhiteSpace(WoTagNumber)) && (WoItemTypeId != null && ((WoItemTypeId >= 0 && WoItemTypeId <= 6) || (WoItemTypeId == 300))))
            {
                SetTransientError("TagRequired", "Tag is required when item type is selected");
            }
            else
            {
                ClearTransientError("TagRequired");
            }

            if (WoPriId != null)
            {
                // This rule only ever clears. Its key is the translated priority label text rather
                // than a fixed name, so it removes only an error that was stored under that same
                // text.
                ClearTransientError(MIVATIXUtility.GetLangstring("mGOWorkOrderIdentity/txtPriority").ToString());
            }

            // Both estimated dates must be set before they are compared; if only one is set there
            // is no error.
            if (WoEstimatedEndDate != null && WoEstimatedStartDate != null && ((DateTime)WoEstimatedEndDate) < ((DateTime)WoEstimatedStartDate))
            {
                // An end date equal to the start date passes, because the test is strictly "less
                // than".
                SetTransientError("EstimatedDateCompare", MIVATIXUtility.Translate("iPadSystemMessages", "msgEndBeforeStartDates", "End date can not be before the start date"));
            }
            else
            {
                ClearTransientError("EstimatedDateCompare");
            }

            // SkipTaskCheck lets a caller save a work order that has no tasks yet; without it a
            // work order with zero tasks fails validation.
            if (WorkOrderTasks.Count == 0 && !SkipTaskCheck)
            {
                SetTransientError("InternalTaskCheck", MIVATIXUtility.Translate("iPadSystemMessages", "msgWorkorderTaskRequired", "Cannot save a work order without a task"));
            }
            else
            {
                ClearTransientError("InternalTaskCheck");
            }

            // The work-order-type rule applies only once the order has a completion date and a
            // type. The error it raises is cleared only when a comment is entered, so it can stay
            // set after the completion date is removed.
            if (String.IsNullOrWhiteSpace(WoTechComments) && String.IsNullOrWhiteSpace(DeviceGeneralComments))
            {
                if (WoCompletionDate != null && WoWcId != null)
                {
                    MIVATIXDbConnection db = MIVATIXUtility.SharedDbConnection;

                    // WoWcCombinedId prefers the subtype id over the type id, so the subtype's own
                    // flag is the one checked.
                    List<MIVATIXWorkOrderType> foundTypes = db.QueryForRecords<MIVATIXWorkOrderType>(new Dictionary<string, object> { { "Id", WoWcCombinedId } });

                    // If the type record is not stored on the device, no error is raised. Only the
                    // first row returned is checked.
                    if (foundTypes.Count > 0 && foundTypes.First().WcRequireGeneralComment)
                    {
                        SetTransientError("GeneralCommentsRequiredPref", MIVATIXUtility.Translate("iPadSystemMessages", "msgWOGeneralCommentsRequired", "General comments are required to save a work order"));
                    }
                }
            }
            else
            {
                ClearTransientError("GeneralCommentsRequiredPref");
            }

            // This is a second, independent comment rule, driven by the Required setting of the
            // general comment label. It stays in force even when the work-order-type rule above
            // does not apply.
            if (String.IsNullOrWhiteSpace(WoTechComments) && String.IsNullOrWhiteSpace(DeviceGeneralComments))
            {
                MIVATIXLangstring langStr = MIVATIXUtility.GetLangstring("mGOWorkOrderGeneralComments/txtGeneralComment");

                // The label must have non-blank text as well as be marked required. A blank label
                // text switches this rule off even when IsRequired is set.
                if (!String.IsNullOrWhiteSpace(langStr.ToString()) && langStr.IsRequired)
                {
                    SetTransientError("InternalGeneralCommentsRequired", MIVATIXUtility.Translate("iPadSystemMessages", "msgWOGeneralCommentsRequired", "General comments are required to save a work order"));
                    // This return is the last statement in the method, so leaving early here skips
                    // nothing.
                    return;
                }
            }
            else
            {
                ClearTransientError("InternalGeneralCommentsRequired");
            }
        }

        /// <summary>
        /// The steps run in a fixed order: item type, repair center, type, priority, account,
        /// department, then status. The type and priority steps test what the repair center step
        /// has already set, so moving the repair center step after them would change which value
        /// wins.
        /// </summary>
        public override void InitializeNewObject()
        {
            // New orders start out marked as read, because the technician is the one creating
            // them.
            WoRequestDate = DateTime.Now;
            WoReadOnDevice = true;

            MIVATIXDbConnection db = MIVATIXUtility.SharedDbConnection;

            MIVATIXTechnicianPref item;
            item = MIVATIXTechnicianPref.GetPreferenceByName("DefaultWOItemType");

            // The preference text must be non-blank and IntValue must be non-null. When either
            // test fails, the item type is left as it is.
            if (item != null && !String.IsNullOrWhiteSpace(item.StringValue))
            {
                if (item.IntValue != null) WoItemTypeId = item.IntValue;
            }

            item = MIVATIXTechnicianPref.GetPreferenceByName("DefaultWORepairCenter");

            // The repair center's default type, priority and charge are applied first. The
            // separate type and priority preferences below fill in only what the repair center
            // left empty.
            if (item != null && !String.IsNullOrWhiteSpace(item.StringValue))
            {
                if (item.IntValue != null)
                {
                    WoRcId = item.IntValue;

                    // If the repair center is not stored on the device, WoRcId is still set, but
                    // type, priority and charge stay empty and are left to the preferences below.
                    List<MIVATIXRepairCenter> foundRcList = db.QueryForRecords<MIVATIXRepairCenter>(new Dictionary<string, object> { { "Id", WoRcId } });

                    if (foundRcList.Count > 0)
                    {
                        MIVATIXRepairCenter rc = foundRcList[0];
                        // This goes through the WoWcCombinedId setter, which looks up the type
                        // record and splits the value into WoWcId and WoWcsId.
                        WoWcCombinedId = rc.RcWcId;
                        WoPriId = rc.RcPriId;
                        WoCharge = rc.RcChargeDef;
                    }
                }
            }

            // Adding "" turns a null id into an empty string, so this test reads as "no type has
            // been chosen yet".
            if (String.IsNullOrEmpty(WoWcCombinedId + ""))
            {
                item = MIVATIXTechnicianPref.GetPreferenceByName("DefaultWOType");

                if (item != null && !String.IsNullOrWhiteSpace(item.StringValue))
                {
                    if (item.IntValue != null) WoWcCombinedId = item.IntValue;
                }
            }

            // This uses the same null-to-empty test as for the type, here with IsNullOrWhiteSpace.
            if (String.IsNullOrWhiteSpace(WoPriId + ""))
            {
                item = MIVATIXTechnicianPref.GetPreferenceByName("DefaultWOPriority");

                if (item != null && !String.IsNullOrWhiteSpace(item.StringValue))
                {
                    if (item.IntValue != null) WoPriId = item.IntValue;
                }
            }

            item = MIVATIXTechnicianPref.GetPreferenceByName("DefaultWOAccount");

            if (item != null && !String.IsNullOrWhiteSpace(item.StringValue))
            {
                // The account and department preferences are stored as "id~~text". For example
                // "42~~Facilities" gives id 42 and the text "Facilities". int.Parse throws if the
                // part before the "~~" is not a number.
                string[] wcdArr = item.StringValue.Split(new string[] { "~~" }, StringSplitOptions.None);
                // A value with no "~~", such as "42", splits into one part and is skipped. A value
                // with more parts, such as "42~~A~~B", takes the first and last parts, giving id
                // 42 and code "B".
                if (wcdArr != null && wcdArr.Length >= 2)
                {
                    WoCstId = int.Parse(wcdArr.First());
                    CstCode = wcdArr.Last();
                }
            }

            item = MIVATIXTechnicianPref.GetPreferenceByName("DefaultWODepartment");

            if (item != null && !String.IsNullOrWhiteSpace(item.StringValue))
            {
                // The department preference uses the same "id~~text" format and the same parsing
                // as the account.
                string[] wcdArr = item.StringValue.Split(new string[] { "~~" }, StringSplitOptions.None);
                if (wcdArr != null && wcdArr.Length >= 2)
                {
                    WoDpId = int.Parse(wcdArr.First());
                    DpName = wcdArr.Last();
                }
            }

            item = MIVATIXTechnicianPref.GetPreferenceByName("DefaultWOStatus");

            if (item != null && !String.IsNullOrWhiteSpace(item.StringValue))
            {
                if (item.IntValue != null)
                {
                    WoSsId = item.IntValue;

                    // If the status is not stored on the device, WoSsId is still set but WoStatus
                    // stays null.
                    List<MIVATIXStatus> foundStatusList = db.QueryForRecords<MIVATIXStatus>(new Dictionary<string, object> { { "Id", WoSsId } });

                    if (foundStatusList.Count > 0)
                    {
                        MIVATIXStatus status = foundStatusList[0];
                        WoStatus = status.SsDescription;
                    }
                }
            }
        }

        public override bool IsReadyForPushing
        {
           get
            {
                // A false answer from the base class returns at once, before any labor or part
                // query is run.
                bool returnBool = base.IsReadyForPushing;
                if (returnBool == false)
                {
                    return false;
                }
                MIVATIXDbConnection db = MIVATIXUtility.SharedDbConnection;

                // Labor and parts with negative ids exist only on the device. They force a push
                // when the work order itself is new, or when any of its tasks is new, so that they
                // get sent together with their parent.
                List<MIVATIXWorkOrderLabor> foundLaborEntries = db.QueryForRecords<MIVATIXWorkOrderLabor>(new Dictionary<string, object>() { { "FworWoId", Id } });
                if (foundLaborEntries.Count > 0)
                {
                    foreach (var lbr in foundLaborEntries)
                    {
                        if (lbr.Id < 0)
                        {
                            bool completedTaskHasChanges = false;
                            foreach (var lookupObject in WorkOrderTasks)
                            {
                                if (lookupObject.Id < 0)
                                {
                                    completedTaskHasChanges = true;
                                }
                            }

                            // New dependents under a work order and tasks that already exist on
                            // the server do not change the result here; the base answer is
                            // returned.
                            if (Id < 0 || completedTaskHasChanges)
                            {
                                return true;
                            }
                        }
                    }
                }

                // Parts get the same test as labor above, but are found by the FWoId column.
                List<MIVATIXWorkOrderPart> partsHasChanges = db.QueryForRecords<MIVATIXWorkOrderPart>(new Dictionary<string, object>() { { "FWoId", Id } });
                if (partsHasChanges.Count > 0)
                {
                    foreach (MIVATIXWorkOrderPart part in partsHasChanges)
                    {
                        if (part.Id < 0)
                        {
                            bool completedTaskHasChanges = false;
                            foreach (var lookupObject in WorkOrderTasks)
                            {
                                if (lookupObject.Id < 0)
                                {
                                    completedTaskHasChanges = true;
                                }
                            }

                            if (Id < 0 || completedTaskHasChanges)
                            {
                                return true;
                            }
                        }
                    }
                }
                return returnBool;
            }
        }

        /// <summary>
        /// The base postflight runs first. The reply is then read from "NewDataSet", where the task
        /// table key "f_workOrderTask" starts with a lower-case "w", unlike "f_WorkOrder". JObject
        /// keys are case-sensitive.
        /// </summary>
        public override void PostflightPush(object preflightObj, JObject result)
        {
            base.PostflightPush(preflightObj, result);
            // Any exception inside this block is caught and discarded, so the method returns
            // normally. Examples are a missing table, a non-numeric key, or a task that cannot be
            // found. Whatever relinking had not yet happened, and the read-flag step at the end,
            // are then skipped.
            try
            {

                MIVATIXDbConnection db = MIVATIXUtility.SharedDbConnection;
                var wos = result["NewDataSet"]["f_WorkOrder"];
                var wots = result["NewDataSet"]["f_workOrderTask"];
                // This instance is used only to call the dependent-object helpers, and the task
                // ids are passed to them explicitly.
                MIVATIXWorkOrderTask taModel = VStatic.For<MIVATIXWorkOrderTask>();

                // The server reply must carry at least one f_WorkOrder row; its number is stamped
                // onto every relinked task and child record below, so they show the server-issued
                // number instead of the temporary one.
                string woNumber = wos[0]["wo_number"].ToString();

                foreach (var wot in wots)
                {
                    // Task rows with a missing or empty originalPk are skipped. Value<Int64>
                    // throws when the text is not a number, which ends the loop through the catch
                    // below.
                    if (wot["originalPk"] != null && wot["originalPk"].ToString() != "")
                    {
                        // Example: originalPk -7 and woTask_pk 1234. The dependents of task -7 are
                        // gathered, moved to 1234, and task 1234 then gets the server work order
                        // number.
                        Int64 oPk = wot["originalPk"].Value<Int64>();
                        Int64 nPk = wot["woTask_pk"].Value<Int64>();
                        // Only tasks that were created on the device carry a negative original
                        // key; positive keys already match the server and need no relinking.
                        if (oPk < 0)
                        {
                            // Dependents are collected under the old negative task id before the
                            // id changes, because after UpdateDependentObjectsForNewId they can no
                            // longer be found by it.
                            List<MIVATIXBusinessObject> depdntObjs = taModel.GetDependentObjectsForRecordId(oPk);

                            taModel.UpdateDependentObjectsForNewId(nPk, depdntObjs);

                            // The task is looked up by its new server id, so this lookup assumes
                            // the task row itself has already been rekeyed by the time this runs.
                            MIVATIXWorkOrderTask negTask = db.FindById<MIVATIXWorkOrderTask>(nPk);
                            negTask.WoNumber = woNumber;
                            db.Update(negTask);
                            // Each dependent type names its work order and task foreign keys
                            // differently, so each one is rewritten by type; any other dependent
                            // type is left as it is.
                            foreach (MIVATIXBusinessObject tm in depdntObjs)
                            {
                                if (tm is MIVATIXWorkOrderLabor lab)
                                {
                                    // The number is set by its feed field name through
                                    // SetPropertyGeneric, not through a typed property.
                                    lab.SetPropertyGeneric("wo_number", woNumber);
                                    // Id is this instance's Id at the time PostflightPush runs.
                                    lab.FworWoId = Id;
                                    lab.FworWotaskId = negTask?.Id;
                                    db.Update(lab);
                                } 
                                else if (tm is MIVATIXWorkOrderPart par)
                                {
                                    par.SetPropertyGeneric("wo_number", woNumber);
                                    par.FWoId = Id;
                                    par.FWoTaskId = negTask?.Id;
                                    db.Update(par);
                                }
                                else if (tm is MIVATIXWorkOrderCharge oth)
                                {
                                    oth.SetPropertyGeneric("wo_number", woNumber);
                                    oth.ExWoId = Id;
                                    oth.ExWotaskId = negTask?.Id;
                                    db.Update(oth);
                                }
                                else if (tm is MIVATIXWorkOrderItemLink itm)
                                {
                                    // Item links keep the work order number under a different
                                    // field name than labor, parts and charges.
                                    itm.SetPropertyGeneric("wolnkWoNumber", woNumber);
                                    itm.WolnkWoId = Id;
                                    itm.WolnkWotaskId = negTask?.Id;
                                    db.Update(itm);
                                }
                            }

                        }

                    }

                }
                // A work order that was pushed but not yet read is marked read here, so the server
                // flag set by MarkAsRead matches the device.
                MIVATIXWorkOrder woFromRes = db.FindById<MIVATIXWorkOrder>(wos[0]["wo_pk"].Value<Int64>());
                if (woFromRes.WoReadOnDevice != true)
                {
                    woFromRes.MarkAsRead();
                    // MarkAsRead changes only the in-memory flag and starts the server call, so
                    // the save here is what stores the flag on the device.
                    woFromRes.SaveBusinessObject(true);
                }

            }
            catch
            {

            }
        }

        public override MIVATIXBusinessObject DuplicateObject()
        {
            // The copy gets a fresh request date and is linked back to this order through
            // CopyWoId. The log, dates, status and number are cleared so the copy starts as a new,
            // open order.
            MIVATIXBusinessObject copiedObj = base.DuplicateObject();
            MIVATIXDbConnection db = MIVATIXUtility.SharedDbConnection;
            if (copiedObj is MIVATIXWorkOrder wo)
            {
                wo.WoRequestDate = DateTime.Now;
                // CopyWoId is the id of this source order as it is when the copy is made.
                wo.CopyWoId = Id;
                wo.WoLogId = null;
                wo.WoFinishDate = null;
                wo.WoCompletionDate = null;
                wo.WoSLPostDate = null;
                wo.WoStatus = null;
                wo.WoSsId = null;
                wo.WoNumber = null;
                var item = MIVATIXTechnicianPref.GetPreferenceByName("DefaultWOStatus");
                // If the default status preference points to a status that is not stored on the
                // device, status is null and the status text is left empty.
                if (item != null && item.IntValue != null)
                {
                    // The preference value is cast to int? for FindById. It was already checked
                    // for null on the line above.
                    var status = db.FindById<MIVATIXStatus>((int?)item?.IntValue);
                    wo.WoSsId = item?.IntValue;
                    wo.WoStatus = status?.SsDescription;
                }

                // Each task is copied under the new work order id and saved straight away.
                // Completion, finish, failure and resolution are cleared so the copied tasks start
                // out open.
                foreach (var tsk in WorkOrderTasks)
                {
                    // Each task is copied through its own DuplicateObject and then given the new
                    // order's id. wo.Id is whatever id base.DuplicateObject gave the copy.
                    MIVATIXWorkOrderTask newTask = tsk.DuplicateObject() as MIVATIXWorkOrderTask;
                    newTask.WotaskWoId = wo.Id;
                    // WoNumber was set to null above, so every copied task starts with no number.
                    newTask.WoNumber = wo.WoNumber;
                    // The trade id list is taken straight from the source task.
                    newTask.TradeIdListString = tsk.TradeIdListString;
                    newTask.WotaskCompletionDate = null;
                    newTask.WotaskFinishDate = null;
                    newTask.WotaskWorkNotDone = false;
                    newTask.WotaskFaId = null;
                    newTask.FaDescription = null;
                    newTask.WotaskResolutionId = null;
                    newTask.ResolutionDescription = null;

                    // Within this method only the copied tasks are saved. The copied work order is
                    // returned to the caller.
                    newTask.SaveBusinessObject(true);
                }
            }

            return copiedObj;
        }

        #region Methods

        public static async Task PullMyScheduledWorkOrders()
        {
            // The pull is awaited, so the caller sees when it completes and any exception it
            // throws.
            await VStatic.For<MIVATIXWorkOrder>().PullFromServerWithAPIPath("/Execute/WorkOrderListPullSchedWOs");
        }

        public static string DisplayNameForId(string controlName)
        {
            // The control name is looked up in the mGOWorkOrderIdentity group with an empty
            // default, so a name with no translation gives "".
            return MIVATIXUtility.Translate("mGOWorkOrderIdentity", controlName, "");
        }

        /// <summary>
        /// The flag is set only on this instance. The caller has to save the order to store it
        /// locally, as PostflightPush does. The id is sent as text, so an order not yet pushed
        /// sends its negative device id.
        /// </summary>
        public void MarkAsRead()
        {
            WoReadOnDevice = true;
            var api = MIVATIXApi.SharedInstance;
            // The server call is started without being awaited. The local flag is set at once, and
            // whether the call succeeds or fails is never checked.
            _ = api.ApiCallJsonAsync("/Execute/SetWOReadOnDevice", "GET", null, new Dictionary<string, string>() {
                        {"woPk",(Id + "") }
                    });
        }


        #endregion Methods

        public void AutogenerateTemporaryWONumber()
        {
            var properties = Xamarin.Forms.Application.Current.Properties;

            // The counter in the application properties goes up by one on every call, so temporary
            // numbers read "* New 1 *", "* New 2 *" and so on. A stored value that is not a long
            // falls back to 1.
            long nextNum = 1; //Default is 1

            if (properties.ContainsKey("NextWoNumber"))
            {
                // Example: a stored value of 5 gives the number "* New 5 *" and stores 6 for the
                // next call. The word between the asterisks is the translated "New" label.
                nextNum = (properties["NextWoNumber"] as long?) ?? nextNum;
                properties["NextWoNumber"] = nextNum + 1;
            }
            else
            {
                properties.Add("NextWoNumber", nextNum + 1);
            }

            // The number is built from the value read before the counter was increased, so the
            // first call on a fresh install gives 1.
            var woNumber = $"* {MIVATIXUtility.Translate("iPadSystemMessages", "btnNew", "New")} {nextNum} *";
            WoNumber = woNumber;

            // The save is not awaited, so a crash right after this call can lose the new counter
            // value and repeat a number.
            Xamarin.Forms.Application.Current.SavePropertiesAsync();
        }


        /// <summary>
        /// Copies location, tag, hazard and alert flags, item type, repair center, department and
        /// account from this order onto another. This order's number becomes the other order's
        /// WoReferenceNumber. Type, priority, status, dates and the codes FdCode and FbCode are not
        /// copied, and the other order is not saved here.
        /// </summary>
        public void CopyBasicDetailsToWorkOrder(MIVATIXWorkOrder wo)
        {
            wo.WoReferenceNumber = WoNumber;
            wo.WoFdId = WoFdId;
            wo.WoFbId = WoFbId;
            wo.WoFfId = WoFfId;
            wo.WoFuId = WoFuId;
            wo.FuUnitNumber = FuUnitNumber;
            wo.FuRoomNumber = FuRoomNumber;
            wo.FuDescription = FuDescription;
            wo.FfCode = FfCode;
            wo.FbName = FbName;
            wo.FdName = FdName;
            wo.FuAsbestos = FuAsbestos;
            wo.FuHazardousMaterial = FuHazardousMaterial;
            wo.FuLead = FuLead;
            wo.FuMold = FuMold;
            wo.CeCriticalAlarm = CeCriticalAlarm;
            wo.CeHippaCreates = CeHippaCreates;
            wo.CeHippaStores = CeHippaStores;
            wo.CeHippaTransmits = CeHippaTransmits;
            wo.WoItemTypeId = WoItemTypeId;
            wo.WoTagId = WoTagId;
            wo.WoTagNumber = WoTagNumber;
            wo.WoTagDescription = WoTagDescription;
            wo.WoRcId = WoRcId;
            wo.RcName = RcName;
            wo.WoDpId = WoDpId;
            wo.DpName = DpName;
            wo.WoCstId = WoCstId;
            wo.CstCode = CstCode;
        }

        #region Dynamic Properties

        [Ignore()]
        public List<MIVATIXWorkOrderTask> WorkOrderTasks
        {
            get
            {
                // Tasks are found by their WotaskWoId column. Many properties below read this
                // getter again on each access instead of keeping the list.
                return HasManyLookup<MIVATIXWorkOrderTask>("WotaskWoId");
            }
        }

        [Ignore()]
        public MIVATIXWorkOrderType WorkOrderType
        {
            get
            {
                // Because the combined id prefers the subtype, this returns the subtype record
                // when one is set.
                return BelongsToLookup<MIVATIXWorkOrderType>(WoWcCombinedId);
            }
        }

        [Ignore()]
        public MIVATIXRepairCenter RepairCenter
        {
            get
            {
                return BelongsToLookup<MIVATIXRepairCenter>(WoRcId);
            }
        }

        [Ignore()]
        public MIVATIXPriority Priority
        {
            get
            {
                return BelongsToLookup<MIVATIXPriority>(WoPriId);
            }
        }

        [Ignore()]
        public MIVATIXProject Project
        {
            get
            {
                return BelongsToLookup<MIVATIXProject>(WoProjId);
            }
        }

        [Ignore()]
        public List<MIVATIXGroupItem> GroupItems
        {
            get
            {
                // Group items are loaded only for item type 3, where WoTagId holds the group id.
                if (WoItemTypeId != 3)
                {
                    return new List<MIVATIXGroupItem>();
                }

                // Records are matched by PglGrpId equal to WoTagId. Returned objects that are not
                // MIVATIXGroupItem are skipped by the type test below.
                var unconvertedItems = MIVATIXUtility.SharedDbConnection.QueryForRecords(typeof(MIVATIXGroupItem), "PglGrpId", WoTagId);

                var retList = new List<MIVATIXGroupItem>();

                foreach (object obj in unconvertedItems)
                {
                    if (obj is MIVATIXGroupItem condItem)
                    {
                        retList.Add(condItem);
                    }
                }

                return retList;
            }
        }

        [Ignore()]
        public List<MIVATIXWorkOrderGroupItemCheckOffMember> GroupItemCheckOffMembers
        {
            get
            {
                // Check-off members are found by their WogrpclWoId column.
                return HasManyLookup<MIVATIXWorkOrderGroupItemCheckOffMember>("WogrpclWoId");
            }
        }

        [Ignore()]
        public MIVATIXGenInspectionResult GeneratedFromInspectionResult
        {
            get
            {
                // MobileGinId and MobileGcrId are the device-only fields declared near the end of
                // the class.
                return BelongsToLookup<MIVATIXGenInspectionResult>(MobileGinId);
            }
        }

        [Ignore()]
        public MIVATIXGenInspectionCheckResult GeneratedFromInspectionCheckResult
        {
            get
            {
                return BelongsToLookup<MIVATIXGenInspectionCheckResult>(MobileGcrId);
            }
        }

        [Ignore()]
        public MIVATIXBuilding Building
        {
            get
            {
                return BelongsToLookup<MIVATIXBuilding>(WoFbId);
            }
        }

        /// <summary>
        /// The getter returns null, so this property is used only to assign values. The setter
        /// copies tag, location ids and unit number from the value. The item type is taken only if
        /// the value is also a MIVATIXBusinessObject, and otherwise becomes null. A null value
        /// throws NullReferenceException at the first member access.
        /// </summary>
        [Ignore()]
        public ITMAMWI TargetMWIInformation
        {
            get
            {
                return null;
            }
            set
            {
                MIVATIXBusinessObject bo = value as MIVATIXBusinessObject;

                WoTagNumber = value.MWITagNumber;
                WoTagDescription = value.MWIDescription;
                WoItemTypeId = bo?.ItemTypeId;
                WoFdId = value.MWIFdId;
                WoFbId = value.MWIFbId;
                WoFuId = value.MWIFuId;
                FuUnitNumber = value.MWIFuUnitNumber;
            }
        }

        /// <summary>
        /// Fifteen Mwi fields are set to null here. MwiMatterportLink is not among them and keeps
        /// its value.
        /// </summary>
        public void ClearMWIFields()
        {
            MwiLocationId = null;
            MwiFacility = null;
            MwiBuilding = null;
            MwiFloor = null;
            MwiArea = null;
            MwiSublocation = null;
            MwiWarrantyDate = null;
            MwiType = null;
            MwiSubtype = null;
            MwiRiskLevel = null;
            MwiModel = null;
            MwiSerial = null;
            MwiMfg = null;
            MwiNotLocatedDate = null;
            MwiNotLocatedCounter = null;
        }

        public bool TagNumberChanged()
        {
            return true;
        }

        [Ignore()]
        public List<string> StatusItems
        {
            get
            {
                List<string> items = new List<string>();

                // The running timer is matched to this order by comparing work order numbers, not
                // ids.
                var timer = MIVATIXWorkTimer.ForTimerType("WO_TIMER");

                if (timer.IsRunning())
                {
                    var timerBO = timer.TimedObject as MIVATIXWorkOrderTask;

                    if (timerBO != null && timerBO.WoNumber == WoNumber)
                    {
                        items.Add(MIVATIXUtility.Translate("iPadSystemMessages/msgTimer", "T"));
                    }
                }

                var laborPostErrFound = false;
                var laborFound = false;

                #region Labor
                // Any labor row at all for this order adds "L". The error test below looks only at
                // rows with sync status "2".
                var laborFoundEntries = MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXWorkOrderLabor>(new Dictionary<string, object>() { { "FworWoId", Id } });

                if (laborFoundEntries.Count > 0)
                {
                    laborFound = true;

                    foreach (var laborEnt in laborFoundEntries)
                    {
                        // Sync status "2" together with a local or server error code marks a labor
                        // entry that failed to post; parts are flagged on any error code at all.
                        if (laborEnt.SyncStatus == "2")
                        {
                            if (laborEnt.SyncErrorCode == "ELOCAL" || laborEnt.SyncErrorCode == "ESERVER")
                            {
                                laborPostErrFound = true;
                            }
                        }
                    }
                }
                #endregion Labor

                #region Part
                var partFoundEntries = MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXWorkOrderPart>(new Dictionary<string, object>() { { "FWoId", Id } });

                // Parts never add "L". They can only raise the "!" flag.
                foreach (var part in partFoundEntries)
                {
                    if (!String.IsNullOrEmpty(part.SyncErrorCode))
                    {
                        laborPostErrFound = true;
                    }
                }
                #endregion Part




                // The codes are added in the order T, L, !, A. For example, a running timer and
                // labor with a post error give "T L !" in StatusItemsString.
                if (laborFound)
                {
                    items.Add(MIVATIXUtility.Translate("iPadSystemMessages/msgPostedLabor", "L"));
                }

                if (laborPostErrFound)
                {
                    items.Add("!");
                }

                // This is true when any task is assigned to the current user.
                if (IsAssignedToMyself)
                {
                    items.Add(MIVATIXUtility.Translate("iPadSystemMessages/msgAssigned", "A"));
                }

                return items;
            }
        }

        [Ignore()]
        public MIVATIXWorkOrderTask DefaultTask
        {
            get
            {
                var tasks = WorkOrderTasks;

                // If the order has not been pushed, only postable tasks count toward the single
                // default task.
                if (Id < 0) //If this is a negative id we don't have access to dependent objects that have been added, so we do it this manner
                {
                    tasks = tasks.Where(tsk => tsk.IsPostable).ToList();
                }

                // Exactly one counted task is returned. None, or two or more, give null. Example:
                // an unpushed order with two tasks, only one of them postable, returns that
                // postable task.
                if (tasks.Count == 1)
                {
                    return tasks.First();
                }

                return null;
            }
        }

        [Ignore()]
        public List<string> RcLinkFilter
        {
            get
            {
                var returnList = new List<string>();

                // The preference is read by id, and a missing preference counts as false, which
                // goes straight to the full repair center list.
                bool showTaskRcList = MIVATIXTechnicianPref.GetPreferenceById(1174)?.BoolValue ?? false;

                //We're doing it based on the tasks, so we're going to get the overlap of the list of the set of preferred repair centers from this task
                if (showTaskRcList && WorkOrderTasks.Any())
                {
                    foreach (var item in WorkOrderTasks)
                    {
                        // A task without a job library or without repair center links gives an
                        // empty taskRCList.
                        var taskRCList = item.JobLibrary?.RcLinks?.Split(',').ToList() ?? new List<string>();

                        // An empty running list is taken to mean "nothing collected yet", so if
                        // one task's links share nothing with the others, the next task starts the
                        // list over again.
                        if (returnList.Count == 0)
                        {
                            returnList = taskRCList;
                        }
                        else
                        {
                            // Example: tasks with links "1,2,3" and "2,3,4" leave "2" and "3".
                            // Intersect also drops duplicates.
                            returnList = returnList.Intersect(taskRCList).ToList();
                        }
                    }
                }

                //If we found the task path doesn't apply, consider it to just be the full list of RC's
                if (!showTaskRcList || returnList.Count == 0)
                {
                    // Every stored repair center id is added as text. Records that are not
                    // MIVATIXRepairCenter are skipped.
                    foreach (var item in MIVATIXUtility.SharedDbConnection.QueryForRecords(typeof(MIVATIXRepairCenter)))
                    {
                        var rc = item as MIVATIXRepairCenter;
                        if (rc != null)
                        {
                            returnList.Add(rc.Id+"");
                        }
                    }
                }

                return returnList;
            }
        }

        [Ignore()]
        public bool AlertPresent
        {
            get
            {
                // The nullable flags count only when they are true, so null is treated like false.
                // Any non-blank lockout text also raises the alert.
                if (FuAsbestos == true || FuHazardousMaterial == true || FuLead == true || FuMold == true || CeHippaTransmits == true || CeHippaStores == true || CeHippaCreates == true || WoHasLockout || CeCriticalAlarm == true)
                {
                    return true;
                }
                return false;
            }
        }

        [Ignore()]
        public bool RepairCenterHasPhone
        {
            get
            {
                // RepairCenter is read twice, and each read goes through BelongsToLookup.
                return RepairCenter != null && !String.IsNullOrWhiteSpace(RepairCenter.RcPhone);
            }
        }

        [Ignore()]
        public bool IsEntityWorkOrder
        {
            // A work order is an entity work order when its item type equals the ItemTypeId of the
            // MIVATIXEntity model instance.
            get { return WoItemTypeId == VStatic.For<MIVATIXEntity>().ItemTypeId; }
        }

        [Ignore()]
        public bool IsGroupWorkOrder
        {
            // A work order is a group work order when its item type equals the ItemTypeId of the
            // MIVATIXGroup model instance.
            get { return WoItemTypeId == VStatic.For<MIVATIXGroup>().ItemTypeId; }
        }

        [Ignore()]
        public bool CanManipulateInventoryCondition
        {
            get
            {
                // When no langstring is found the button counts as visible, and the item-type
                // rules below decide.
                if (MIVATIXUtility.GetLangstring("mGOWorkOrderIdentity", "btnItemCondition")?.IsVisible ?? true)
                {
                    // Types 3, 5 and 7 through 10, as well as null, cannot change the item
                    // condition. Types 0 through 6 and anything above 10 can. Negative types fall
                    // through both tests and return false.
                    if (WoItemTypeId == null ||
                        WoItemTypeId == 3 ||
                        WoItemTypeId == 5 ||
                        (WoItemTypeId > 6 &&
                        WoItemTypeId < 11)) { return false; }

                    // Example: type 4 gives true and type 8 gives false. Type -1 fails this test
                    // as well and reaches the final false.
                    if ((WoItemTypeId >= 0 &&
                        WoItemTypeId <= 6) ||
                        WoItemTypeId > 10)
                    { return true; }
                }

                return false;
            }
        }

        [Ignore()]
        public bool IsAssignedToMyself
        {
            get
            {
                // Returns true at the first task assigned to the current user. An order with no
                // tasks gives false.
                foreach(var wot in WorkOrderTasks)
                {
                    if (wot.IsAssignedToMyself)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        [Ignore()]
        public String WorkOrderPrimaryTypeString
        {
            get
            {
                // Returns "" when there is no type. For a subtype it moves to the parent type, and
                // if the parent is not stored it keeps the subtype, so the subtype's own
                // description is shown.
                var wt = WorkOrderType;
                if (wt == null) { return ""; }
                if (wt.WcParentId != null)
                {
                    wt = wt.WorkOrderType ?? wt;
                }
                return wt.WcDescription;
            }
        }

        [Ignore()]
        public DateTime? EarliestDueDate
        {
            get
            {
                DateTime? minDate = null;

                // An order with no tasks, or with only closed or finished tasks, gives null.
                foreach(var task in WorkOrderTasks)
                {
                    // Closed or finished tasks are skipped. The first open task sets minDate even
                    // when its due date is null, and a later dated task does not replace that
                    // null.
                    if (task.WotaskCompletionDate != null ||
                        task.WotaskFinishDate != null) { continue; }

                    var date = task.WotaskDueDate;

                    if (minDate == null)
                    {
                        minDate = date;
                        continue;
                    }

                    if (date != null && date < minDate) { minDate = date; }
                }

                return minDate;
            }
        }

        [Ignore()]
        public long WoLocation
        {
            get
            {
                // The most specific location set comes first; unit, then floor, then building,
                // then district give 7, 8, 9 and 10.
                if (WoFuId != null || !String.IsNullOrEmpty(FuUnitNumber)) { return 7; }
                if (WoFfId != null) { return 8; }
                if (WoFbId != null) { return 9; }
                if (WoFdId != null) { return 10; }

                // Only orders not yet on the server use the default location preference; saved
                // orders with no location return -1.
                if (Id > 0) { return -1; }

                var locPref = MIVATIXTechnicianPref.GetPreferenceByName("DefaultWOLocationType");

                // A blank preference text or a null IntValue gives -1. Otherwise the value is
                // widened to long.
                if (String.IsNullOrWhiteSpace(locPref?.StringValue) || locPref.IntValue == null) { return -1; }

                return (long)locPref.IntValue;
            }
        }

        [Ignore()]
        public String StatusItemsString
        {
            get
            {
                // The codes are joined with single spaces. An empty list gives "".
                return String.Join(" ", StatusItems);
            }
        }


        [Ignore()]
        public static bool HasCheckRequirementPreferenceSet
        {
            get
            {
                // A missing preference counts as false.
                var pref = MIVATIXTechnicianPref.GetPreferenceById(1264)?.BoolValue ?? false;

                return pref;
            }
        }



        #endregion


        #region Mapping
        [Ignore()]
        public override bool IsUnread => !(WoReadOnDevice ?? false);

        [Ignore()]
        public String WoNumberDisplay
        {
            get
            {
                // A blank or whitespace-only number also shows "* New *".
                return !String.IsNullOrWhiteSpace(WoNumber) ? WoNumber : "* New *";
            }
        }

        [Ignore()]
        public String WoTaskTypeStringList
        {
            get
            {
                var strs = new List<string>();

                // Each task contributes its job description. Blank descriptions are skipped, and
                // the result is joined with "," and no spaces.
                foreach (var wt in WorkOrderTasks)
                {
                    if (!String.IsNullOrWhiteSpace(wt.FjDescription)) { strs.Add(wt.FjDescription); }
                }

                return String.Join(",", strs.ToArray());
            }
        }

        #region long to long conversion for combined ids
        /// <summary>
        /// [Ignore] keeps this property out of the SQLite table. The feed name "wo_wc_fk" also
        /// appears on WoWcId with a different second argument, and that argument decides which of
        /// the two properties carries the field.
        /// </summary>
        [Ignore()]
        [MIVATIXFeedName("wo_wc_fk", "<7")]
        public long? WoWcCombinedId
        {
            get
            {
                // The subtype id wins when both ids are set. The setter splits the value back into
                // the type and subtype ids using the stored record's parent id.
                var returnVal = WoWcsId ?? WoWcId;

                return returnVal;
            }
            set
            {
                // Each assignment runs a database lookup for the type record. A null value skips
                // the lookup and passes null ids to SetCombinedIds.
                var record = value != null ? MIVATIXUtility.SharedDbConnection.FindById<MIVATIXWorkOrderType>(value) : null;
                long? wcId = null, wcsId = null;
                // When the value is not a known type record, record is null and SetCombinedIds
                // gets no id and no parent id.
                MIVATIXUtility.SetCombinedIds(value, out wcId, out wcsId, record?.Id, record?.WcParentId);
                // WoWcId and WoWcsId are replaced together from the split result.
                WoWcId = wcId;
                WoWcsId = wcsId;
            }
        }
        #endregion long to long conversion for combined ids

        /// <summary>
        /// The properties from here on that have no [Ignore] are columns of the SQLite table. The
        /// attribute gives the server field each one is exchanged with.
        /// </summary>
        [MIVATIXFeedName("wo_number")]
        public String WoNumber { get; set; }
        [MIVATIXFeedName("wo_actionRequested")]
        public String WoActionRequested { get; set; }
        [MIVATIXFeedName("wo_completionDate")]
        public DateTime? WoCompletionDate { get; set; }
        [MIVATIXFeedName("wo_finishDate")]
        public DateTime? WoFinishDate { get; set; }
        [MIVATIXFeedName("wo_requestDate")]
        public DateTime? WoRequestDate { get; set; }
        [MIVATIXFeedName("wo_requestorEmail")]
        public String WoRequestorEmail { get; set; }
        [MIVATIXFeedName("wo_requestorPhone")]
        public String WoRequestorPhone { get; set; }
        [MIVATIXFeedName("wo_requestor")]
        public String WoRequestor { get; set; }
        [MIVATIXFeedName("wo_fd_fk")]
        public long? WoFdId { get; set; }
        [MIVATIXFeedName("wo_fb_fk")]
        public long? WoFbId { get; set; }
        [MIVATIXFeedName("wo_ff_fk")]
        public long? WoFfId { get; set; }
        [MIVATIXFeedName("wo_fu_fk")]
        public long? WoFuId { get; set; }
        [MIVATIXFeedName("tagNumber")]
        public String WoTagNumber { get; set; }
        [MIVATIXFeedName("wo_tag_fk")]
        public long? WoTagId { get; set; }
        [MIVATIXFeedName("wo_pri_fk")]
        public long? WoPriId { get; set; }
        [MIVATIXFeedName("wo_proj_fk")]
        public long? WoProjId { get; set; }
        [MIVATIXFeedName("wo_log_fk")]
        public long? WoLogId { get; set; }
        [MIVATIXFeedName("wo_dp_fk")]
        public long? WoDpId { get; set; }
        [MIVATIXFeedName("wo_rc_fk")]
        public long? WoRcId { get; set; }
        [MIVATIXFeedName("tagDescription")]
        public String WoTagDescription { get; set; }
        [MIVATIXFeedName("wo_xCoordinate")]
        public Double? WoXCoordinate { get; set; }
        [MIVATIXFeedName("wo_yCoordinate")]
        public Double? WoYCoordinate { get; set; }
        [MIVATIXFeedName("wo_itemType_fk")]
        public long? WoItemTypeId { get; set; }
        [MIVATIXFeedName("fd_name")]
        public String FdName { get; set; }
        [MIVATIXFeedName("fd_code")]
        public String FdCode { get; set; }
        [MIVATIXFeedName("fb_code")]
        public String FbCode { get; set; }
        [MIVATIXFeedName("fb_name")]
        public String FbName { get; set; }
        [MIVATIXFeedName("ff_code")]
        public String FfCode { get; set; }
        [MIVATIXFeedName("ff_description")]
        public String FfDescription { get; set; }
        [MIVATIXFeedName("wc_description")]
        public String WcDescription { get; set; }
        [MIVATIXFeedName("wcs_description")]
        public String WcsDescription { get; set; }
        [MIVATIXFeedName("rc_name")]
        public String RcName { get; set; }
        [MIVATIXFeedName("pri_description")]
        public String PriDescription { get; set; }
        [MIVATIXFeedName("wo_techComments")]
        public String WoTechComments { get; set; }
        /// <summary>
        /// The lockout text is kept as a string. WoHasLockout treats any non-blank value as a
        /// lockout.
        /// </summary>
        [MIVATIXFeedName("lockout")]
        public String WoLockout { get; set; }
        [MIVATIXFeedName("gcr_pk")]
        public long? GcrId { get; set; }
        [MIVATIXFeedName("wo_charge")]
        public bool? WoCharge { get; set; }
        [MIVATIXFeedName("fu_roomNumber")]
        public String FuRoomNumber { get; set; }
        [MIVATIXFeedName("fu_asbestos")]
        public bool? FuAsbestos { get; set; }
        [MIVATIXFeedName("fu_lead")]
        public bool? FuLead { get; set; }
        [MIVATIXFeedName("fu_mold")]
        public bool? FuMold { get; set; }
        /// <summary>
        /// This is the stored half of the combined type id, read and written through
        /// WoWcCombinedId.
        /// </summary>
        [MIVATIXFeedName("wo_wc_fk", ">=7")]
        public long? WoWcId { get; set; }
        [MIVATIXFeedName("wo_wcs_fk", ">=7")]
        public long? WoWcsId { get; set; }
        [MIVATIXFeedName("wo_cst_fk")]
        public long? WoCstId { get; set; }
        [MIVATIXFeedName("proj_number")]
        public String ProjNumber { get; set; }
        [MIVATIXFeedName("wo_ss_fk")]
        public long? WoSsId { get; set; }
        [MIVATIXFeedName("wo_status")]
        public String WoStatus { get; set; }
        [MIVATIXFeedName("fu_description")]
        public String FuDescription { get; set; }
        [MIVATIXFeedName("wo_act_fk")]
        public long? WoActId { get; set; }
        [MIVATIXFeedName("wo_supervisor")]
        public String WoSupervisor { get; set; }
        [MIVATIXFeedName("CE_criticalAlarm")]
        public bool? CeCriticalAlarm { get; set; }
        [MIVATIXFeedName("CE_hippaCreates")]
        public bool? CeHippaCreates { get; set; }
        [MIVATIXFeedName("CE_hippaStores")]
        public bool? CeHippaStores { get; set; }
        [MIVATIXFeedName("CE_hippaTransmits")]
        public bool? CeHippaTransmits { get; set; }
        [MIVATIXFeedName("fu_hazardousMaterial")]
        public bool? FuHazardousMaterial { get; set; }
        [MIVATIXFeedName("wo_estimatedEndDate")]
        public DateTime? WoEstimatedEndDate { get; set; }
        [MIVATIXFeedName("wo_estimatedStartDate")]
        public DateTime? WoEstimatedStartDate { get; set; }
        [MIVATIXFeedName("wo_ReferenceNumber")]
        public String WoReferenceNumber { get; set; }
        [MIVATIXFeedName("wo_notifyMe")]
        public bool? WoNotifyMe { get; set; }
        [MIVATIXFeedName("chargeAccountNumber")]
        public String CstCode { get; set; }
        [MIVATIXFeedName("departmentName")]
        public String DpName { get; set; }
        [MIVATIXFeedName("LOG_acceptedDate")]
        public DateTime? LogAcceptedDate { get; set; }
        [MIVATIXFeedName("log_AcceptedBy")]
        public String LogAcceptedBy { get; set; }
        [MIVATIXFeedName("emailResponseType")]
        public int? EmailResponseType { get; set; }
        [MIVATIXFeedName("emailResponseEmailBody")]
        public String EmailResponseEmailBody { get; set; }

        [MIVATIXFeedName("emailResponseEmailSubject")]
        public String EmailResponseEmailSubject { get; set; }

        [MIVATIXFeedName("esaAccountCount")]
        public int? EsaAccountCount { get; set; }
        [MIVATIXFeedName("wo_slpostDate")]
        public DateTime? WoSLPostDate { get; set; }
        /// <summary>
        /// The server is sent the value of OriginatedOnDevice. The setter discards incoming values,
        /// so a pull cannot change it, and [Ignore] keeps it out of the table.
        /// </summary>
        [MIVATIXFeedName("originatedOnDeviceForServer")]
        [Ignore()]
        public bool? OriginatedOnDeviceForServer { get { return OriginatedOnDevice; } set { } }
        /// <summary>
        /// A nullable flag. IsUnread and PostflightPush both treat null as not yet read.
        /// </summary>
        [MIVATIXFeedName("woReadOnDevice")]
        public bool? WoReadOnDevice { get; set; }
        [MIVATIXFeedName("copy_wo_fk")]
        public long? CopyWoId { get; set; }
        [MIVATIXFeedName("fm_serviceInteruption")]
        public String FmServiceInteruption { get; set; }
        [MIVATIXFeedName("wo_createdDate")]
        public DateTime? WoCreatedDate { get; set; }
        [MIVATIXFeedName("woWarrantyExpiration")]
        public DateTime? WoWarrantyExpiration { get; set; }
        [MIVATIXFeedName("inventoryLastDate")]
        public DateTime? InventoryLastDate { get; set; }
        [MIVATIXFeedName("inventoryLastLocation")]
        public String InventoryLastLocation { get; set; }
        [MIVATIXFeedName("inventoryWkFk")]
        public long? InventoryWkId { get; set; }
        [MIVATIXFeedName("inventoryWkFullName")]
        public String InventoryWkFullName { get; set; }
        [MIVATIXFeedName("inventoryIncFk")]
        public long? InventoryIncId { get; set; }
        [MIVATIXFeedName("inventoryCondition")]
        public String InventoryCondition { get; set; }
        [MIVATIXFeedName("updateItemCondition")]
        public bool? UpdateItemCondition { get; set; }
        [MIVATIXFeedName("fu_unitid")]
        public String FuUnitNumber { get; set; }
        [MIVATIXFeedName("mwiLocationID")]
        public String MwiLocationId { get; set; }
        [MIVATIXFeedName("mwiFacility")]
        public String MwiFacility { get; set; }
        [MIVATIXFeedName("mwiBuilding")]
        public String MwiBuilding { get; set; }
        [MIVATIXFeedName("mwiFloor")]
        public String MwiFloor { get; set; }
        [MIVATIXFeedName("mwiArea")]
        public String MwiArea { get; set; }
        [MIVATIXFeedName("mwiSublocation")]
        public String MwiSublocation { get; set; }
        [MIVATIXFeedName("mwiNotLocatedCounter")]
        public int? MwiNotLocatedCounter { get; set; }
        [MIVATIXFeedName("mwiType")]
        public String MwiType { get; set; }
        [MIVATIXFeedName("mwiSubtype")]
        public String MwiSubtype { get; set; }
        [MIVATIXFeedName("mwiRiskLevel")]
        public String MwiRiskLevel { get; set; }
        [MIVATIXFeedName("mwiModel")]
        public String MwiModel { get; set; }
        [MIVATIXFeedName("mwiSerial")]
        public String MwiSerial { get; set; }
        [MIVATIXFeedName("mwiMfg")]
        public String MwiMfg { get; set; }
        [MIVATIXFeedName("mwiNotLocatedDate")]
        public DateTime? MwiNotLocatedDate { get; set; }
        [MIVATIXFeedName("mwiWarrantyDate")]
        public DateTime? MwiWarrantyDate { get; set; }
        [MIVATIXFeedName("mwiMatterportLink")]
        public String MwiMatterportLink { get; set; }
        [MIVATIXFeedName("didLaborCloseSchedFromWO")]
        public bool? DidLaborCloseSchedFromWO { get; set; }
        [MIVATIXFeedName("didLaborFinishTaskFromWO")]
        public bool? DidLaborFinishTaskFromWO { get; set; }
        [MIVATIXFeedName("didLaborCloseTaskFromWO")]
        public bool? DidLaborCloseTaskFromWO { get; set; }
        [MIVATIXFeedName("hasLaborToSaveForNewWO")]
        public bool? HasLaborToSaveForNewWO { get; set; }
        [MIVATIXFeedName("hasSavedLaborOnServer")]
        public bool? HasSavedLaborOnServer { get; set; }
        [MIVATIXFeedName("wc_pk")]
        public long? ShedulerSearchWcId { get; set; }
        [MIVATIXFeedName("wo_dynamicGroupDescription")]
        public String WoDynamicGroupDescription { get; set; }
        [MIVATIXFeedName("wo_item_lineGeometry")]
        public string WoItemLineGeometry { get; set; }
        [MIVATIXFeedName("wo_item_xCoordinate")]
        public double? WoItemXCoordinate { get; set; }
        [MIVATIXFeedName("wo_item_yCoordinate")]
        public double? WoItemYCoordinate { get; set; }
        [MIVATIXFeedName("wo_lineGeometry")]
        public string WoLineGeometry { get; set; }
        [MIVATIXFeedName("woTaskCount")]
        public int? WoTaskCount { get; set; }
        [MIVATIXFeedName("deviceGeneralComments")]
        public String DeviceGeneralComments { get; set; }
        /// <summary>
        /// A non-nullable bool, so a missing value is stored as false.
        /// </summary>
        [MIVATIXFeedName("hasLinkedDocument", ">=7")]
        public bool HasLinkedDocument { get; set; }
        #endregion Mapping

        #region Boolean

        [Ignore()]
        public bool WoHasLockout
        {
            get
            {
                // Whitespace-only lockout text counts as no lockout.
                return !string.IsNullOrWhiteSpace(WoLockout);
            }
        }

        [Ignore()]
        public bool HasNonPendingTasks
        {
            get
            {
                // Returns true at the first task that is not pending. An order with no tasks gives
                // false.
                foreach (var task in WorkOrderTasks)
                {
                    if (!task.IsPending) { return true; }
                }
                return false;
            }
        }

        [Ignore()]
        public bool HasLaborAddPermission
        {
            get
            {
                // The screen name depends on the client name. When there is no menu access entry
                // for that screen, the answer is false.
                return MIVATIXUtility.MenuAccessForScreenName(MIVATIXApi.SharedInstance.MIVATIXClientNameCore == "mobileTMAGO" ? "mGOLabor" : "iPadQPLabor")?.CanAdd ?? false;
            }
        }

        [Ignore()]
        public bool HasPartAddPermission
        {
            get
            {
                // The parts permission chooses its screen name in the same way as labor.
                return MIVATIXUtility.MenuAccessForScreenName(MIVATIXApi.SharedInstance.MIVATIXClientNameCore == "mobileTMAGO" ? "mGOParts" : "iPadQPMaterial")?.CanAdd ?? false;
            }
        }

        [Ignore()]
        public bool HasOtherAddPermission
        {
            get
            {
                // The other-charge permission chooses its screen name in the same way as labor.
                return MIVATIXUtility.MenuAccessForScreenName(MIVATIXApi.SharedInstance.MIVATIXClientNameCore == "mobileTMAGO" ? "mGOOther" : "iPadQPOtherCharge")?.CanAdd ?? false;
            }
        }

        [Ignore()]
        public bool HasTestItemsAddPermission
        {
            get
            {
                // The test-item permission chooses its screen name in the same way as labor.
                return MIVATIXUtility.MenuAccessForScreenName(MIVATIXApi.SharedInstance.MIVATIXClientNameCore == "mobileTMAGO" ? "mGOTestItems" : "iPadQPTestItems")?.CanAdd ?? false;
            }
        }
        [Ignore()]
        public bool CanCancelWorkOrders
        {
            get
            {
                // Like the other preference-backed flags, a preference that is not stored gives
                // false.
                var pref = MIVATIXTechnicianPref.GetPreferenceById(1463)?.BoolValue ?? false;

                return pref;
            }
        }

        [Ignore()]
        public bool MobileTimerOnly
        {
            get
            {
                // A missing preference gives false.
                var pref = MIVATIXTechnicianPref.GetPreferenceById(1266)?.BoolValue ?? false;

                return pref;
            }
        }

        [Ignore()]
        public bool ShowViewInMatterport
            {
            get
            {
                // The preference is read only when the link text is non-blank. A missing
                // preference gives false.
                if (!String.IsNullOrWhiteSpace(MwiMatterportLink))
                {
                    var pref = MIVATIXTechnicianPref.GetPreferenceById(125)?.BoolValue;

                    return pref ?? false;
                }
                return false;
            }
        }

        [Ignore()]
        public bool WorkOrderCanBeEdited
        {
            get
            {
                // Unsynced or changed orders can always be edited. Posted orders can be locked by
                // preference, and closed orders depend on the edit-closed preference.
                if (SyncStatus != "0" || HasChanges) { return true; }

                // A posted order can be locked only once it is fully synced and unchanged, because
                // the earlier test already returned true in every other case.
                if (WoSLPostDate != null && CannotModPostedTransactions) { return false; }

                if (WoCompletionDate == null) { return true; }

                return CanEditClosedWOs;
            }
        }

        [Ignore()]
        public bool HasRequiredUncompletedChecks
        {
            get
            {
                // Both the preference and the task checks must hold. Reading the static preference
                // first means the task checks are not evaluated when it is off.
                return (HasCheckRequirementPreferenceSet && HasUncompletedChecks);
            }
        }

        [Ignore()]
        public bool HasUncompletedChecks
        {
            get
            {
                foreach (var task in WorkOrderTasks)
                {
                    // Tasks without a job library have no checks and are skipped.
                    if (task.JobLibrary == null) { continue; }

                    foreach (var chk in task.JobLibrary.Checks)
                    {
                        var db = MIVATIXUtility.SharedDbConnection;
                        // Results are matched by both check id and task id, so a result recorded
                        // for the same check on another task does not count.
                        var cr = db.QueryForRecords<MIVATIXMasterCheckResult>(new Dictionary<string, object>() { { "ClrChkId", chk.FochkChkId }, { "ClrWoTaskId", task.Id } });

                        if (cr.Count == 0) { return true; }

                        foreach (var chkr in cr)
                        {
                            // A check counts as done only when its result is completed and has a
                            // worker id; a check with no result row at all counts as not done.
                            if (chkr.IsCompleted) { if (chkr.ClrWkId != null) { continue; } }
                            // Example: a check with two results, one completed with a worker and
                            // one not, reaches this line on the second result and returns true.
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        [Ignore()]
        public Boolean AlertWarrantyPresent
        {
            get
            {
                // The expiration must be strictly later than the current local time, so an
                // expiration equal to now gives no alert.
                if (WoWarrantyExpiration != null && DateTime.Compare((DateTime)WoWarrantyExpiration, DateTime.Now) > 0)
                {
                    return true;
                }
                return false;
            }
        }
        [Ignore()]
        public String AlertWarrantyTitle
        {
            get
            {
                // A translated title, with "_Under Warranty" as the default text.
                return MIVATIXUtility.Translate("iPadSystemMessages", "titleUnderWarranty", "_Under Warranty");
            }
        }
        [Ignore()]
        public String AlertWarrantyMessage
        {
            get
            {
                // A translated question, with the English sentence as the default text.
                return MIVATIXUtility.Translate("iPadSystemMessages", "msgUnderWarrantyProceed", "_This item is currenty under warranty. Do you want to proceed?");
            }
        }
        [Ignore()]
        public String AlertWarrantyInfoMessage
        {
            get
            {
                // No info message is built for item types 3, 8 and 10. Types that are not listed
                // in the switch produce " - " followed by the warranty date.
                if (WoWarrantyExpiration != null && WoItemTypeId != null && WoItemTypeId != 3 && WoItemTypeId != 8 && WoItemTypeId != 10)
                {
                    String tagNo = "", tagDesc = "";
                    if (WoItemTypeId != null)
                    {
                        switch (WoItemTypeId)
                        {
                            case 0:
                            case 1:
                            case 2:
                            case 4:
                            case 5:
                            case 6:
                            case 300:
                                tagNo = WoTagNumber;
                                tagDesc = WoTagDescription;
                                break;
                            case 7:
                                // Type 7 and type -1 both describe the item by unit number and
                                // unit description.
                                tagNo = FuUnitNumber;
                                tagDesc = FuDescription;
                                break;
                            case -1:
                                tagNo = FuUnitNumber;
                                tagDesc = FuDescription;
                                break;
                            case 9:
                                // Type 9 describes the item by building code and name.
                                tagNo = FbCode;
                                tagDesc = FbName;
                                break;
                        }
                    }

                    // The expiration is formatted with {0:g}, the general short date and time
                    // pattern of the current culture.
                    return tagNo + " - " + tagDesc + "\n" + MIVATIXUtility.Translate("iPadSystemMessages", "lblCoveredThrough", "_Covered through") + " " + string.Format("{0:g}", WoWarrantyExpiration);
                }
                return "";
            }
        }

        [Ignore()]
        public bool IsMappable
        {
            get
            {
                // The order's own coordinates are checked first, then the building's coordinates,
                // then the building's full address.
                if (WoXCoordinate != null && WoYCoordinate != null)
                {
                    return true;
                }

                // Building is a BelongsToLookup on WoFbId, so an order without a building id falls
                // through to false.
                var bldg = Building;

                if (bldg != null)
                {
                    if (bldg.FbXCoordinate != null && bldg.FbYCoordinate != null) { return true; }
                    // A building can be placed on the map by its coordinates, or by a full street
                    // address with city, state and zip all present.
                    if (bldg.FbAddress1?.Length > 0 && bldg.FbCity?.Length > 0 && bldg.FbStateCode?.Length > 0 && bldg.FbZip?.Length > 0) { return true; }
                }

                return false;
            }
        }


        [Ignore()]
        public Boolean AlertSvcInterruptAreaPresent
        {
            get
            {
                // Any non-empty service interruption text raises this alert.
                return !String.IsNullOrEmpty(FmServiceInteruption);
            }
        }

        [Ignore()]
        public bool IsOnMWI
        {
            get
            {
                if (String.IsNullOrEmpty(WoTagNumber)) { return false; }

                // This uses the same item-type range as the TagRequired rule in
                // PerformInternalValidation, and it also needs a non-empty tag number.
                if (WoItemTypeId != null && ((WoItemTypeId >= 0 && WoItemTypeId <= 6) || (WoItemTypeId == 300)))
                {
                    return true;
                }

                return false;
            }
        }

        [Ignore()]
        public bool HasLocationInformation
        {
            get
            {
                // Only item types 3 and 5 report no location information. A null item type gives
                // true.
                return !(WoItemTypeId == 3 || WoItemTypeId == 5);
            }
        }

        [Ignore()]
        public bool CanEditClosedWOs
        {
            get
            {
                // A missing preference gives false. WorkOrderCanBeEdited falls back to this flag
                // for orders with a completion date.
                var pref = MIVATIXTechnicianPref.GetPreferenceById(1143)?.BoolValue ?? false;

                return pref;
            }
        }

        [Ignore()]
        public bool AllowUserToPopulateFinishDateOnWO
        {
            get
            {
                // A missing preference gives false.
                var pref = MIVATIXTechnicianPref.GetPreferenceById(1156)?.BoolValue ?? false;

                return pref;
            }
        }

        [Ignore()]
        public bool AllowUserToPopulateCloseDateOnWO
        {
            get
            {
                // A missing preference gives false.
                var pref = MIVATIXTechnicianPref.GetPreferenceById(1157)?.BoolValue ?? false;

                return pref;
            }
        }
        

        [Ignore()]
        public bool AllowDistribCloseWorkOrders
        {
            get
            {
                // A missing preference gives false.
                var pref = MIVATIXTechnicianPref.GetPreferenceById(1309)?.BoolValue ?? false;

                return pref;
            }
        }

        [Ignore()]
        public bool CannotModPostedTransactions
        {
            get
            {
                // WorkOrderCanBeEdited reads this flag for orders that have a post date. A missing
                // preference gives false.
                var pref = MIVATIXTechnicianPref.GetPreferenceById(1336)?.BoolValue ?? false;

                return pref;
            }
        }

        [Ignore()]
        public bool CanEditSpecialFields
        {
            get
            {
                // Special fields can be edited when either the general edit rule or the all-fields
                // rule allows it.
                return WorkOrderCanBeEdited || CanEditAllFields;
            }
        }

        [Ignore()]
        public bool CanEditAllFields
        {
            get
            {
                // On clients other than mobileTMAGO, every field can always be edited.
                if (MIVATIXApi.SharedInstance.MIVATIXClientNameCore != "mobileTMAGO") { return true; }
                else
                {
                    return OriginatedOnDevice;
                }
            }
        }

        [Ignore()]
        public bool MultiTaskWOsWithAddAccess
        {
            get
            {
                // A missing preference gives false.
                var pref = MIVATIXTechnicianPref.GetPreferenceById(1441)?.BoolValue ?? false;
                return pref;
            }
        }

        [Ignore()]
        public bool CanEditAllFieldsOnTask
        {
            get
            {
                // On mobileTMAGO the result is true only when the multi-task preference is set or
                // the order originated on the device.
                if (MIVATIXApi.SharedInstance.MIVATIXClientNameCore != "mobileTMAGO") { return true; }
                else
                {
                    if (MultiTaskWOsWithAddAccess) { return true; }
                    if (OriginatedOnDevice) { return true; }
                    return CanEditAllFields;
                }
            }
        }

        #endregion


        #region MobileOnly
        /// <summary>
        /// These three properties carry no MIVATIXFeedName attribute, unlike the mapped fields
        /// above. The first two are the keys used by the GeneratedFromInspection lookups.
        /// </summary>
        public long? MobileGinId { get; set; }
        public long? MobileGcrId { get; set; }
        public String MobileOrigWoNumber {get; set; }
        #endregion

        public static async Task<bool> CancelWorkOrder(long wo_id)
        {
            // The call is attempted only when the network can be reached. It changes nothing in
            // the local record.
            if (MIVATIXUtility.IsNetworkReachable())
            {
                var api = MIVATIXApi.SharedInstance;
                var response = await api.ApiCallJsonAsync("/Execute/CancelWO", "GET", null, new Dictionary<string, string>() {{ "woPk", wo_id+ "" }});
                Console.WriteLine("Results:" + response);
                // A null response, or no network, is reported as a failed cancel in the same way
                // as an error result from the server.
                if (response != null)
                {
                    // An error result returns false. Any other non-null response counts as a
                    // successful cancel, and the "status" value is only written to the console.
                    if (MIVATIXUtility.ShowMessageIfApiErrorResult(response))
                    {
                        Console.WriteLine("error on push");
                        return false;
                    }

                    Console.WriteLine(response["status"]);

                    return true;
                }
            }
            return false;
        }

    }
}
