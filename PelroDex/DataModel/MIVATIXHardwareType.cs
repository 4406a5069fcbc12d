/*
 * Defines a static hardware type lookup with a code, a description and an active flag that
 * defaults to true, mapped to feed fields and tagged with item type id 301.
 */
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXPrefix("Hwt")]
    [MIVATIXFeedName("f_HardwareType")]
    [MIVATIXPrimaryKeyFeedName("hwt_pk")]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("HardwareType")]
    [MIVATIXItemTypeId(301)]
    public class MIVATIXHardwareType : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("hwt_code")]
        public string HwtCode { get; set; }

        [MIVATIXFeedName("hwt_description")]
        public string HwtDescription { get; set; }

        [MIVATIXFeedName("hwt_active")]
        public bool HwtActive { get; set; } = true;

    }
}
