/*
 * Describes a country lookup record with a single string column, CountryName, read from the feed
 * field country_name. The class attributes set its feed names, prefix and primary key.
 */
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("Country")]
    [MIVATIXFeedName("f_country")]
    [MIVATIXPrefix("Country")]
    [MIVATIXVersionMatch("<7")]
    [MIVATIXPrimaryKeyFeedName("country_pk")]
    public class MIVATIXCountry : MIVATIXBusinessObject
    {
        #region column names
        [MIVATIXFeedName("country_name")]
        public string CountryName { get; set; }
        #endregion
    }
}
