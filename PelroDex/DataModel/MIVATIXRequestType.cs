/*
 * Defines the request-type lookup read from the f_requesttype feed with Lt-prefixed columns;
 * MIVATIXRequest resolves its RequestType to this type through LogLtId.
 */
namespace PelroDex.DataModel
{
    [EvriDor.DataModel.MIVATIXStaticModel]
    [EvriDor.DataModel.MIVATIXFeedCategory("LookupBusinessObjects")]
    [EvriDor.DataModel.MIVATIXFeedClass("RequestType")]
    [EvriDor.DataModel.MIVATIXFeedName("f_requesttype")]
    [EvriDor.DataModel.MIVATIXPrefix("Lt")]
    [EvriDor.DataModel.MIVATIXPrimaryKeyFeedName("lt_pk")]
    [EvriDor.DataModel.MIVATIXItemTypeId(40)]
    public class MIVATIXRequestType : EvriDor.DataModel.MIVATIXBusinessObject
    {
        /// <summary>
        /// New instances start active. LtIsKey and LtInspectionFinding are non-nullable here,
        /// whereas the request's copies of those columns are bool?.
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("lt_active")]
        public bool LtActive { get; set; } = true;

        [EvriDor.DataModel.MIVATIXFeedName("lt_code")]
        public string LtCode { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("lt_default")]
        public bool LtDefault { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("lt_description")]
        public string LtDescription { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("lt_isKey")]
        public bool LtIsKey { get; set; }

        [EvriDor.DataModel.MIVATIXFeedName("lt_inspectionFinding")]
        public bool LtInspectionFinding { get; set; }
    }
}
