/*
 * Models a flooring lookup made of a code and a description, read from the f_flooring feed under
 * the Flrt prefix. A new record is active because FlrtActive defaults to true until the feed sets
 * it.
 */
using EvriDor.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("Flooring")]
    [MIVATIXFeedName("f_flooring")]
    [MIVATIXPrefix("Flrt")]
    [MIVATIXPrimaryKeyFeedName("flrt_pk")]
    public class MIVATIXFlooring : MIVATIXBusinessObject
    {
        // ---------------------------------------
        // Properties
        // ---------------------------------------

        [MIVATIXFeedName("flrt_active")]
        public bool FlrtActive { get; set; } = true;

        [MIVATIXFeedName("flrt_code")]
        public string FlrtCode { get; set; }

        [MIVATIXFeedName("flrt_description")]
        public string FlrtDescription { get; set; }
    }
    
}
