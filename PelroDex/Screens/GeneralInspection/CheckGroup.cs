/*
 * Groups one inspection item's check results into a list with a single header, and builds that
 * header text from the technician's display preference.
 */
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using System.Collections.Generic;
using PelroDex.DataModel;

namespace PelroDex.Screens.GeneralInspection
{
    /// <summary>
    /// Deriving from List lets a group stand directly as the collection of its item's check
    /// results, with the item's own fields exposed as properties beside it.
    /// </summary>
    public class CheckGroup : List<MIVATIXGenInspectionCheckResult>
    {
        public MIVATIXGenInspectionItemResult InspectionItem { get; set; }

        public CheckGroup(ITMAPageShell inspection_screen, MIVATIXGenInspectionItemResult item)
        {
            this.InspectionItem = item;
            this.AddRange(item.CheckResults);

            // Runs after the list is filled, so exactly the check results copied from the item are
            // added to the page shell's additional managed objects.
            inspection_screen.AdditionalManagedObjects.AddRange(this);
        }

        public string SectionAndItemDescription
        {
            get { return this.PreferredHeaderDisplay ?? ""; }
        }

        public string TagNumber
        {
            get { return InspectionItem.TagNumber; }
        }

        public string SectionDescription
        {
            get { return InspectionItem.SectionResult.GsrDescription; }
        }

        public string PreferredHeaderDisplay
        {
            get
            {
                MIVATIXTechnicianPref pref;
                // Preference 0 gives tag number and description only, 1 appends the sublocation,
                // and a missing preference or any other value appends the location. For example,
                // tag T1 with description Pump and preference 0 gives "  T1: Pump". Every variant
                // starts with two spaces.
                if ((pref = (MIVATIXTechnicianPref.GetPreferenceById((long)MIVATIXPrefs.GiEntityHeaderDisplay)))
                        != null && pref.IntValue == 0)
                    return "  " +
                        this.InspectionItem.TagNumber + ": " +
                        this.InspectionItem.TagDescription;
                else if ((pref = (MIVATIXTechnicianPref.GetPreferenceById((long)MIVATIXPrefs.GiEntityHeaderDisplay)))
                        != null && pref.IntValue == 1)
                    return "  " +
                        this.InspectionItem.TagNumber + ": " +
                        this.InspectionItem.TagDescription + "  " +
                        this.InspectionItem.LocationSublocation;

                //default behavior
                return "  " +
                    this.InspectionItem.TagNumber + ": " +
                    this.InspectionItem.TagDescription + "  " +
                    this.InspectionItem.Location;
            }
        }
    }
}
