namespace PelroDex.DataModel
{
    /// <summary>
    /// A type of space using APPA classifications such as Patient Room or Typical Office
    /// </summary>
    [EvriDor.DataModel.MIVATIXFeedName("f_appaSpaceType", null)]
    [EvriDor.DataModel.MIVATIXPrefix("Apwa")]
    [EvriDor.DataModel.MIVATIXFeedClass("AppaSpaceType")]
    [EvriDor.DataModel.MIVATIXFeedCategory("CustodialBusinessObjects")]
    [EvriDor.DataModel.MIVATIXStaticModelAttribute()]
    [EvriDor.DataModel.MIVATIXPrimaryKeyFeedName("apwa_pk")]
    public class MIVATIXAppaSpaceType : EvriDor.DataModel.MIVATIXBusinessObject
    {
        /// <summary>
        /// The space type, its APPA description
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("apwa_description", null)]
        public string ApwaDescription { get; set; }

        /// <summary>
        /// Whether or not this space type is active and can be used for space classification
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("apwa_active", null)]
        public bool ApwaActive { get; set; } = true;
    }
}
