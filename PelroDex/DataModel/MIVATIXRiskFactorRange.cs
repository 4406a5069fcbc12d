/*
 * Defines a risk-factor range lookup row from the f_riskFactorRange feed. It shares the
 * RiskFactorFormula feed class with MIVATIXRiskAnswer and links to its formula only through the
 * raw RiskFactorRangeFormulaId, with no lookup property.
 */
namespace PelroDex.DataModel
{
    [EvriDor.DataModel.MIVATIXStaticModel]
    [EvriDor.DataModel.MIVATIXFeedCategory("LookupBusinessObjects")]
    [EvriDor.DataModel.MIVATIXFeedClass("RiskFactorFormula")]
    [EvriDor.DataModel.MIVATIXFeedName("f_riskFactorRange")]
    [EvriDor.DataModel.MIVATIXPrefix("RiskFactorRange")]
    [EvriDor.DataModel.MIVATIXPrimaryKeyFeedName("riskFactorRange_pk")]
    public class MIVATIXRiskFactorRange : EvriDor.DataModel.MIVATIXBusinessObject
    {
        [EvriDor.DataModel.MIVATIXFeedName("riskFactorRange_description")]
        public string RiskFactorRangeDescription { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("riskFactorRange_formula_fk")]
        public long? RiskFactorRangeFormulaId { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("riskFactorRange_inventoryClass")]
        public string RiskFactorRangeInventoryClass { get; set; }

        /// <summary>
        /// The minimum and maximum bounds are nullable longs mapped from separate columns, so a
        /// missing bound stays null rather than becoming zero.
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("riskFactorRange_maxValue")]
        public long? RiskFactorRangeMaxValue { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("riskFactorRange_minValue")]
        public long? RiskFactorRangeMinValue { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("riskFactorRange_riskFactorValue")]
        public long? RickFactorRangeRiskFactorValue { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("riskFactorRange_suggestedMinFreq")]
        public string RiskFactorRangeSuggestedMinFreq { get; set; }


    }
}
