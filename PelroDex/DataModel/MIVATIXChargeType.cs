/*
 * Holds a charge-type lookup record, marked as a static model and bound to feed fields by
 * attributes, and adds one computed label that joins the unit measure and the description.
 */
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Summary description for MIVATIXChargeType.
    /// </summary>
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("ChargeType")]
    [MIVATIXFeedName("f_ChargeType")]
    [MIVATIXStaticModel]
    [MIVATIXPrimaryKeyFeedName("cht_pk")]
    [MIVATIXPrefix("Cht")]
    public class MIVATIXChargeType : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("cht_code")]
        public string ChtCode { get; set; }

        [MIVATIXFeedName("unitcost")]
        public decimal? ChtUnitCost { get; set; }

        [MIVATIXFeedName("unitMeasure")]
        public string ChtUnitMeasure { get; set; }

        [MIVATIXFeedName("cht_description")]
        public string ChtDescription { get; set; }

        /// <summary>
        /// Starts true, so a new instance counts as active until a value is assigned.
        /// </summary>
        [MIVATIXFeedName("cht_active")]
        public bool ChtActive { get; set; } = true;

        /// <summary>
        /// Marked [Ignore] so SQLite does not map this derived value to a column.
        /// </summary>
        [Ignore]
        public string ChtUnitMeasureWithDescription
        {
            get
            {
                // Blank or whitespace-only text counts as missing: "EA" and "Each" give "EA-Each",
                // "EA" with a blank description gives "EA", a blank unit with "Each" gives "Each",
                // and both blank give an empty string.
                if (!string.IsNullOrWhiteSpace(ChtUnitMeasure) && !string.IsNullOrWhiteSpace(ChtDescription))
                {
                    return ChtUnitMeasure + "-" + ChtDescription;
                }
                else if (!string.IsNullOrWhiteSpace(ChtUnitMeasure))
                {
                    return ChtUnitMeasure;
                }
                else if (!string.IsNullOrWhiteSpace(ChtDescription))
                {
                    return ChtDescription;
                }

                return "";
            }
        }
    }
}
