/*
 * Defines the static lookup of work order types, arranged as a tree through WcParentId, with its
 * feed, item type and linked documents window ids given by attributes.
 */
using SQLite;
using EvriDor;
using EvriDor.DataModel;
using Xamarin.Forms;

namespace PelroDex.DataModel
{
	[MIVATIXFeedName("f_workordertype")]
    [MIVATIXFeedClass("WorkOrderType")]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXPrefix("Wc")]
    [MIVATIXItemTypeId(27)]
    [MIVATIXPrimaryKeyFeedName("wc_pk")]
    [MIVATIXLinkedDocumentsWindowId(1364)]
    [MIVATIXStaticModel]
	public class MIVATIXWorkOrderType : MIVATIXBusinessObject
	{
        /// <summary>
        /// Resolves the parent type from WcParentId. A root type has no parent id and so no parent
        /// through this lookup.
        /// </summary>
        [Ignore]
        public MIVATIXWorkOrderType WorkOrderType { get { return BelongsToLookup<MIVATIXWorkOrderType>(WcParentId); } }
        [MIVATIXFeedName("wc_code")]
        public string WcCode { get; set; }
        [MIVATIXFeedName("wc_description")]
        public string WcDescription { get; set; }
        [MIVATIXFeedName("wc_designated")]
        public long? WcDesignated { get; set; }
        [MIVATIXFeedName("wc_parent_fk")]
        public long? WcParentId { get; set; }
        [MIVATIXFeedName( "wc_requireGeneralComment", "5.1.45" )]
        public bool WcRequireGeneralComment { get; set; }
        /// <summary>
        /// Defaults to true, so an instance built locally stays active unless the feed sends
        /// wc_active as false.
        /// </summary>
        [MIVATIXFeedName( "wc_active" )]
        public bool WcActive { get; set; } = true;
	}
}
