/*
 * Maps a motor record from the f_Motor feed, filed under the Equipment feed class and keyed by
 * mo_pk, onto three feed-backed fields. It is a dependent model and adds no behaviour to
 * MIVATIXBusinessObject.
 */
using EvriDor.DataModel;
using Newtonsoft.Json;

namespace PelroDex.DataModel
{
    [MIVATIXDependentModel]
    [MIVATIXFeedCategory("ItemBusinessObjects")]
    [MIVATIXFeedClass("Equipment")]
    [MIVATIXFeedName("f_Motor")]
    [MIVATIXPrefix("Mo")]
    [MIVATIXPrimaryKeyFeedName("mo_pk")]
    public class MIVATIXMotor : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("mo_fm_fk")]
        public long? MoFmId
        {
            get;
            set;
        }

        [MIVATIXFeedName("mo_tagNumber")]
        public string MoTagNumber
        {
            get;
            set;
        }

        [MIVATIXFeedName("mo_description")]
        public string MoDescription
        {
            get;
            set;
        }
    }
}
