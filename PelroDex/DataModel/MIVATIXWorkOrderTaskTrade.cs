/*
 * Links a trade to a work order task as a dependent object and resolves both ends through
 * BelongsToLookup. It also surfaces a technician preference that decides whether trades are
 * forced.
 */
using SQLite;
using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
	[MIVATIXFeedClass("WorkOrder")]
    [MIVATIXFeedName("f_workorderTrade")]
    [MIVATIXPrimaryKeyFeedName("woTrade_pk")]
    [MIVATIXPrefix("Wotrade")]
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXDependentModel]
	public class MIVATIXWorkOrderTaskTrade : MIVATIXBusinessObject
	{
        [Ignore]
        public MIVATIXTrade Trade { get { return BelongsToLookup<MIVATIXTrade>(WotradeFtrId);} }
        [Ignore]
        public MIVATIXWorkOrderTask WorkOrderTask { get { return BelongsToLookup<MIVATIXWorkOrderTask>(WotradeWotaskId); } }
        [Ignore]
        public bool ForceTrades
        {
            get
            {
                // Reads technician preference 1165 on every access and is never stored. A missing
                // preference or a null BoolValue both yield false.
                bool? pref = MIVATIXTechnicianPref.GetPreferenceById(1165)?.BoolValue;
                return pref ?? false;
            }
        }
        [MIVATIXFeedName("woTrade_ftr_fk")]
        public long? WotradeFtrId { get; set; }
        [MIVATIXFeedName("woTrade_woTask_fk")]
        public long? WotradeWotaskId { get; set; }

        
        [MIVATIXFeedName("ftr_code")]
        public string FtrCode { get; set; }
        [MIVATIXFeedName("ftr_description")]
        public string FtrDescription { get; set; }

    }
}
