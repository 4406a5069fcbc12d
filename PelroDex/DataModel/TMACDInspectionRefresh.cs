/*
 * Models an inspection record and the personnel links under it, both under the same feed class.
 * The inspection reaches its children through lookup properties that query the store on every
 * read. It also lists those children by name and type in AdditionalEncapsulationObjectMethods,
 * including a dotted path beneath AreaLink, for the base class to use. The link class carries the
 * foreign key that the Inspectors lookup matches against the inspection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriDor;
using EvriDor.DataModel;
using PelroDex.DataModel;
using PelroDex.Screens.CDCustodialRefresh;
using SQLite;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Summary description for TMACDInspectionRefresh.
    /// </summary>
    [MIVATIXFeedCategory("CDCustodialBusinessObjects")]
    [MIVATIXFeedClass("CDInspection")]
    [MIVATIXRefreshClass]
    [MIVATIXFeedName("f_CDInspection")]
    [MIVATIXDependentModelAttribute]
    [MIVATIXPrimaryKeyFeedName("rinp_pk")]
    [MIVATIXPrefix("Rinp")]
    [MIVATIXDetailScreenType(typeof(CDDetailRefresh))]
    public class TMACDInspectionRefresh : MIVATIXBusinessObject
    {
        [Ignore]
        public override Dictionary<string, Type> AdditionalEncapsulationObjectMethods
        {
            // Builds a new dictionary on each read, so changing the returned map affects no later
            // caller; the key "AreaLink.AreaItemLinks" is a dotted path beneath AreaLink, not a
            // property of this class.
            get
            {
                Dictionary<string, Type> childObjects = new Dictionary<string, Type>();
                childObjects.Add("AreaLink", typeof(TMACDAreaLinkRefresh));
                childObjects.Add("AreaLink.AreaItemLinks", typeof(TMACDAreaItemLinkRefresh));
                childObjects.Add("FormRatings", typeof(TMACDFormRatingLinkRefresh));
                childObjects.Add("Inspectors", typeof(TMACDPersonnelLinkRefresh));
                childObjects.Add("Deficiency", typeof(TMACDDeficiency));
                return childObjects;
            }
        }

        public override bool ShouldForceUnhydratedEncapsulation(Type t)
        {
            // Answers true only for the room inspection area link type and leaves every other type
            // to the base rule.
            if (t == typeof(MIVATIXRoomInspectionAreaLink))
            {
                return true;
            }
            return base.ShouldForceUnhydratedEncapsulation(t);
        }

        [Ignore]
        public List<TMACDFormRatingLinkRefresh> FormRatings
        {
            get
            {
                // Matches ratings on the form key RinpIfmId, not on this inspection's own key, so
                // every inspection that uses the same form sees the same ratings; a null form key
                // is passed to the query as is.
                return DbConnection.QueryForRecords(typeof(TMACDFormRatingLinkRefresh), "RatfIfmId", RinpIfmId).Cast<TMACDFormRatingLinkRefresh>().ToList();
            }
        }

        [Ignore]
        public List<TMACDAreaLinkRefresh> AreaLink
        {
            get
            {
                // Each read runs a new lookup for area links whose IphRinpId matches this record;
                // the two flags are passed straight to HasManyLookup.
                return HasManyLookup<TMACDAreaLinkRefresh>("IphRinpId", false, true);
            }
        }

        [Ignore]
        public List<TMACDPersonnelLinkRefresh> Inspectors
        {
            get
            {
                // Finds the personnel links whose RinpwkRinpId matches this inspection, again with
                // a fresh lookup on every read.
                return HasManyLookup<TMACDPersonnelLinkRefresh>("RinpwkRinpId", false, true);
            }
        }

        public override bool InheritsStateFromChildren
        {
            get
            {
                return false;
            }
        }

        [MIVATIXFeedName("rinp_pk")]
        public long? RinpId { get; set; }

        [MIVATIXFeedName("rinp_rc_fk")]
        public long? RinpRcId { get; set; }

        [MIVATIXFeedName("rinp_ifm_fk")]
        public long? RinpIfmId { get; set; }

        [MIVATIXFeedName("rinp_irt_fk")]
        public long? RinpIrtId { get; set; }

        [MIVATIXFeedName("rinp_number")]
        public long? RinpNumber { get; set; }

        [MIVATIXFeedName("rinp_inspectionDate")]
        public DateTime? RinpInspectionDate { get; set; }

        [MIVATIXFeedName("rinp_closeDate")]
        public DateTime? RinpCloseDate { get; set; }

        [MIVATIXFeedName("rinp_description")]
        public string RinpDescription { get; set; }

        [MIVATIXFeedName("rc_code")]
        public string RcCode { get; set; }

        [MIVATIXFeedName("rc_name")]
        public string RcName { get; set; }

        [MIVATIXFeedName("ifm_code")]
        public string IfmCode { get; set; }

        [MIVATIXFeedName("ifm_description")]
        public string IfmDescription { get; set; }

        [MIVATIXFeedName("ift_code")]
        public string IftCode { get; set; }

        [MIVATIXFeedName("ift_description")]
        public string IftDescription { get; set; }

        [MIVATIXFeedName("ifts_code")]
        public string IftsCode { get; set; }

        [MIVATIXFeedName("ifts_description")]
        public string IftsDescription { get; set; }

        [MIVATIXFeedName("irt_code")]
        public string IrtCode { get; set; }

        [MIVATIXFeedName("irt_description")]
        public string IrtDescription { get; set; }

        [MIVATIXFeedName("irts_code")]
        public string IrtsCode { get; set; }

        [MIVATIXFeedName("irts_description")]
        public string IrtsDescription { get; set; }

        [MIVATIXFeedName("ifm_lt_fk")]
        public long? IfmLtFk { get; set; }
    }

    /// <summary>
    /// Links one worker to an inspection through RinpwkRinpId and carries the worker's name, under
    /// the same feed class as the inspection but with its own feed and key.
    /// </summary>
    [MIVATIXFeedCategory("CDCustodialBusinessObjects")]
    [MIVATIXFeedClass("CDInspection")]
    [MIVATIXRefreshClass]
    [MIVATIXFeedName("f_CDInspectionPersonnelLink")]
    [MIVATIXDependentModelAttribute]
    [MIVATIXPrimaryKeyFeedName("rinpwk_pk")]
    [MIVATIXPrefix("Rinpwk")]
    public class TMACDPersonnelLinkRefresh : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("rinpwk_rinp_fk")]
        public long? RinpwkRinpId { get; set; }

        [MIVATIXFeedName("rinpwk_wk_fk")]
        public long? RinpwkWkId { get; set; }

        [MIVATIXFeedName("wk_name")]
        public string WkName { get; set; }
    }
}
