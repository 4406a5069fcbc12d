/*
 * Holds one change order record as read from a feed. The class attributes name the feed, its
 * category and class, the primary-key field and the prefix, and each property attribute binds that
 * property to one feed field. It adds no logic beyond its base business object.
 */
using EvriDor.DataModel;
using System;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Summary description for MIVATIXChangeOrder.
    /// </summary>
    [MIVATIXFeedCategory("EstimateBusinessObjects")]
    [MIVATIXFeedClass("ChangeOrder")]
    [MIVATIXFeedName("f_changeOrder")]
    [MIVATIXPrimaryKeyFeedName("eco_pk")]
    [MIVATIXPrefix("Eco")]
    public class MIVATIXChangeOrder : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("eco_number")]
        public string EcoNumber { get; set; }

        [MIVATIXFeedName("eco_date")]
        public DateTime? EcoDate { get; set; }

        [MIVATIXFeedName("wk_name")]
        public string WkName { get; set; }

        [MIVATIXFeedName("est_referenceType")]
        public string EstReferenceType { get; set; }

        [MIVATIXFeedName("est_referenceNumber")]
        public string EstReferenceNumber { get; set; }

        [MIVATIXFeedName("rq_name")]
        public string RqName { get; set; }

        [MIVATIXFeedName("rq_phone")]
        public string RqPhone { get; set; }

        [MIVATIXFeedName("dp_name")]
        public string DpName { get; set; }

        [MIVATIXFeedName("est_number")]
        public string EstNumber { get; set; }

        [MIVATIXFeedName("est_date")]
        public DateTime? EstDate { get; set; }

        /// <summary>
        /// Not nullable, unlike the two dates, so an order whose amount was never assigned reads as
        /// 0.
        /// </summary>
        [MIVATIXFeedName("eco_totalAmount")]
        public decimal EcoTotalAmount { get; set; }
    }
}
