/*
 * Builds a grouped, read-only list of technician preferences and module flags, shown each time the
 * page appears. On every Appearing event, preference records are read from the shared database
 * connection, sorted by display name into six named groups, and two more fixed groups are built
 * from utility flags and numeric settings. BoolString turns each numeric setting into "True" or
 * "False", looking up the stored record for any number other than 0 or 1. The eight groups become
 * CompletePrefsList, which is then handed to the list view as its items source.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EvriDor;
using System.Linq;
using EvriDor.DataModel;

namespace PelroDex.Screens.About
{
    /// <summary>
    /// One row in the list: a preference title and its value as display text.
    /// </summary>
    public class MIVATIXPreferenceData 
    { 	
        public string Title { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// One list-view group. The collection's own items are the rows, and Header is the group title.
    /// </summary>
    public class PrefsLvData : ObservableCollection<MIVATIXPreferenceData>
    {
        public string Header { get; set; }
        public List<MIVATIXPreferenceData> Prefs { get; set; } = new List<MIVATIXPreferenceData>();
    }

    public partial class PreferencesListPage : ContentPage
    {
        private List<PrefsLvData> _completePrefsList;
        /// <summary>
        /// The setter raises a change notification for bindings, so replacing the list on each
        /// appearance updates bound views.
        /// </summary>
        public List<PrefsLvData> CompletePrefsList
        {
            get { return _completePrefsList; }
            set
            {
                _completePrefsList = value;
                OnPropertyChanged("CompletePrefsList");
            }
        }

        public PreferencesListPage()
        {
            InitializeComponent();
            
            // The handler runs on every appearance, so the groups are rebuilt from fresh records
            // each time rather than once at construction.
            this.Appearing += (sender, e) =>
            {
                var techPrefs = MIVATIXUtility.SharedDbConnection.QueryForRecords(typeof(MIVATIXTechnicianPref));
                PrefsLvData auxData = new PrefsLvData(), clientData = new PrefsLvData(), genInspData = new PrefsLvData(),
                    roomInspData = new PrefsLvData(), custInspData = new PrefsLvData(), autoAttendData = new PrefsLvData();
                
                foreach (MIVATIXTechnicianPref prefRecord in techPrefs)
                {
                    // Records with no display name are skipped because the name is both the row
                    // title and the key that picks the group.
                    if (string.IsNullOrWhiteSpace(prefRecord.DisplayName))
                        continue;

                    // The else-if chain puts each record in the first group whose name list
                    // contains it, and records matching no list are left out. IntValue must hold a
                    // value here, because reading Value on an empty nullable throws.
                    if (MIVATIXTechnicianPref.MobileAuxPrefNames.Contains(prefRecord.DisplayName))
                        auxData.Add(new MIVATIXPreferenceData {Title = prefRecord.DisplayName, Value = BoolString(prefRecord.IntValue.Value)});
                    else if (MIVATIXTechnicianPref.ClientPrefNames.Contains(prefRecord.DisplayName))
                        clientData.Add(new MIVATIXPreferenceData {Title = prefRecord.DisplayName, Value = BoolString(prefRecord.IntValue.Value)});
                    else if (MIVATIXTechnicianPref.MobileGenInspPrefNames.Contains(prefRecord.DisplayName))
                        genInspData.Add(new MIVATIXPreferenceData {Title = prefRecord.DisplayName, Value = BoolString(prefRecord.IntValue.Value)});
                    else if (MIVATIXTechnicianPref.RoomInspPrefNames.Contains(prefRecord.DisplayName))
                        roomInspData.Add(new MIVATIXPreferenceData {Title = prefRecord.DisplayName, Value = BoolString(prefRecord.IntValue.Value)});
                    else if (MIVATIXTechnicianPref.CustodialInspPrefNames.Contains(prefRecord.DisplayName))
                        custInspData.Add(new MIVATIXPreferenceData {Title = prefRecord.DisplayName, Value = BoolString(prefRecord.IntValue.Value)});
                    else if (MIVATIXTechnicianPref.AutoAttendPrefNames.Contains(prefRecord.DisplayName))
                        autoAttendData.Add(new MIVATIXPreferenceData {Title = prefRecord.DisplayName, Value = BoolString(prefRecord.IntValue.Value)});
                }

                // Module rows pass either a utility flag or a fixed number to BoolString, so each
                // is read through the same 0, 1 or lookup path.
                PrefsLvData modulesData = new PrefsLvData();
                modulesData.Add(new MIVATIXPreferenceData {Title = "Biomed", Value = BoolString(MIVATIXUtility.HasBiomed)});
                modulesData.Add(new MIVATIXPreferenceData {Title = "IT Equipment", Value = BoolString(MIVATIXUtility.HasIT)});
                modulesData.Add(new MIVATIXPreferenceData {Title = "Materials Management", Value = BoolString(MIVATIXUtility.HasMaterialsMgmt)});
                modulesData.Add(new MIVATIXPreferenceData {Title = "SyriVio GO VR Viewer", Value = BoolString(124)});
                modulesData.Add(new MIVATIXPreferenceData {Title = "LorveTia GO VR Viewer", Value = BoolString(125)});

                PrefsLvData clientModulesData = new PrefsLvData();
                clientModulesData.Add(new MIVATIXPreferenceData {Title = "Client A", Value = BoolString(65)});
                clientModulesData.Add(new MIVATIXPreferenceData {Title = "Client B", Value = BoolString(89)});
                clientModulesData.Add(new MIVATIXPreferenceData {Title = "Client C", Value = BoolString(81)});
                clientModulesData.Add(new MIVATIXPreferenceData {Title = "Client D", Value = BoolString(121)});
                clientModulesData.Add(new MIVATIXPreferenceData {Title = "Client E", Value = BoolString(116)});
                clientModulesData.Add(new MIVATIXPreferenceData {Title = "Client F", Value = BoolString(96)});
                clientModulesData.Add(new MIVATIXPreferenceData {Title = "Client G", Value = BoolString(29)});
                // The leading spaces are part of the displayed title text.
                clientModulesData.Add(new MIVATIXPreferenceData {Title = "     Allow Mobile Config", Value = BoolString(1454)});
                clientModulesData.Add(new MIVATIXPreferenceData {Title = "Client H", Value = BoolString(122)});

                auxData.Header = "Mobile Auxiliary Preferences";
                clientData.Header = "Client Preferences";
                genInspData.Header = "Mobile General Inspection";
                roomInspData.Header = "Room Inspection";
                custInspData.Header = "Custodial Inspection";
                autoAttendData.Header = "Auto Attend";
                modulesData.Header = "Modules";
                clientModulesData.Header = "Client Modules";

                // The order of this list sets the group order on screen. Groups are kept even when
                // the loop left them with no rows, so their headers still appear.
                this.CompletePrefsList = new List<PrefsLvData>
                {
                    auxData,
                    clientData,
                    genInspData,
                    roomInspData,
                    custInspData,
                    autoAttendData,
                    modulesData,
                    clientModulesData
                };

                // ItemsSource is assigned directly as well as through the notifying property, so
                // the list view shows the new groups even without a binding.
                prefsLv.ItemsSource = this.CompletePrefsList;
            };
        }

        /// <summary>
        /// Maps 0 to "False" and 1 to "True" without any lookup. Any other number is treated as a
        /// preference id: for example, 124 gives "True" only if the record found for 124 has
        /// IntValue 1, and "False" if there is no record or its value differs.
        /// </summary>
        private string BoolString(int numVal)
        {
            switch (numVal)
            {
                case 0:
                    return "False";
                
                case 1:
                    return "True";

                default:
                    var optionRecord = MIVATIXTechnicianPref.GetPreferenceById(numVal);
                    // The null-conditional makes a missing record compare unequal to 1, so it
                    // falls through to "False".
                    if (optionRecord?.IntValue == 1)
                        return "True";
                    return "False";
            }
        }
    }
}
