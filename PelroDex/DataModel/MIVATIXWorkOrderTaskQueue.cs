/*
 * Holds one row of the work order task queue feed as a flattened, read-only-style record. It
 * combines task, work order, schedule and location fields in one object, with each property bound
 * to its feed column by name.
 */
using System;
using SQLite;
using EvriDor;
using EvriDor.DataModel;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;

namespace PelroDex.DataModel 
{
    /// <summary>
    /// Marked syncable rather than dependent, so a queue row stands alone and has no
    /// BelongsToLookup links to other objects.
    /// </summary>
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("WorkOrderTaskQueue")]
    [MIVATIXFeedName("f_workOrderTask")]
    [MIVATIXPrefix("Wotask")]
    [MIVATIXPrimaryKeyFeedName("woTask_pk")]
    [MIVATIXSyncableModel]
    public class MIVATIXWorkOrderTaskQueue : MIVATIXBusinessObject
    {
        /// <summary>
        /// The fo_ values are averages and standard labour times copied in with the row; nothing
        /// here recomputes them.
        /// </summary>
        [MIVATIXFeedName("fo_averageTime")]
        public decimal? FoAverageTime { get; set; }
        [MIVATIXFeedName("fo_description")]
        public string FoDescription { get; set; }
        [MIVATIXFeedName("fo_laborstandardtime")]
        public decimal? FoLaborStandardTime { get; set; }
        [MIVATIXFeedName("fo_pk")]
        public long? FoId { get; set; }
        [MIVATIXFeedName("itemtype")]
        public string ItemTypeDisplay { get; set; }
        [MIVATIXFeedName("location")]
        public string Location { get; set; }
        [MIVATIXFeedName("pri_description")]
        public string PriDescription { get; set; }
        [MIVATIXFeedName("tagDescription")]
        public string TagDescription { get; set; }
        [MIVATIXFeedName("tagNumber")]
        public string TagNumber { get; set; }
        /// <summary>
        /// Bound to the feed field "Myself". It is null when the feed leaves it out, so treat null
        /// and false alike only where that fits the caller.
        /// </summary>
        [MIVATIXFeedName("Myself")]
        public bool? TaskQueueAssignToSelf { get; set; }
        [MIVATIXFeedName("wc_description")]
        public string WcDescription { get; set; }
        [MIVATIXFeedName("wo_actionRequested")]
        public string WoActionRequested { get; set; }
        [MIVATIXFeedName("wo_number")]
        public string WoNumber { get; set; }
        [MIVATIXFeedName("wo_pk")]
        public long? WoId { get; set; }
        [MIVATIXFeedName("wo_requestDate")]
        public DateTime? WoRequestDate { get; set; }
        /// <summary>
        /// The wos_ fields repeat the values of one schedule entry for the task. This lets a queue
        /// row show start, duration and shift without loading an MIVATIXWorkOrderTaskSchedule.
        /// </summary>
        [MIVATIXFeedName("wos_comment")]
        public string WosComment { get; set; }
        [MIVATIXFeedName("wos_duration")]
        public decimal? WosDuration { get; set; }
        [MIVATIXFeedName("wos_ftr_fk")]
        public long? WosFtrId { get; set; }
        [MIVATIXFeedName("wos_pk")]
        public long? WosId { get; set; }
        [MIVATIXFeedName("wos_shft_fk")]
        public long? WosShftId { get; set; }
        [MIVATIXFeedName("wos_startdate")]
        public DateTime? WosStartDate { get; set; }

        /// <summary>
        /// The fb, fd, ff and fu codes and names are text shown for the location. The matching ids
        /// are the wo_fb_fk to wo_fu_fk properties further down.
        /// </summary>
        [MIVATIXFeedName("fb_code")]
        public string FbCode { get; set; }
        [MIVATIXFeedName("fb_name")]
        public string FbName { get; set; }
        [MIVATIXFeedName("fd_code")]
        public string FdCode { get; set; }
        [MIVATIXFeedName("fd_name")]
        public string FdName { get; set; }
        [MIVATIXFeedName("ff_code")]
        public string FfCode { get; set; }
        [MIVATIXFeedName("ff_description")]
        public string FfDescription { get; set; }
        [MIVATIXFeedName("fu_description")]
        public string FuDescription { get; set; }
        [MIVATIXFeedName("fu_unitId")]
        public string FuUnitNumber { get; set; }

        [MIVATIXFeedName("pri_code")]
        public string PriCode { get; set; }
        /// <summary>
        /// The feed's wc_pk lands in QueueSearchWcId here, whereas the work order's own type id is
        /// read from wo_wc_fk into WoWcId.
        /// </summary>
        [MIVATIXFeedName("wc_pk")]
        public long? QueueSearchWcId { get; set; }
        /// <summary>
        /// The trade keys arrive as one string in whatever form the feed sends them; no parsing is
        /// done in this class.
        /// </summary>
        [MIVATIXFeedName("TradePKs")]
        public string TradeLinks { get; set; }
        [MIVATIXFeedName("wcsDescription")]
        public string WcsDescription { get; set; }
        [MIVATIXFeedName("wo_fb_fk")]
        public long? WoFbId { get; set; }
        [MIVATIXFeedName("wo_fd_fk")]
        public long? WoFdID { get; set; }
        [MIVATIXFeedName("wo_ff_fk")]
        public long? WoFfId { get; set; }
        [MIVATIXFeedName("wo_fu_fk")]
        public long? WoFuId { get; set; }
        [MIVATIXFeedName("wo_itemType_fk")]
        public long? WoItemTypeId { get; set; }
        [MIVATIXFeedName("wo_pri_fk")]
        public long? WoPriId { get; set; }
        [MIVATIXFeedName("wo_rc_fk")]
        public long? WoRcId { get; set; }
        /// <summary>
        /// Uses the same feed names as TagDescription and TagNumber above, so these two properties
        /// read the same feed fields as that pair.
        /// </summary>
        [MIVATIXFeedName("tagDescription")]
        public string WoTagDescription { get; set; }
        [MIVATIXFeedName("tagNumber")]
        public string WoTagNumber { get; set; }
        [MIVATIXFeedName("wo_wc_fk")]
        public long? WoWcId { get; set; }

    }

}
