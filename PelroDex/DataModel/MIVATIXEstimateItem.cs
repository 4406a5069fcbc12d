/*
 * Maps one line of the f_estimateItem feed, keyed by ei_pk, onto a plain model; EiEstID links the
 * line back to its estimate.
 */
using System;
using EvriDor.DataModel;
using EvriDor;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Represents an EstimateItem for MWI.
    /// </summary>
    [MIVATIXFeedCategory("EstimateBusinessObjects")]
    [MIVATIXFeedClass("EstimateItem")]
    [MIVATIXFeedName("f_estimateItem")]
    [MIVATIXPrefix("Ei")]
    [MIVATIXPrimaryKeyFeedName("ei_pk")]
    public class MIVATIXEstimateItem : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("combined_itemType")]
        public String EiCombinedItemType { get; set; }

        [MIVATIXFeedName("ftr_description")]
        public String FtrDescription { get; set; }

        [MIVATIXFeedName("combined_code")]
        public String EiCombinedCode { get; set; }

        [MIVATIXFeedName("ei_quantity")]
        public decimal EiQuantity { get; set; }

        [MIVATIXFeedName("ei_unitCost")]
        public decimal EiUnitCost { get; set; }

        /// <summary>
        /// Taken from the feed as given; nothing here computes it from EiQuantity and EiUnitCost.
        /// </summary>
        [MIVATIXFeedName("ei_extendedCost")]
        public decimal EiExtendedCost { get; set; }

        /// <summary>
        /// An Int32 rather than a nullable long, so it cannot be null and reads 0 until set.
        /// </summary>
        [MIVATIXFeedName("ei_est_fk")]
        public Int32 EiEstID { get; set; }

        [MIVATIXFeedName("ei_eco_fk")]
        public Int32 EiEcoID { get; set; }
    }
}
