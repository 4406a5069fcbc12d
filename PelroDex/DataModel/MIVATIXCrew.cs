/*
 * Models a crew with a tag number, a description, an active flag and raw rclinks text. Members is
 * built on every get through HasManyLookup, which names CrmCrwId on MIVATIXCrewMember as the
 * linking column.
 */
using System.Collections.Generic;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("CustodialBusinessObjects")]
    [MIVATIXFeedClass("Crew")]
    [MIVATIXFeedName("f_crew")]
    [MIVATIXPrefix("Crw")]
    [MIVATIXPrimaryKeyFeedName("crw_pk")]
    public class MIVATIXCrew : MIVATIXBusinessObject
    {
        #region column names
        [MIVATIXFeedName("crw_tagnumber")]
        public string CrwTagNumber { get; set; }

        [MIVATIXFeedName("crw_description")]
        public string CrwDescription { get; set; }
        #endregion

        #region children
        public List<MIVATIXCrewMember> Members { get { return HasManyLookup<MIVATIXCrewMember>("CrmCrwId"); } }
        #endregion

        [MIVATIXFeedName("rclinks")]
        public string RcLinks { get; set; }

        public string RcLinksSpecial { get; set; }
        /// <summary>
        /// The RcLinks setter does not call this method, so call it after setting RcLinks to keep
        /// RcLinksSpecial in step. For example, "3,5" becomes ",3,5," and null becomes ",,", so a
        /// search for ",5," matches only a whole entry and not 15 or 51.
        /// </summary>
        public void SetRcLinks(string rcLinks)
        {
            if (rcLinks == null)
                RcLinksSpecial = ",,";
            else
            {
                var rcLinksSpecial = "," + rcLinks + ",";
                RcLinksSpecial = rcLinksSpecial;
            }
        }
        
        [MIVATIXFeedName("crw_active")]
        public bool CrwActive { get; set; } = true;
    }
}
