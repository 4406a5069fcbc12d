/*
 * Models a work order record from the f_WorkOrder feed together with its tasks and their trades,
 * which HasManyLookup finds by matching each child's key property. WoLocation picks a translated
 * location-level label from whichever location fields are filled. TaskTypeStringList folds the job
 * library description of every task into one comma-separated string. Both are computed on each
 * read and carry Ignore, so SQLite maps no column for them. AdditionalEncapsulationObjectMethods
 * lists the related collections by member path and element type for the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriDor;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXDependentModel]
    [MIVATIXFeedName("f_WorkOrder")]
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("WorkOrderHistory")]
    [MIVATIXPrefix("Wo")]
    [MIVATIXPrimaryKeyFeedName("wo_pk")]
    public class MIVATIXWorkOrderHistory : MIVATIXBusinessObject
    {
        /// <summary>
        /// The list is queried fresh on every access and holds the tasks whose WotaskWoId equals
        /// this record's key; the string must stay equal to that property's name on
        /// MIVATIXWorkOrderHistoryTask.
        /// </summary>
        public List<MIVATIXWorkOrderHistoryTask> WorkOrderTasks => HasManyLookup<MIVATIXWorkOrderHistoryTask>("WotaskWoId");

        /// <summary>
        /// A new dictionary is built on each read. WorkOrderTasks names the list above, and the
        /// dotted path WorkOrderTasks.Trades reaches each task's Trades list; each path is paired
        /// with that list's element type.
        /// </summary>
        public override Dictionary<string, Type> AdditionalEncapsulationObjectMethods => new Dictionary<string, Type> { { "WorkOrderTasks", typeof(MIVATIXWorkOrderHistoryTask) }, { "WorkOrderTasks.Trades", typeof(MIVATIXWorkOrderHistoryTaskTrade) } };

        [Ignore]
        public string WoLocation
        {
            get
            {
                var prefix = MIVATIXApi.SharedInstance.MIVATIXLangStringPrefix;

                // The checks run from the most specific level to the least, so a unit id wins over
                // floor, building and facility. For example, an empty FuUnitNumber with both
                // FfDescription and FbCode filled yields the floor label, because the floor test
                // comes first. Each Translate call passes the prefixed group, a key and an English
                // label.
                if (!string.IsNullOrEmpty(FuUnitNumber))
                    return MIVATIXUtility.Translate(prefix + "WorkOrderIdentity", "ddlLocationType7", "Area");
                if (!string.IsNullOrEmpty(FfDescription))
                    return MIVATIXUtility.Translate(prefix + "WorkOrderIdentity", "ddlLocationType8", "Floor");
                if (!string.IsNullOrEmpty(FbCode))
                    return MIVATIXUtility.Translate(prefix + "WorkOrderIdentity", "ddlLocationType9", "Building");
                if (!string.IsNullOrEmpty(FdCode))
                    return MIVATIXUtility.Translate(prefix + "WorkOrderIdentity", "ddlLocationType10", "Facility");
                // Reached when none of the four fields has text, so callers can get null rather
                // than an empty string.
                return null;
            }
        }
        [Ignore]
        public string TaskTypeStringList
        {
            get
            {
                // Entries follow the order of WorkOrderTasks. For example, three tasks whose job
                // libraries read Paint, none (null library) and Repair give "Paint,Repair". With
                // no tasks, the result is an empty string.
                var taskStrings = new List<string>();
                foreach (var workOrderTask in WorkOrderTasks)
                {
                    // Each JobLibrary access is its own lookup by the task's WotaskFoId. Tasks
                    // with a missing library or a whitespace-only description are both skipped.
                    if (workOrderTask.JobLibrary != null && !string.IsNullOrWhiteSpace(workOrderTask.JobLibrary.FjDescription))
                        taskStrings.Add(workOrderTask.JobLibrary.FjDescription);
                }

                // The entries are joined with a bare comma and no space.
                return string.Join(",", taskStrings.ToArray());
            }
        }

        [MIVATIXFeedName("wo_number")]
        public string WoNumber { get; set; }

        [MIVATIXFeedName("wo_requestDate")]
        public DateTime? WoRequestDate { get; set; }

        [MIVATIXFeedName("wo_lastModifier")]
        public string WoLastModifier { get; set; }

        [MIVATIXFeedName("wo_actionRequested")]
        public string WoActionRequested { get; set; }

        [MIVATIXFeedName("wo_techComments")]
        public string WoTechComments { get; set; }

        [MIVATIXFeedName("wo_sibling_fk")]
        public long? WoSiblingId { get; set; }

        [MIVATIXFeedName("fu_description")]
        public string FuDescription { get; set; }

        [MIVATIXFeedName("fb_name")]
        public string FbName { get; set; }

        [MIVATIXFeedName("fd_name")]
        public string FdName { get; set; }

        [MIVATIXFeedName("ff_code")]
        public string FfCode { get; set; }

        [MIVATIXFeedName("fd_code")]
        public string FdCode { get; set; }

        [MIVATIXFeedName("fb_code")]
        public string FbCode { get; set; }

        [MIVATIXFeedName("ff_description")]
        public string FfDescription { get; set; }

        [MIVATIXFeedName("wo_charge")]
        public bool? WoCharge { get; set; }

        [MIVATIXFeedName("wo_requestor")]
        public string WoRequestor { get; set; }

        [MIVATIXFeedName("wo_status")]
        public string WoStatus { get; set; }

        [MIVATIXFeedName("rc_name")]
        public string RcName { get; set; }

        [MIVATIXFeedName("pri_description")]
        public string PriDescription { get; set; }

        [MIVATIXFeedName("wc_description")]
        public string WcDescription { get; set; }

        [MIVATIXFeedName("wcs_description")]
        public string WcsDescription { get; set; }

        [MIVATIXFeedName("proj_number")]
        public string ProjNumber { get; set; }

        [MIVATIXFeedName("wo_finishDate")]
        public DateTime? WoFinishDate { get; set; }

        [MIVATIXFeedName("lockout")]
        public string WoLockout { get; set; }

        /// <summary>
        /// WoLocation reads this first, as its most specific location test, although the feed field
        /// is named fu_unitid.
        /// </summary>
        [MIVATIXFeedName("fu_unitid")]
        public string FuUnitNumber { get; set; }

        [MIVATIXFeedName("wo_itemType_fk")]
        public long? WoItemTypeId { get; set; }

        [MIVATIXFeedName("tagNumber")]
        public string WoTagNumber { get; set; }

        [MIVATIXFeedName("tagDescription")]
        public string WoTagDescription { get; set; }

        [MIVATIXFeedName("fu_roomNumber")]
        public string FuRoomNumber { get; set; }

        [MIVATIXFeedName("wo_requestorPhone")]
        public string WoRequestorPhone { get; set; }

        /// <summary>
        /// The charge account code arrives under the feed field chargeAccountNumber.
        /// </summary>
        [MIVATIXFeedName("chargeAccountNumber")]
        public string CstCode { get; set; }

        [MIVATIXFeedName("wo_estimatedEndDate")]
        public DateTime? WoEstimatedEndDate { get; set; }

        [MIVATIXFeedName("wo_estimatedStartDate")]
        public DateTime? WoEstimatedStartDate { get; set; }

        [MIVATIXFeedName("wo_requestorEmail")]
        public string WoRequestorEmail { get; set; }

        [MIVATIXFeedName("wo_notifyMe")]
        public bool? WoNotifyMe { get; set; }

        [MIVATIXFeedName("departmentName")]
        public string DpName { get; set; }

        /// <summary>
        /// These foreign keys are stored as ids only; this class defines no lookups for them.
        /// </summary>
        [MIVATIXFeedName("wo_fb_fk")]
        public long? WoFbId { get; set; }

        [MIVATIXFeedName("wo_fd_fk")]
        public long? WoFdId { get; set; }

        [MIVATIXFeedName("wo_fu_fk")]
        public long? WoFuId { get; set; }

        [MIVATIXFeedName("wo_ff_fk")]
        public long? WoFfId { get; set; }

        [MIVATIXFeedName("wo_wc_fk")]
        public long? WoWcId { get; set; }

        [MIVATIXFeedName("wo_wcs_fk")]
        public long? WoWcsId { get; set; }

        [MIVATIXFeedName("wo_dp_fk")]
        public long? WoDpId { get; set; }

        [MIVATIXFeedName("wo_rc_fk")]
        public long? WoRcId { get; set; }

        [MIVATIXFeedName("wo_pri_fk")]
        public long? WoPriId { get; set; }

        [MIVATIXFeedName("wo_completionDate")]
        public DateTime? WoCompletionDate { get; set; }
    }
}
