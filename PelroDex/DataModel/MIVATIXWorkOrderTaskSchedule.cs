/*
 * Represents one schedule entry of a work order task, naming a technician or a crew, a trade, a
 * shift, a start date and a duration. The [Ignore] properties are not stored and resolve linked
 * objects from the foreign key ids on each read.
 */
using System;
using SQLite;
using System.Threading.Tasks;
using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Item type 259 identifies this model in the item type map. As a dependent model it is kept
    /// together with its owning task.
    /// </summary>
    [MIVATIXFeedCategory( "TransactionBusinessObjects" )]
    [MIVATIXFeedClass( "WorkOrderSchedule" )]
    [MIVATIXFeedName("f_workorderTaskSchedule")]
    [MIVATIXPrimaryKeyFeedName("wos_pk")]
    [MIVATIXPrefix("Wos")]
    [MIVATIXItemTypeId( 259 )]
    [MIVATIXDependentModel]
	public class MIVATIXWorkOrderTaskSchedule : MIVATIXBusinessObject
	{
        /// <summary>
        /// Each of these lookups is evaluated on every access; a null id passes straight to
        /// BelongsToLookup.
        /// </summary>
        [Ignore]
        public MIVATIXWorkOrderTask Task { get { return BelongsToLookup<MIVATIXWorkOrderTask>(WosWotaskId); } }
        [Ignore]
        public MIVATIXTrade Trade 
        { 
            get 
            { 
                return BelongsToLookup<MIVATIXTrade>(WosFtrId);
            } 
        }
        [Ignore]
        public MIVATIXShifts Shift { get { return BelongsToLookup<MIVATIXShifts>(WosShftId); } }
        [Ignore]
        public MIVATIXCrew Crew { get { return BelongsToLookup<MIVATIXCrew>(WosCrwId); } }
        [Ignore]
        public MIVATIXPersonnel Tech { get { return BelongsToLookup<MIVATIXPersonnel>(WosWkId); } }
        /// <summary>
        /// Picks technician when WosWkId is set, otherwise crew when WosCrwId is set, and falls
        /// back to technician when neither is set. For example, WosWkId null and WosCrwId 42 gives
        /// Crew, while WosWkId 7 gives Technician even if a crew id is also present.
        /// </summary>
        [Ignore]
        public long WosItemType { get { return WosWkId != null ? (long)ItemTypeMapValue.Technician : WosCrwId != null ? (long)ItemTypeMapValue.Crew : (long)ItemTypeMapValue.Technician; } }

        /// <summary>
        /// Blank means no technician id. Nullable&lt;long&gt;.ToString gives an empty string when
        /// there is no value, while any number, including 0, gives a non-empty string, so a
        /// crew-only entry also counts as blank.
        /// </summary>
        public override bool IsBlankObject { get { return String.IsNullOrEmpty(WosWkId.ToString()); } }

        [MIVATIXFeedName("wos_ftr_fk")]
        public long? WosFtrId { get; set; }
        [MIVATIXFeedName("wos_wk_fk")]
        public long? WosWkId { get; set; }
        [MIVATIXFeedName("wos_shft_fk")]
        public long? WosShftId { get; set; }
        [MIVATIXFeedName("wos_woTask_fk")]
        public long? WosWotaskId { get; set; }
        [MIVATIXFeedName("ftr_description")]
        public string FtrDescription { get; set; }
        [MIVATIXFeedName("shft_code")]
        public string ShftCode { get; set; }
        [MIVATIXFeedName("wos_comment")]
        public string WosComment { get; set; }
        [MIVATIXFeedName("wosDuration")]
        public decimal WosDuration { get; set; }
        [MIVATIXFeedName("wos_readOnDevice")]
        public bool WosReadOnDevice { get; set; }
        [MIVATIXFeedName("WK_LST_1ST")]
        public string WkLastFirstName { get; set; }
        [MIVATIXFeedName("wos_startdate")]
        public DateTime? WosStartDate { get; set; }

        /// <summary>
        /// These carry no feed name attribute, so they are bound by name or filled on the device
        /// rather than from the named feed fields above.
        /// </summary>
        public string CrwDescription { get; set; }
        public string CrwTagNumber { get; set; }
        public string WkFirstLastName { get; set; }
        public string WkNumber { get; set; }
        public long? WosCrwId { get; set; }
    }
}
