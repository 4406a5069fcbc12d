/*
 * Maps one row of the f_estimate feed, keyed by est_pk, onto a plain model with no computed
 * members. Each property is filled from the feed column named in its MIVATIXFeedName attribute.
 */
using System;
using EvriDor.DataModel;
using EvriDor;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Represents an Estimate for MWI.
    /// </summary>
    [MIVATIXFeedCategory("EstimateBusinessObjects")]
    [MIVATIXFeedClass("Estimate")]
    [MIVATIXFeedName("f_estimate")]
    [MIVATIXPrefix("Est")]
    [MIVATIXItemTypeId((long)MIVATIXItemType.Estimate)]
    [MIVATIXPrimaryKeyFeedName("est_pk")]
    public class MIVATIXEstimate : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("est_date")]
        public DateTime? EstDate { get; set; }

        [MIVATIXFeedName("est_requestorName")]
        public String EstRequestorName { get; set; }

        [MIVATIXFeedName("est_referenceType")]
        public String EstReferenceType { get; set; }

        [MIVATIXFeedName("est_referenceNumber")]
        public String EstReferenceNumber { get; set; }

        [MIVATIXFeedName("est_requestorPhone")]
        public String EstRequestorPhone { get; set; }

        /// <summary>
        /// Only the department name is kept, as text; no department id field sits beside it.
        /// </summary>
        [MIVATIXFeedName("dp_name")]
        public String DpName { get; set; }

        [MIVATIXFeedName("est_number")]
        public String EstNumber { get; set; }

        [MIVATIXFeedName("est_estimatedStart")]
        public DateTime? EstEstimatedStart { get; set; }

        [MIVATIXFeedName("est_estimatedEnd")]
        public DateTime? EstEstimatedEnd { get; set; }

        /// <summary>
        /// A non-nullable decimal, so it cannot hold null and a new instance reads 0 until a value
        /// is set.
        /// </summary>
        [MIVATIXFeedName("est_totalAmount")]
        public decimal EstTotalAmount { get; set; }

        [MIVATIXFeedName("wk_name")]
        public String WkName { get; set; }
    }
}
