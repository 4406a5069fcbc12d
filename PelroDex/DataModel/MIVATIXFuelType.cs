/*
 * Models a fuel type lookup that holds only a description and an active flag. Its prefix and key
 * feed name spell out FuelType in full instead of using a short code.
 */
using EvriDor.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("FuelType")]
    [MIVATIXFeedName("f_FuelType")]
    [MIVATIXPrefix("FuelType")]
    [MIVATIXPrimaryKeyFeedName("fueltype_pk")]
    public class MIVATIXFuelType : MIVATIXBusinessObject
    {
        // ---------------------------------------
        // Properties
        // ---------------------------------------
        [MIVATIXFeedName("fueltype_active")]
        public bool FuelTypeActive { get; set; } = true;

        [MIVATIXFeedName("fueltype_description")]
        public string FuelTypeDescription { get; set; }
    }

}
