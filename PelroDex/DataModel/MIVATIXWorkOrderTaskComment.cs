/*
 * Maps one comment row of the "f_workorderTaskComment" feed onto a dependent business object that
 * hangs off a work order task.
 */
using System;
using SQLite;
using System.Threading.Tasks;
using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    [MIVATIXFeedCategory( "TransactionBusinessObjects" )]
    [MIVATIXFeedClass( "WorkOrder" )]
    [MIVATIXFeedName("f_workorderTaskComment")]
    [MIVATIXPrefix("Wot")]
    [MIVATIXPrimaryKeyFeedName("wot_pk")]
    [MIVATIXDependentModel]
	public class MIVATIXWorkOrderTaskComment : MIVATIXBusinessObject
	{
        /// <summary>
        /// Not stored as a column: each read resolves the owning task from WotWotaskId through
        /// BelongsToLookup.
        /// </summary>
        [Ignore]
        public MIVATIXWorkOrderTask Task { get { return BelongsToLookup<MIVATIXWorkOrderTask>(WotWotaskId); } }

        [MIVATIXFeedName("wot_comment")]
        public string WotComment { get; set; }

        [MIVATIXFeedName("wot_wotask_fk")]
        public long? WotWotaskId { get; set; }

        [MIVATIXFeedName("wot_lastDate")]
        public DateTime? WotLastDate { get; set; }

        [MIVATIXFeedName("wot_wo_fk")]
        public long? WotWoId { get; set; }

        /// <summary>
        /// A comment with a null or empty text counts as blank, whatever ids it carries.
        /// </summary>
        public override bool IsBlankObject { get { return string.IsNullOrEmpty(WotComment); } }
    }
}
