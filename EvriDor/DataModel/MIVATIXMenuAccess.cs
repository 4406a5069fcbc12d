/*
 * Holds one screen's permission flags as read from the server feed and decides whether a given
 * business object may be edited.
 */
using SQLite;
using Newtonsoft.Json.Linq;

namespace EvriDor.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("AdministrationBusinessObjects")]
    [MIVATIXFeedClass("TechnicianMobileAccessiOS")]
    [MIVATIXFeedName("f_technicianMobileAccess")]
    [MIVATIXPrimaryKeyFeedName("window_pk")]
    public class MIVATIXMenuAccess : MIVATIXBusinessObject
    {
        /// <summary>
        /// CanDelete is not counted, so an entry that grants only delete reports no permission.
        /// </summary>
        [Ignore]
        public bool HasAnyPermission {
            get {
                return CanView || CanAdd || CanEdit;
            }
        }

        [MIVATIXFeedName("canView")]
        public bool CanView { get; set; }

        [MIVATIXFeedName("canAdd")]
        public bool CanAdd { get; set; }

        [MIVATIXFeedName("canEdit")]
        public bool CanEdit { get; set; }

        [MIVATIXFeedName("canDelete")]
        public bool CanDelete { get; set; }

        [MIVATIXFeedName("langstring")]
        public string Langstring { get; set; }

        [MIVATIXFeedName("window_name")]
        public string ScreenName { get; set; }

        public MIVATIXMenuAccess() { }

        /// <summary>
        /// Copies only the six fields declared here; inherited fields are not copied.
        /// </summary>
        public MIVATIXMenuAccess(MIVATIXMenuAccess acc)
        {
            CanAdd = acc.CanAdd;
            CanDelete = acc.CanDelete;
            CanEdit = acc.CanEdit;
            CanView = acc.CanView;
            Langstring = acc.Langstring;
            ScreenName = acc.ScreenName;
        }

        /// <summary>
        /// Builds a new instance on every read, so changing it never affects other callers.
        /// Langstring and ScreenName stay null.
        /// </summary>
        static public MIVATIXMenuAccess FullAccess {
            get {
                return new MIVATIXMenuAccess
                {
                    CanAdd = true,
                    CanEdit = true,
                    CanDelete = true,
                    CanView = true
                };
            }
        }

        /// <summary>
        /// Edit permission always wins. With add-only permission, a null object is also editable,
        /// because null differs from "0".
        /// </summary>
        public bool CanEditObject(MIVATIXBusinessObject obj)
        {
            if (CanEdit)
                return true;
            else if (CanAdd)
                return obj?.SyncStatus != "0";    //Only allow editing (not just adding) as long as the "new" report is unsent to GO
            return false;
        }


    }
}
