/*
 * Represents one task of a work order record from the f_workOrderTask feed. It links up to its
 * work order through WotaskWoId and down to its trades and its job library entry.
 * MIVATIXWorkOrderHistory.TaskTypeStringList reads the JobLibrary description of each task.
 */
using System;
using System.Collections.Generic;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXDependentModel]
    [MIVATIXFeedName("f_workOrderTask")]
    [MIVATIXPrimaryKeyFeedName("wotask_pk")]
    [MIVATIXPrefix("Wotask")]
    public class MIVATIXWorkOrderHistoryTask:MIVATIXBusinessObject
    {
        /// <summary>
        /// Holds every trade row whose WotradeWotaskId equals this task's key, looked up again on
        /// each read.
        /// </summary>
        public List<MIVATIXWorkOrderHistoryTaskTrade> Trades => HasManyLookup<MIVATIXWorkOrderHistoryTaskTrade>("WotradeWotaskId");
        /// <summary>
        /// Resolved from WotaskFoId; TaskTypeStringList allows for this returning null.
        /// </summary>
        public MIVATIXJobLibrary JobLibrary => BelongsToLookup<MIVATIXJobLibrary>(WotaskFoId);

        [MIVATIXFeedName("fa_description")]
        public string FaDescription { get; set; }

        [MIVATIXFeedName("fj_description")]
        public string FjDescription { get; set; }

        [MIVATIXFeedName("fo_code")]
        public string FoCode { get; set; }

        [MIVATIXFeedName("fo_description")]
        public string FoDescription { get; set; }

        [MIVATIXFeedName("resolution_desc")]
        public string ResolutionDesc { get; set; }

        [MIVATIXFeedName("tradelinks")]
        public string Tradelinks { get; set; }

        [MIVATIXFeedName("wo_number")]
        public string WoNumber { get; set; }

        [MIVATIXFeedName("wotask_completionDate")]
        public DateTime? WotaskCompletionDate { get; set; }

        [MIVATIXFeedName("woTask_DueDate")]
        public DateTime? WotaskDueDate { get; set; }

        /// <summary>
        /// The nullable flags have three states: true, false and not supplied.
        /// </summary>
        [MIVATIXFeedName("wotask_failedPM")]
        public bool? WotaskFailedPM { get; set; }

        [MIVATIXFeedName("wotask_finishDate")]
        public DateTime? WotaskFinishDate { get; set; }

        [MIVATIXFeedName("wotask_fo_fk")]
        public long? WotaskFoId { get; set; }

        [MIVATIXFeedName("wotask_notLocated")]
        public bool? WotaskNotLocated { get; set; }

        /// <summary>
        /// MIVATIXWorkOrderHistory.WorkOrderTasks matches this property by name, so renaming it
        /// breaks that lookup.
        /// </summary>
        [MIVATIXFeedName("wotask_wo_fk")]
        public long? WotaskWoId { get; set; }

        [MIVATIXFeedName("wotask_workNotDone")]
        public bool? WotaskWorkNotDone { get; set; }

        [MIVATIXFeedName("wot_comment")]
        public string WotComment { get; set; }
    }
}
