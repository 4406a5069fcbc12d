using System;

namespace PelroDex.DataModel
{
    /// <summary>
    /// An actionable item, an item that requires no job or is a required step in a job or alert
    /// </summary>
    [EvriDor.DataModel.MIVATIXFeedName("f_action", null)]
    [EvriDor.DataModel.MIVATIXItemTypeId(111)]
    [EvriDor.DataModel.MIVATIXPrefix("At")]
    [EvriDor.DataModel.MIVATIXFeedClass("Action")]
    [EvriDor.DataModel.MIVATIXFeedCategory("LookupBusinessObjects")]
    [EvriDor.DataModel.MIVATIXStaticModelAttribute()]
    [EvriDor.DataModel.MIVATIXPrimaryKeyFeedName("at_pk")]
    public class MIVATIXAction : EvriDor.DataModel.MIVATIXBusinessObject
    {
        /// <summary>
        /// The foreign key reference of the related record
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("at_fj_fk", null)]
        public int AtFjId { get; set; }

        /// <summary>
        /// The details of the action to take
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("at_action", null)]
        public string AtAction { get; set; }

        /// <summary>
        /// A short definition for the action
        /// </summary>
        [EvriDor.DataModel.MIVATIXFeedName("at_short", null)]
        public string AtShort { get; set; }
    }
}
