/*
 * Represents a general inspection result tied to a work order task, with each property mapped to a
 * feed field for sync. Lookups resolve its section results, its work orders and its task. Checkout
 * and checkin change the ownership fields, save locally and push to the server, and checkout
 * undoes its local changes if the push fails. The work timer hooks send timing to the task and
 * build a prefilled labor entry. LoadGeneralInspections searches live work orders for the current
 * WkId and pulls each linked inspection result by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using System;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedName("f_GenInspectionResult")]
    [MIVATIXPrimaryKeyFeedName("GIN_PK")]
    [MIVATIXPrefix("Gin")]
    [MIVATIXFeedCategory("GeneralInspectionBusinessObjects")]
    [MIVATIXFeedClass("InspectionResult")]
    [MIVATIXDetailScreenType(typeof(Screens.GeneralInspection.DetailScreen))]
    public class MIVATIXGenInspectionResult : MIVATIXBusinessObject, ITMATimableObject
    {
        [MIVATIXFeedName("wo_number")]
        public string GinWorkOrderNumber { get; set; }

        [MIVATIXFeedName("woTask_completionDate")]
        public DateTime? WoTaskCompletionDate { get; set; }

        [MIVATIXFeedName("woTask_finishDate")]
        public DateTime? WoTaskFinishDate { get; set; }

        [MIVATIXFeedName("wo_status")]
        public string WoStatus { get; set; }

        [MIVATIXFeedName("woTask_workNotDone")]
        public Boolean? WoTaskWorkNotDone { get; set; }

        /// <summary>
        /// Shows the work order number, not the inspection's own code, as the record number.
        /// </summary>
        public override string RecordNumberForDisplay
        {
            get
            {
                return GinWorkOrderNumber;
            }
        }

        
        [MIVATIXFeedName("GIN_GIF_FK")]
        public long? GinGifId { get; set; }
        
        [MIVATIXFeedName("GIN_WOTask_FK")]
        public long? GinWotaskId { get; set; }

        [MIVATIXFeedName("GIN_CODE")]
        public string GinCode { get; set; }

        [MIVATIXFeedName("GIN_NAME")]
        public string GinName { get; set; }

        [MIVATIXFeedName("GIN_COMMENT")]
        public string GinComment { get; set; }

        [MIVATIXFeedName("GIN_CheckedOutBy_fk")]
        public long? GinCheckedOutById { get; set; }

        [MIVATIXFeedName("GIN_CheckedOut")]
        public Boolean GinCheckedOut { get; set; }

        [MIVATIXFeedName("GIN_CheckedOutDateTime")]
        public DateTime? GinCheckedOutDateTime { get; set; }

        [MIVATIXFeedName("GIN_InspectedBy_fk")]
        public long? GinInspectedById { get; set; }

        [MIVATIXFeedName("GIN_InspectedDateTime")]
        public DateTime? GinInspectedDateTime { get; set; }

        [MIVATIXFeedName("GIN_DEFAULT_PRI_FK")]
        public long? GinDefaultPriId { get; set; }

        [MIVATIXFeedName("GIN_DEFAULT_RC_FK")]
        public long? GinDefaultRcId { get; set; }

        [MIVATIXFeedName("GIN_DEFAULT_WC_FK")]
        public long? GinDefaultWcId { get; set; }

        [MIVATIXFeedName("GCR_DEFAULT_WCS_FK", ">=7")]
        public long? GcrDefaultWcsId { get; set; }

        [MIVATIXFeedName("GIN_DEFAULT_FO_FK")]
        public long? GinDefaultFoId { get; set; }

        [MIVATIXFeedName("GIN_DEFAULT_FTR_FK")]
        public long? GinDefaultFtrId { get; set; }

        [MIVATIXFeedName("CheckedOutBy")]
        public string CheckedOutBy { get; set; }

        [MIVATIXFeedName("rc_name")]
        public string RcName { get; set; }

        [MIVATIXFeedName("pri_description")]
        public string PriDescription { get; set; }

        [MIVATIXFeedName("fo_description")]
        public string FoDescription { get; set; }

        [MIVATIXFeedName("ftr_description")]
        public string FtrDescription { get; set; }

        [MIVATIXFeedName("wc_description")]
        public string WcDescription { get; set; }

        [MIVATIXFeedName("rc_code")]
        public string RcCode { get; set; }

        /// <summary>
        /// Maps dotted relationship paths to the type each path yields, naming the three nested
        /// levels below this record: section results, then their item results, then their check
        /// results. A new dictionary is built on every read.
        /// </summary>
        [Ignore]
        public override Dictionary<string, Type> AdditionalEncapsulationObjectMethods
        {
            get
            {
                var aditionalMethods = new Dictionary<string, Type>();
                aditionalMethods.Add("SectionResults", typeof(MIVATIXGenInspectionSectionResult));
                aditionalMethods.Add("SectionResults.ItemResults", typeof(MIVATIXGenInspectionItemResult));
                aditionalMethods.Add("SectionResults.ItemResults.CheckResults", typeof(MIVATIXGenInspectionCheckResult));
                return aditionalMethods;
            }
        }

        /// <summary>
        /// Goes through WorkOrderTask, so it depends on GinWotaskId resolving to a task.
        /// </summary>
        [Ignore]
        public MIVATIXWorkOrder WorkOrder { get { return WorkOrderTask.CurrentWorkOrder; } }

        /// <summary>
        /// Section results whose GsrGinId points at this record.
        /// </summary>
        [Ignore]
        public List<MIVATIXGenInspectionSectionResult> SectionResults
        {
            get
            {
                return HasManyLookup<MIVATIXGenInspectionSectionResult>("GsrGinId");
            }
        }

        /// <summary>
        /// Work orders that reference this inspection through MobileGinId.
        /// </summary>
        [Ignore]
        public List<MIVATIXWorkOrder> LocalCorrectiveWorkOrders
        {
            get
            {
                return HasManyLookup<MIVATIXWorkOrder>("MobileGinId");
            }
        }

        [Ignore]
        public MIVATIXWorkOrderTask WorkOrderTask
        {
            get
            {
                return BelongsToLookup<MIVATIXWorkOrderTask>(GinWotaskId);
            }
        }



        /// <summary>
        /// Clears every checkout field, saves and pushes. Unlike CheckoutInspection, it keeps the
        /// local changes whatever PushToServer returns, and hands that result back to the caller.
        /// </summary>
        public async Task<Boolean> CheckinInspection()
        {
            GinCheckedOutById = null;
            GinCheckedOut = false;
            GinCheckedOutDateTime = null;
            CheckedOutBy = null;
            HasChanges = true;
            SaveBusinessObject(true);
            return await PushToServer();
        }

        /// <summary>
        /// True when nobody holds the inspection (null or 0) or the current user does. For example,
        /// with UserId 42 an owner of 42 or 0 allows checkout, and an owner of 17 does not.
        /// </summary>
        public Boolean CanCheckoutInspection
        {
            get
            {
                return (GinCheckedOutById == null || GinCheckedOutById == 0 || GinCheckedOutById == MIVATIXUtility.UserId);
            }
        }

        /// <summary>
        /// Claims the inspection for the current user, saves it and pushes it at once so the server
        /// receives the claim.
        /// </summary>
        public async Task<Boolean> CheckoutInspection()
        {
            GinCheckedOutById = MIVATIXUtility.UserId;
            GinCheckedOut = true;
            GinCheckedOutDateTime = DateTime.Now;
            CheckedOutBy = MIVATIXUtility.UserFirstLastName;
            HasChanges = true;
            SaveBusinessObject(true);
            var result = await PushToServer();
            // When the push fails, the ownership fields are cleared again and SyncStatus and
            // HasChanges are reset before saving, so the local record does not keep a claim the
            // server never received.
            if (!result)
            {
                GinCheckedOutById = null;
                GinCheckedOut = false;
                GinCheckedOutDateTime = null;
                CheckedOutBy = null;
                SyncStatus = "0";
                HasChanges = false;
                SaveBusinessObject(true);
            }
            return result;
        }

        /// <summary>
        /// Only an exact match with UserId counts, so a null owner never does, unlike in
        /// CanCheckoutInspection.
        /// </summary>
        [Ignore]
        public bool IsCheckedOutToMe
        {
            get
            {
                return (GinCheckedOutById == MIVATIXUtility.UserId);
            }
        }

        /// <summary>
        /// Display text for the checkout flag.
        /// </summary>
        [Ignore]
        public string CheckedOut
        {
            get
            {
                return GinCheckedOut ? "Yes" : "No";
            }
        }

        /// <summary>
        /// The timer type is ignored, and time is always booked against the work order task.
        /// </summary>
        public ITMATimableObject GetTimedObject(String timertype)
        {
            return WorkOrderTask;
        }

        /// <summary>
        /// Builds a labor detail screen prefilled from the task and the timer. For example, a timer
        /// span of 1 hour 30 minutes gives FworHours 1.5. The labor record is created but not saved
        /// here; the page receives it as its BusinessObject.
        /// </summary>
        public Page GetWorkTimerDetailPage(MIVATIXWorkTimer timer)
        {
            MIVATIXContentPage page = new Screens.QuickPost.Labor.DetailScreen();
            var workOrderLabor = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderLabor>();
            workOrderLabor.DidComeFromWO = true;
            workOrderLabor.FworWotaskId = WorkOrderTask.Id;
            workOrderLabor.FworWoId = WorkOrderTask.WotaskWoId;
            workOrderLabor.FworHours = timer.GetWorkTimeSpan().TotalHours;
            workOrderLabor.FworWoNumber = WorkOrderTask.WoNumber;
            workOrderLabor.FworWkId = MIVATIXUtility.WkId;
            page.BusinessObject = workOrderLabor;
            return page;
        }

        /// <summary>
        /// Searches live work orders assigned to the current WkId, filtering on work order and task
        /// completion and finish dates and on gin_pk. It then pulls each linked inspection result
        /// by its id.
        /// </summary>
        public static async Task LoadGeneralInspections()
        {
            var model = VStatic.For<MIVATIXWorkOrder>();
            // Most keys carry a |null suffix with a string flag, and the constraints entry lists
            // the five fields the other entries filter on.
            var filters = new Dictionary<String, Object>()
            {
                {"wos_wk_fk", MIVATIXUtility.WkId},
                {"wos_completionDate|null", "0"},
                {"woTask_completionDate|null", "0"},
                {"woTask_finishDate|null", "0"},
                {"gin_pk|null", "1"},
                {"constraints", "woTask_completionDate,woTask_finishDate,wos_completionDate,wos_wk_fk,gin_pk"}
            };

            var options = new Dictionary<String, Object>()
            {
                { "hydrated", true },
                { "rawConstraints", true},
                { "searchIfEmpty", true }
            };
            var results = await model.LiveSearch(filters, options);

            foreach (var result in results)
            {
                var workOrder = result as MIVATIXWorkOrder;
                if (workOrder != null)
                {
                    // Each task with a GinId triggers its own awaited pull, so the pulls run one
                    // after another and their number grows with the number of linked tasks.
                    foreach (MIVATIXWorkOrderTask wotask in workOrder.WorkOrderTasks)
                    {
                        if (wotask.GinId != null)
                        {
                            long wotaskId = (long)wotask.GinId;
                            var ginResult = await MIVATIXBusinessObject.PullUsingId<MIVATIXGenInspectionResult>(wotaskId);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Looks up the repair center of the task's current work order in the shared database. It
        /// returns true only when the first match has RcGIBypassCheckOut equal to true, and false
        /// when nothing matches.
        /// </summary>
        [Ignore]
        public bool HasRcByPassCheckout
        {
            get
            {
                var db = MIVATIXUtility.SharedDbConnection;
                List<MIVATIXRepairCenter> results = db.QueryForRecords<MIVATIXRepairCenter>(
                    new Dictionary<string, object>
                    {
                        { "Id", WorkOrderTask.CurrentWorkOrder.WoRcId }
                    }
                );
                if (results.Count > 0)
                {
                    if (results[0].RcGIBypassCheckOut == true) { return true; }
                    return false;
                }
                return false;
            }
        }

    }
}
