/*
 * Joins one work order task (WotradeWotaskId) to one trade (WotradeFtrId), and both lookups
 * resolve these keys when read.
 */
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXDependentModel]
    [MIVATIXFeedName("f_workorderTrade")]
    [MIVATIXPrefix("Wotrade")]
    [MIVATIXPrimaryKeyFeedName("woTrade_pk")]
    public class MIVATIXWorkOrderHistoryTaskTrade : MIVATIXBusinessObject
    {
        [Ignore]
        public MIVATIXTrade Trade => BelongsToLookup<MIVATIXTrade>(WotradeFtrId);

        [Ignore]
        public MIVATIXWorkOrderHistoryTask WorkOrderTask => BelongsToLookup<MIVATIXWorkOrderHistoryTask>(WotradeWotaskId);

        [MIVATIXFeedName("woTrade_ftr_fk")]
        public long? WotradeFtrId { get; set; }

        /// <summary>
        /// MIVATIXWorkOrderHistoryTask.Trades matches this property by name.
        /// </summary>
        [MIVATIXFeedName("woTrade_woTask_fk")]
        public long? WotradeWotaskId { get; set; }


    }
}
