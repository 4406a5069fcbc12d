/*
 * Technician preference records, keyed by id and by name, with static lookup caches built lazily
 * from the local database. The caches start null and fill on the first lookup through
 * LoadPrefCacheIfNeeded. They are cleared after PullAllFromServer, so the next lookup rereads the
 * fresh rows. Typed accessors parse the raw string value, PrefDictionary maps stored names to
 * display labels, and the static name lists group those labels. MIVATIXTechnicianPrefHelper
 * exposes the lookups by name or numeric id through ICustomGenericProperties and rejects writes.
 */
using System;
using System.Collections.Generic;
using SQLite;
using System.Threading.Tasks;


namespace EvriDor.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("AdministrationBusinessObjects")]
    [MIVATIXFeedClass("TechnicianMobilePref")]
    [MIVATIXFeedName("f_technicianMobilePref")]
    [MIVATIXPrimaryKeyFeedName("clientPrefType_pk")]
    public class MIVATIXTechnicianPref : MIVATIXBusinessObject
    {
        /// <summary>
        /// Null means not loaded; the two caches are set and cleared together.
        /// </summary>
        static public Dictionary<long, MIVATIXTechnicianPref> CacheById { get; set; }
        static public Dictionary<string, MIVATIXTechnicianPref> CacheByName { get; set; }

        static public void ClearCache()
        {
            CacheById = null;
            CacheByName = null;
        }


        /// <summary>
        /// For duplicate ids the last row read wins; for duplicate names the first wins. For
        /// example, rows with id 3 and id 7 both named X, read in that order, leave CacheByName[X]
        /// as id 3. Rows with a null name appear only in CacheById.
        /// </summary>
        static public void LoadPrefCache()
        {
            var prefs = MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXTechnicianPref>();
            CacheById = new Dictionary<long, MIVATIXTechnicianPref>();
            CacheByName = new Dictionary<string, MIVATIXTechnicianPref>();
            foreach (var pref in prefs) {
                CacheById[pref.Id] = pref;
                if (pref.PrefName != null && !CacheByName.ContainsKey(pref.PrefName))
                    CacheByName[pref.PrefName] = pref;
            }
        }

        /// <summary>
        /// Only CacheById is tested, since LoadPrefCache and ClearCache always set both caches
        /// together.
        /// </summary>
        static public void LoadPrefCacheIfNeeded()
        {
            if (CacheById == null)
                LoadPrefCache();
        }

        /// <summary>
        /// The cache is cleared after the base pull so that the next lookup reloads from the local
        /// table.
        /// </summary>
        public async override Task<int> PullAllFromServer()
        {
            var retval = await base.PullAllFromServer();
            ClearCache();
            return retval;
        }

        static public MIVATIXTechnicianPref GetPreferenceById(long prefid)
        {
            LoadPrefCacheIfNeeded();
            if (CacheById.ContainsKey(prefid))
                return CacheById[prefid];
            return null;
        }

        /// <summary>
        /// Lookups are exact and case-sensitive, because the dictionary uses the default string
        /// comparer.
        /// </summary>
        static public MIVATIXTechnicianPref GetPreferenceByName(string name)
        {
            LoadPrefCacheIfNeeded();
            if (CacheByName.ContainsKey(name))
                return CacheByName[name];
            return null;
        }


        [MIVATIXFeedName("clientPrefType_name")]
        public string PrefName { get; set; }

        [MIVATIXFeedName("userPref_value")]
        public string PrefValue { get; set; }

        /// <summary>
        /// Null or non-integer text such as "12.5" yields null, because the parse exception is
        /// caught.
        /// </summary>
        public int? IntValue {
            get {
                try {
                    return int.Parse(PrefValue);
                } catch {
                    return null;
                }
            }
        }

        /// <summary>
        /// True for exactly "1" or for a value starting with Y, y, T or t. So "yes" and "True" are
        /// true, while "10", "0" and "N" are false; null or empty text gives null.
        /// </summary>
        public bool? BoolValue {
            get {
                if (PrefValue == null)
                    return null;
                if (PrefValue.Length == 0)
                    return null;
                if (PrefValue == "1" || PrefValue[0] == 'Y' || 
                    PrefValue[0] == 'T' || PrefValue[0] == 'y' || PrefValue[0] == 't')
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Parses with the current culture; null or unparsable text yields null.
        /// </summary>
        public float? FloatValue {
            get {
                try {
                    return float.Parse(PrefValue);
                } catch {
                    return null;
                }
            }
        }

        public string StringValue {
            get {
                return PrefValue;
            }
        }

        /// <summary>
        /// Maps stored preference names to display labels. It is built per instance rather than
        /// shared.
        /// </summary>
        public Dictionary<string, string> PrefDictionary = new Dictionary<string, string> {
            { "ReOpenWO","Allow Mod to Closed WOs"},
            { "AllowNewMobileTask", "Allow New Tasks on Existing WOs"},
            { "AllowFinishDate","Allow Populate WO Finish"},
            {"AllowCloseDate","Allow Populate WO Close"},
            {"PostForOtherStaff","Allow Post LPO for Another Tech"},
            {"AllowAssignToSelf","Allow Tech Assign Task to Self"},
            {"MobileTimer","Mobile Timer Only"},
            {"PreventModificationPostedTransaction","No Mod Posted Trans"},
            {"PreventWOFinishWithoutLabor","Prevent Finish without Labor"},
            {"PreventWOCloseWithoutLabor","Prevent Close without Labor"},

            {"FreeFormStatus","Allow Free Form Status"},
            {"AllowDistribToCloseWO","Allow Distrib to Closed WOs"},
            {"EnforceWOTaskRC","Enforce WO RC for Task Code RC"},
            {"FilterItemByLocation","Filter Item by Location"},
            {"ForceTrade","Force Trade Per Task"},
            {"PMActionRequest","PM Require Action Requested"},


            {"MastCheckWOClose", "Require All Checks to Finish/Close"},
            {"RequireFullDistribution", "Require Full Distrib to WOs"},
            {"WOAutoStatus", "Update WO Status After Finish/Close"},

            {"SyriVio Mobile General Inspections","Mobile General Inspection"},
            {"DisplayLocation4GenInspection","Display Location on Inspection"},
            {"InspCheckWOClose","Require All Insp Checks to Finish/Close" },

            {"mobileRmInspect", "Room Inspection"},
            {"RI-AllowForcedClosure","Allow Forced Closure"},
            
            {"SyriVio mobilCust","Mobile Custodial"},
            
            {"SyriVio mobilCustSimplified", "New Mobile Custodial"},

            {"AutoAttend", "Allow Task on Request"}
        };

        /// <summary>
        /// Holds display labels (values of PrefDictionary), not stored names; this and the
        /// following lists group those labels by area.
        /// </summary>
        static public List<string> MobileAuxPrefNames = new List<string>
        {
            "Allow Mod to Closed WOs",
"Allow New Tasks on Existing WOs",
"Allow Populate WO Finish",
"Allow Populate WO Close",
"Allow Post LPO for Another Tech",
"Allow Tech Assign Task to Self",
"Mobile Timer Only",
"No Mod Posted Trans",
"Prevent Finish without Labor",
"Prevent Close without Labor"
        };

        static public List<string> ClientPrefNames = new List<string>
        {
            "Allow Free Form Status",
"Allow Distrib to Closed WOs",
"Enforce WO RC for Task Code RC",
"Filter Item by Location",
"Force Trade Per Task",
"PM Require Action Requested",
            "Require All Checks to Finish/Close",
"Require Full Distrib to WOs",
"Update WO Status After Finish/Close"
        };

        static public List<string> MobileGenInspPrefNames = new List<string>
        {
            "Mobile General Inspection",
            "Display Location on Inspection",
            "Require All Insp Checks to Finish/Close"
        };

        static public List<string> RoomInspPrefNames = new List<string>
        {
            "Room Inspection",
            "Allow Forced Closure"
        };

        static public List<string> CustodialInspPrefNames = new List<string>
        {
            "Mobile Custodial",
            "New Mobile Custodial"
        };
        static public List<string> AutoAttendPrefNames = new List<string>
        {
            "Allow Task on Request"
        };

        /// <summary>
        /// Returns an empty string when PrefName is null or has no label.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (PrefName != null && PrefDictionary.ContainsKey(PrefName))
                    return PrefDictionary[PrefName];
                return "";
            }
        }

        public MIVATIXTechnicianPref() { }
    }

    public class MIVATIXTechnicianPrefHelper : ICustomGenericProperties
    {
        static MIVATIXTechnicianPrefHelper sharedHelper;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static MIVATIXTechnicianPrefHelper SharedHelper {
            get {
                if (sharedHelper == null)
                    sharedHelper = new MIVATIXTechnicianPrefHelper();
                return sharedHelper;
            }
        }


        /// <summary>
        /// Tries the key as a preference name first, then as a numeric id; for example, "42" with
        /// no preference named 42 looks up id 42. Returns the preference object itself, not its
        /// value. A key that is not an integer ends as null, because the parse exception is
        /// swallowed.
        /// </summary>
        public object GetGenericValue(string key)
        {
            var pref = MIVATIXTechnicianPref.GetPreferenceByName(key);
            if (pref != null)
                return pref;
            try
            {
                pref = MIVATIXTechnicianPref.GetPreferenceById(Int32.Parse(key));
                return pref;
            }
            catch (Exception ee)
            {
            }
            return null;
        }

        /// <summary>
        /// Read-only: every write throws NotSupportedException.
        /// </summary>
        public void SetGenericValue(string key, object val)
        {
            throw new NotSupportedException();
        }
    }


}
