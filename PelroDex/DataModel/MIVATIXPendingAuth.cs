/*
 * Holds one pending approval entry from the f_approvalList feed, marked syncable, with each
 * property bound by attribute to a feed field name; unlike the Fp-prefixed lookup models, its
 * prefix attribute is empty.
 */
using EvriDor.DataModel;
using SQLite;
using System;

namespace PelroDex.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("AdministrationBusinessObjects")]
    [MIVATIXFeedClass("MobileApprovalRouting")]
    [MIVATIXFeedName("f_approvalList")]
    [MIVATIXPrefix("")]
    public class MIVATIXPendingAuth : MIVATIXBusinessObject
    {

        [MIVATIXFeedName("type_fk")]
        public int TypeID { get; set; }
        [MIVATIXFeedName("code")]
        public string Code { get; set; }
        [MIVATIXFeedName("type")]
        public string Type { get; set; }

        [MIVATIXFeedName("action")]
        public string Action { get; set; }
        [MIVATIXFeedName("comments")]
        public string Comments { get; set; }
        [MIVATIXFeedName("detailLinePK")]
        public int DetailLineID { get; set; }
        /// <summary>
        /// Nullable so an entry without a transaction date still maps.
        /// </summary>
        [MIVATIXFeedName("transdate")]
        public DateTime? TransDate { get; set; }
        [MIVATIXFeedName("transtype")]
        public string TransType { get; set; }
        [MIVATIXFeedName("transdeptvend")]
        public string TransDeptVend { get; set; }
    }
}
