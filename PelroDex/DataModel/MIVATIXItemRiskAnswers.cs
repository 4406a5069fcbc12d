/*
 * Records one answer given for an item risk factor, pairing the factor through IrfAnswerIrfId with
 * the chosen risk answer through IrfAnswerRiskAnswerId. The two lookups resolve those keys to
 * their records, and MIVATIXItemRiskFactor.ItemRiskAnswers finds these rows by IrfAnswerIrfId.
 */
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedName("f_itemRistFactorAnswer")]
    [MIVATIXPrimaryKeyFeedName("irfAnswer_pk")]
    [MIVATIXPrefix("IrfAnswer")]
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("Request")]
    public class MIVATIXItemRiskAnswers : MIVATIXBusinessObject
    {
        /// <summary>
        /// Key back to the owning risk factor, and the property that factor's answer list is
        /// matched on.
        /// </summary>
        [MIVATIXFeedName("irfAnswer_riskAnswer")]
        public long? IrfAnswerIrfId { get; set; }

        [MIVATIXFeedName("irfAnswer_pk")]
        public long? IrfAnswerId { get; set; }

        [MIVATIXFeedName("irfAnswer_riskAnswer_fk")]
        public long? IrfAnswerRiskAnswerId { get; set; }


        [Ignore]
        public MIVATIXItemRiskFactor ItemRiskFactor
        {
            get
            {
                return BelongsToLookup<MIVATIXItemRiskFactor>(IrfAnswerIrfId);
            }
        }

        [Ignore]
        public MIVATIXRiskAnswer RiskAnswer
        {
            get
            {
                return BelongsToLookup<MIVATIXRiskAnswer>(IrfAnswerRiskAnswerId);
            }
        }
    }
}
