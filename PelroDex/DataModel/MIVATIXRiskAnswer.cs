/*
 * Defines a risk-answer lookup row from the f_riskAnswer feed; its RiskQuestion property resolves
 * the related MIVATIXRiskQuestion from RiskAnswerRiskQuestionId on each read.
 */
namespace PelroDex.DataModel
{
    [EvriDor.DataModel.MIVATIXStaticModel]
    [EvriDor.DataModel.MIVATIXFeedCategory("LookupBusinessObjects")]
    [EvriDor.DataModel.MIVATIXFeedClass("RiskFactorFormula")]
    [EvriDor.DataModel.MIVATIXFeedName("f_riskAnswer")]
    [EvriDor.DataModel.MIVATIXPrefix("RiskAnswer")]
    [EvriDor.DataModel.MIVATIXPrimaryKeyFeedName("riskAnswer_pk")]
    public class MIVATIXRiskAnswer : EvriDor.DataModel.MIVATIXBusinessObject
    {
        /// <summary>
        /// SQLite.Ignore keeps this lookup out of the local table, so only the foreign key is
        /// stored.
        /// </summary>
        [SQLite.Ignore]
        public PelroDex.DataModel.MIVATIXRiskQuestion RiskQuestion
        {
            get
            {
                return BelongsToLookup<PelroDex.DataModel.MIVATIXRiskQuestion>(RiskAnswerRiskQuestionId, false);
            }
        }


        [EvriDor.DataModel.MIVATIXFeedName("riskAnswer_riskQuestion_fk")]
        public long? RiskAnswerRiskQuestionId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("riskAnswer_value")]
        public string RiskAnswerValue { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("riskAnswer_answer")]
        public string RiskAnswerAnswer { get; set; }


    }
}
