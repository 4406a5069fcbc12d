/*
 * Serves as the app-wide static toolkit: Boot copies shared resources into the application, sorts
 * the registered data types into static, syncable and item-type sets, creates their SQLite tables,
 * builds navigation and starts the background queue. Authenticate and LoadUserdataFromProperties
 * fill the session statics (user, workspace, API base, token, ApiVersion), and
 * SaveUserdataToProperties writes them back to Application.Current.Properties. ApiVersion then
 * drives IsRefresh and the version-spec matchers. LoadLangstrings fills the lookup that every
 * Translate call and button-title property reads. The other helpers read and write properties by
 * name or dotted path through reflection, and connect form controls to their business objects for
 * setup, validation, edit mode and zoom navigation. ApplicationDataTypes and
 * NavigationItemRetriever must be set before Boot, and ProcessDataTypes classifies types using
 * ApiVersion as it stands when Boot runs.
 */
using Plugin.Permissions.Abstractions;

namespace EvriDor
{
    using System;
    using Xamarin.Forms;
    using System.Collections.Generic;
    using SQLite;
    using System.Threading.Tasks;
    using System.Linq;
    using Newtonsoft.Json;
    using System.IO;
    using EvriDor.UI;
    using Plugin.Permissions;
    using Xamarin.Forms.Maps;
    using ZXing.Net.Mobile.Forms;
    using System.Reflection;
    using EvriDor.DataModel;
    using EvriDor.DataModel.Expression;
    using System.Collections;
    using System.Globalization;
    using Xamarin.Forms.Internals;
    using Newtonsoft.Json.Linq;
    using Plugin.Media;
    using Plugin.Connectivity;

	/// <summary>
	/// Every member is static, so the shared connection, langstring table, type lists and session
	/// fields are process-wide. Only PreventDoubleEntry takes a lock; nothing else here guards its
	/// state against concurrent callers.
	/// </summary>
	public static class MIVATIXUtility
	{
        /// <summary>
        /// Linked-document window ids of screens that have no literal id of their own.
        /// </summary>
        public static class ScreenId
        {
            public const int BuildingDetails = 1271;
            public const int CDCustodialPoint = 1877;
        }

        /// <summary>
        /// Item types of a receiving line that may be received in any quantity.
        /// </summary>
        public enum MIVATIXReceivingStatus
        {
            RECEIVING_PRODUCT_SERVICE_ITEM = 1,
            RECEIVING_SERVICE_ITEM = 2
        }

        /// <summary>
        /// Shared by GenerateLocalKey. Replacing it changes the sequence of local keys that are
        /// handed out from then on.
        /// </summary>
        public static Random Randomizer { get; set; } = new Random();

        public static bool DebugDatamodel { get; set; } = false;
        /// <summary>
        /// Assembly names that GetType and GetAssemblies search, in list order. The
        /// ApplicationAssemblyName setter appends to this list, so "EvriDor" stays first and its
        /// types win name clashes.
        /// </summary>
        public static List<string> AssemblyTypeSearchPath { get; set; } = new List<string>() { "EvriDor" };
        public static bool DebugNetworking { get; set; } = true;

        /// <summary>
        /// Cache behind PlatformHandler. It is filled on first use rather than at type load, so the
        /// platform project has time to register its implementation with DependencyService.
        /// </summary>
        static ITMAPlatformSpecific platformHandler;

        /// <summary>
        /// Null until Boot assigns it. LoadStaticData dereferences it straight away, so that method
        /// must only run after Boot.
        /// </summary>
        public static MIVATIXBackgroundQueue BackgroundQueue { get; set; }

        public static ITMAPlatformSpecific PlatformHandler
        {
            get
            {
                // Only a non-null lookup result is kept. While DependencyService returns null,
                // every read asks again instead of caching the miss.
                if (platformHandler == null)
                {
                    platformHandler = DependencyService.Get<ITMAPlatformSpecific>();
                }
                return platformHandler;
            }
        }


		/// <summary>
		/// Wires the app up in a fixed order: resources first, then type classification, then
		/// tables (which need AllDataTypes), then navigation, and finally the background queue once
		/// the database exists.
		/// </summary>
		public static void Boot(Application app)
		{
            // A throwaway resource page whose dictionary entries are copied one by one into the
            // application's own resources.
            EvriDorResourcePage grp = new EvriDorResourcePage();
            foreach (KeyValuePair<string, object> entry in grp.Resources) {
                // ResourceDictionary.Add rejects a key that is already present, so the
                // application's resources must not reuse any key defined by EvriDorResourcePage.
                app.Resources.Add(entry.Key, entry.Value);
            }
            
            // Must run before InitializeDatabase, which loops over the AllDataTypes set here.
            // ApplicationDataTypes must already be assigned, because List.AddRange throws on a
            // null collection.
            ProcessDataTypes();
            InitializeDatabase();
            // Reading NavigationItems reloads user data from Properties and then calls
            // NavigationItemRetriever, so the retriever has to be set before Boot.
            MIVATIXNavigationPage.SetupNavigation(NavigationItems);
            BackgroundQueue = new MIVATIXBackgroundQueue();
            // Created and started last, after every table exists for it to work against.
            BackgroundQueue.Daemonize();
        }

        static DataModel.MIVATIXDbConnection sharedDbConnection;

        /// <summary>
        /// Lazily opens one connection that is reused by every helper without an explicit
        /// connection. GetDbConnection, by contrast, opens a new and separate connection on each
        /// call.
        /// </summary>
        public static DataModel.MIVATIXDbConnection SharedDbConnection
        {
            get
            {
                if (sharedDbConnection == null)
                {
                    sharedDbConnection = GetDbConnection();
                }
                return sharedDbConnection;
            }
        }

        /// <summary>
        /// Framework types that are always registered ahead of the application's own types. A new
        /// array is built on each read, and ProcessDataTypes treats these types exactly like
        /// application types.
        /// </summary>
        public static IEnumerable<Type> EvriDorDataTypes
        {
            get
            {
                return new Type[] { typeof(MIVATIXMenuAccess), typeof(MIVATIXLangstring), typeof(MIVATIXLinkedDocument), typeof(MIVATIXTechnicianPref), typeof(MIVATIXMobileUserConfig) };
            }
        }

        public static DataModel.MIVATIXDbConnection GetDbConnection()
		{
            return new MIVATIXDbConnection(GetDbPath());
		}

        /// <summary>
        /// The platform handler decides the folder; only the database file name is fixed here.
        /// </summary>
        public static string GetDbPath()
        {
            return PlatformHandler.GetDbPath("wtmago.sql");
        }

        /// <summary>
        /// Set by the application before Boot. ProcessDataTypes appends it after EvriDorDataTypes
        /// to form AllDataTypes.
        /// </summary>
        public static IEnumerable<Type> ApplicationDataTypes { get; set; }

        /// <summary>
        /// Runs CreateTable for each registered type on the shared connection. AllDataTypes is null
        /// until ProcessDataTypes has run, so the call order in Boot is required.
        /// </summary>
        static void InitializeDatabase()
        {
            var conn = SharedDbConnection;

            foreach (var t in AllDataTypes)
            {
                conn.CreateTable(t);
            }
        }

        /// <summary>
        /// Only the first static type is probed, with a one-row fetch, and an empty result is taken
        /// to mean that no static data has been loaded yet. At least one static type must exist,
        /// since First throws on an empty list.
        /// </summary>
        public static bool NeedsStaticData()
        {
            Type t = StaticDataTypes.First();

            MIVATIXFetchRequest tr = new MIVATIXFetchRequest() { RecordType = t , Limit = 1 };

            var res = tr.ExecuteRequest(SharedDbConnection);

            if (res.Count() == 0)
                return true;

            return false;
        }

        public static IEnumerable<Type> AllDataTypes { get; set; }

        /// <summary>
        /// Classifies AllDataTypes into three outputs: an item-type-id map, the static types and
        /// the syncable types. One type can land in both lists.
        /// </summary>
        public static void ProcessDataTypes()
        {
            List<Type> syncabletypes = new List<Type>();
            List<Type> statictypes = new List<Type>();

            List<Type> all_types = new List<Type>();
            all_types.AddRange(EvriDorDataTypes);
            all_types.AddRange(ApplicationDataTypes);


            // Assigned before the loop, so if the loop throws, AllDataTypes is already updated
            // while the syncable, static and item-type outputs keep their earlier values.
            AllDataTypes = all_types;
            // Item type id to CLR type. Dictionary.Add throws when two types report the same
            // ItemTypeId, which aborts Boot.
            Dictionary<long, Type> o_itd = new Dictionary<long, Type>();

            foreach (var t in all_types)
            {
                if (t.GetTypeInfo().IsSubclassOf(typeof(MIVATIXBusinessObject)))
                {
                    // The instance returned by VStatic.For is only used here to read class
                    // attributes and ItemTypeId.
                    MIVATIXBusinessObject valueInstance = VStatic.For(t);
                    

                    var dtidobj = valueInstance.GetClassAttribute<MIVATIXItemTypeId>();
                    // A type enters the id map only when it carries MIVATIXItemTypeId and its
                    // instance also reports a non-null ItemTypeId.
                    if (dtidobj != null)
                    {
                        long? ItemTypeIdVal = valueInstance.ItemTypeId;
                        if (ItemTypeIdVal != null)
                        {
                            long id = (long)ItemTypeIdVal;
                            o_itd.Add(id, t);
                        }
                    }

                    if (valueInstance.GetClassAttribute<MIVATIXStaticModelAttribute>() != null)
                    { // static module
                      
                        // Types marked MIVATIXRefreshClass are included only when IsRefresh holds,
                        // that is, ApiVersion at least 7.0.0. For example, with ApiVersion "6.5.0"
                        // a static refresh-class type is left out of StaticDataTypes, while an
                        // unmarked static type is always included.
                        if( valueInstance.GetClassAttribute<MIVATIXRefreshClass>() != null ) {
                            if (IsRefresh) {
                                statictypes.Add(t);
                            }
                        } else {
                            statictypes.Add(t);
                        }
                    }

                    if (valueInstance.GetClassAttribute<MIVATIXSyncableModelAttribute>() != null)
                    { // syncable module

                        // Same refresh-class gating as for static types, this time applied to the
                        // syncable list.
                        if (valueInstance.GetClassAttribute<MIVATIXRefreshClass>() != null)
                        {
                            if( IsRefresh ) {
                                syncabletypes.Add(t);
                            }
                        }
                        else
                        {
                            syncabletypes.Add(t);
                        }
                    }
                }
                else
                {
                    // Every registered type must derive from MIVATIXBusinessObject, and one bad
                    // entry aborts Boot.
                    throw new Exception("Invalid type: " + t.Name + " / not a subclass of MIVATIXBusinessObject");
                }

               
            }

            // Published only after every type has passed the check, so a bad registration leaves
            // these three outputs untouched.
            SyncableDataTypes = syncabletypes;
            StaticDataTypes = statictypes;
            ItemTypeMap = o_itd;
        }

        public static Dictionary<long, Type> ItemTypeMap { get; set; }
        public static List<Type> SyncableDataTypes { get; set; }
        public static List<Type> StaticDataTypes { get; set; }


        /// <summary>
        /// With force true (the default) the load always runs; with force false it runs only when
        /// NeedsStaticData finds the first static table empty. The return value is always true when
        /// no exception escapes.
        /// </summary>
        public async static Task<bool> LoadStaticData(bool force = true, Action<string> feedback = null, bool skip_muc = false)
        {
            // The background queue is paused so it does not work against tables while they are
            // being refilled. The finally block unpauses it even when a sync throws.
            BackgroundQueue.IsPaused = true;
            try
            {

            if (NeedsStaticData() || force)
            { // first time setup, need stuff
                // The feedback callback receives a progress label: this fixed name before
                // langstrings, then each type's full name before its own sync.
                feedback?.Invoke("MIVATIXLangstring");

                // Langstrings are loaded first, in LanguageCode, with forced reload, so that any
                // later translation uses the fresh set.
                await LoadLangstrings(LanguageCode, true);

                foreach (var t in StaticDataTypes)
                {
                    var v = t.GetCustomAttribute<MIVATIXVersionMatch>();
                    // Types whose MIVATIXVersionMatch attribute reports a mismatch are skipped;
                    // types without the attribute are always synced.
                    if (v != null && !v.IsVersionMatched)
                    {
                        continue;
                    }
                    feedback?.Invoke(t.FullName);
                    await VStatic.For(t).FullSyncForStatic();
                }

                // MIVATIXMobileUserConfig is synced last and separately unless skip_muc is set,
                // whatever the static type list contains.
                if (!skip_muc)
                {
                    var t = typeof(MIVATIXMobileUserConfig);
                    feedback?.Invoke(t.FullName);
                    await VStatic.For(t).FullSyncForStatic();
                }
            }

            }
            finally
            {
                BackgroundQueue.IsPaused = false;
            }

            return true;
		}

        /// <summary>
        /// Collects local records of every version-matched syncable type whose SyncStatus is "1",
        /// "2" or "3". With no connection given, the shared one is used.
        /// </summary>
        public static List<MIVATIXBusinessObject> GetUnsynchronizedRecords(MIVATIXDbConnection conn = null)
        {
            if (conn == null)
            {
                conn = SharedDbConnection;
            }

            List<MIVATIXBusinessObject> tmpres = new List<MIVATIXBusinessObject>();

            foreach (var t in SyncableDataTypes)
            {
                var v = t.GetCustomAttribute<MIVATIXVersionMatch>();
                if (v != null && !v.IsVersionMatched)
                {
                    continue;
                }

                MIVATIXFetchRequest tmpr = new MIVATIXFetchRequest() { RecordType = t };

                // An OR over three equality tests on SyncStatus. The values are compared as
                // strings.
                tmpr.Predicate = new EvriDor.DataModel.Expression.BooleanOperatorExpression()
                {
                    OperatorType = EvriDor.DataModel.Expression.BooleanOperatorType.OR,
                    SubExpressions = new List<EvriDor.DataModel.Expression.Expression>() {
                        new EvriDor.DataModel.Expression.BooleanOperatorExpression() {
                            OperatorType = EvriDor.DataModel.Expression.BooleanOperatorType.EQUALS,
                            SubExpressions = new List<EvriDor.DataModel.Expression.Expression> {
                                EvriDor.DataModel.Expression.ValueExpression.KeyTypeExpression("SyncStatus"),
                                EvriDor.DataModel.Expression.ValueExpression.ValueTypeExpression("1")
                            }
                        },
                        new EvriDor.DataModel.Expression.BooleanOperatorExpression() {
                            OperatorType = EvriDor.DataModel.Expression.BooleanOperatorType.EQUALS,
                            SubExpressions = new List<EvriDor.DataModel.Expression.Expression> {
                                EvriDor.DataModel.Expression.ValueExpression.KeyTypeExpression("SyncStatus"),
                                EvriDor.DataModel.Expression.ValueExpression.ValueTypeExpression("2")
                            }
                        },
                        new EvriDor.DataModel.Expression.BooleanOperatorExpression() {
                            OperatorType = EvriDor.DataModel.Expression.BooleanOperatorType.EQUALS,
                            SubExpressions = new List<EvriDor.DataModel.Expression.Expression> {
                                EvriDor.DataModel.Expression.ValueExpression.KeyTypeExpression("SyncStatus"),
                                EvriDor.DataModel.Expression.ValueExpression.ValueTypeExpression("3")
                            }
                        }
                    },
                };

                var list = tmpr.ExecuteRequest(conn);

                // Only results that are business objects are kept; anything else the fetch returns
                // is dropped silently.
                foreach (var x in list)
                {
                    if (x is MIVATIXBusinessObject wth)
                    {
                        tmpres.Add(wth);
                    }
                }
            }

            return tmpres;
        }

        /// <summary>
        /// Produces one SyncStatus-style EQUALS test per entry (key column against value), in the
        /// dictionary's enumeration order. The caller decides how to combine them, as
        /// GetRemoteZoomObject does with AND. An empty dictionary gives an empty list.
        /// </summary>
        public static List<BooleanOperatorExpression> ConvertToBooleanExpressionList(this Dictionary<string, object> dict)
        {
            List<BooleanOperatorExpression> boolList = new List<BooleanOperatorExpression>();

            foreach (var entry in dict)
            {
                BooleanOperatorExpression boolOpExp = new BooleanOperatorExpression()
                {
                    OperatorType = BooleanOperatorType.EQUALS,
                    SubExpressions = new List<DataModel.Expression.Expression> {
                    EvriDor.DataModel.Expression.ValueExpression.KeyTypeExpression(entry.Key),
                    EvriDor.DataModel.Expression.ValueExpression.ValueTypeExpression(entry.Value)
                }
                };
                boolList.Add(boolOpExp);
            }
            return boolList;
        }

        /// <summary>
        /// Same walk as GetUnsynchronizedRecords, but it matches SyncStatus "4" only, and the
        /// connection is required here because there is no shared-connection default.
        /// </summary>
        public static List<MIVATIXBusinessObject> GetUnhydratedRecords(MIVATIXDbConnection conn)
        {
            List<MIVATIXBusinessObject> tmpres = new List<MIVATIXBusinessObject>();

            foreach (var t in SyncableDataTypes)
            {
                var v = t.GetCustomAttribute<MIVATIXVersionMatch>();
                if (v != null && !v.IsVersionMatched)
                {
                    continue;
                }

                MIVATIXFetchRequest tmpr = new MIVATIXFetchRequest() { RecordType = t };
                tmpr.Predicate = new DataModel.Expression.BooleanOperatorExpression()
                {
                    OperatorType = DataModel.Expression.BooleanOperatorType.EQUALS,
                    SubExpressions = new List<DataModel.Expression.Expression> {
                    EvriDor.DataModel.Expression.ValueExpression.KeyTypeExpression("SyncStatus"),
                    EvriDor.DataModel.Expression.ValueExpression.ValueTypeExpression("4")
                }
                };

                var list = tmpr.ExecuteRequest(conn);

                foreach (var x in list)
                {
                    if (x is MIVATIXBusinessObject wth)
                    {
                        tmpres.Add(wth);
                    }
                }
            }

            return tmpres;
        }

        /// <summary>
        /// Resolves the name through GetType, so the bare name is tried first and then each
        /// assembly in AssemblyTypeSearchPath.
        /// </summary>
        public static MIVATIXBusinessObject CreateNewBusinessObject(string typeName)
        {
            Type t = GetType(typeName);
            return MIVATIXBusinessObject.CreateBusinessObject(t);
        }

		/// <summary>
		/// Empties every registered table with a DELETE but keeps the schema, so the tables are
		/// ready for the next login without a new CreateTable pass. The statement uses each type's
		/// Name as the table name.
		/// </summary>
		public static void RemoveAllTableData()
		{
            var conn = SharedDbConnection;

            foreach (var t in AllDataTypes)
            {
                conn.Execute("DELETE FROM " + t.Name);
            }
		}

        /// <summary>
        /// Ticks % 3600 lies in 0 to 3599 and Next(1, 10000) in 1 to 9999, so the product is
        /// negated into the range -35,986,401 to 0. For example, a remainder of 1200 and a random 7
        /// give -8400.
        /// </summary>
        public static int GenerateLocalKey()
        {
            return (int) ( (DateTime.UtcNow.Ticks % 3600) * Randomizer.Next(1, 10000) * -1);
        }

        /// <summary>
        /// The value of val is never copied; it only decides whether both outputs are cleared.
        /// Otherwise, with baseId 5 and parentId 9 the result is typeId 9 and subtypeId 5, and with
        /// no parent it is typeId 5 and subtypeId null.
        /// </summary>
        public static void SetCombinedIds(long? val, out long? typeId, out long? subtypeId, long? baseId, long? parentId = null)
        {
            if (val == null)
            {
                typeId = null;
                subtypeId = null;
                return;
            }

            if (parentId == null)
            {
                typeId = baseId;
                subtypeId = null;
            }
            else
            {
                typeId = parentId;
                subtypeId = baseId;
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the network is unreachable, so callers must check
        /// for null. In criteria, each %@ placeholder is filled from interpolatedValues in order,
        /// as GetRecordFromServerByPk does.
        /// </summary>
        public static async Task<List<object>> PullRecordsFromServer<T>(string criteria, List<object> interpolatedValues = null) where T : new()
        {
            if (IsNetworkReachable())
            {
                MIVATIXFetchRequest tr = new MIVATIXFetchRequest() { RecordType = typeof(T) };
                if (interpolatedValues != null)
                {
                    tr.Predicate = EvriDor.DataModel.Expression.BooleanOperatorExpression.Parse(criteria, interpolatedValues);
                }
                else
                {
                    tr.Predicate = EvriDor.DataModel.Expression.BooleanOperatorExpression.Parse(criteria);
                }

                var results = await tr.ExecuteRemoteRequest(true);

                return results;
            }

            return null;
        }

        public static async Task<object> GetRecordFromServerByPk<T>(string pkColumnName, long? pk) where T : new()
        {
            if (IsNetworkReachable())
            {
                // Builds a one-condition criteria such as "(BuildingId == %@)" and lets the parser
                // substitute pk, which may itself be null.
                String criteria = "(" + pkColumnName + " == %@)";

                List<object> interpolated = new List<object>() { pk };

                var results = await PullRecordsFromServer<T>(criteria, interpolated);

                // The null-conditional covers the offline null from PullRecordsFromServer. An
                // empty result also comes back as null.
                return results?.FirstOrDefault();
            }

            return null;
        }

		/// <summary>
		/// The alert is started but not awaited, so this returns before the user dismisses it. With
		/// no element the current MainPage hosts it. Otherwise the element must sit inside a Page,
		/// because FindContainingPage returns null when it does not.
		/// </summary>
		public static void DisplayAlert(Element v, string title, string msg, string cancel = "OK")
		{
            if (v == null)
            {
                Application.Current.MainPage.DisplayAlert(title, msg, cancel);
                return;
            }

            var ncp = FindContainingPage(v);
            ncp.DisplayAlert(title, msg, cancel);
		}

		/// <summary>
		/// Only null and whitespace-only strings count as empty. Zero, false and empty collections
		/// are all reported as not empty.
		/// </summary>
		public static bool IsObjectEmpty(object obj)
		{
			return obj == null || (obj is string ? string.IsNullOrWhiteSpace(obj as string) : false);
		}

        /// <summary>
        /// Writes a property by name and converts the value toward the property's type first. With
        /// a null obj, or a name that is neither a runtime property nor handled by
        /// ICustomGenericProperties, it throws "Invalid property".
        /// </summary>
        public static void SetPropertyGeneric(this object obj, string propname, object val)
        {
            PropertyInfo pinfo = obj?.GetType().GetRuntimeProperty(propname);
            if (pinfo != null)
            {
                // String input is parsed into numeric property types using the current culture,
                // and a parse failure turns the value into null. For example, "3.5" into a double
                // property becomes 3.5, while "abc" becomes null.
                if (val is string xx)
                {
                    if (pinfo.PropertyType == typeof(double) || pinfo.PropertyType == typeof(double?))
                    {
                        try
                        {
                            val = double.Parse(xx);
                        }
                        catch (Exception)
                        {
                            val = null;
                        }
                    }

                    if (pinfo.PropertyType == typeof(int) || pinfo.PropertyType == typeof(int?))
                    {
                        try
                        {
                            val = int.Parse(xx);
                        }
                        catch (Exception)
                        {
                            val = null;
                        }
                    }

                    if (pinfo.PropertyType == typeof(long) || pinfo.PropertyType == typeof(long?))
                    {
                        try
                        {
                            val = long.Parse(xx);
                        }
                        catch (Exception)
                        {
                            val = null;
                        }
                    }

                    if (pinfo.PropertyType == typeof(decimal) || pinfo.PropertyType == typeof(decimal?))
                    {
                        try
                        {
                            val = decimal.Parse(xx);
                        }
                        catch (Exception)
                        {
                            val = null;
                        }
                    }
                }
                else
                {
                    // Non-string input: a long headed for an int property is narrowed, and values
                    // above Int32.MaxValue throw NotSupportedException. Any other mismatch is
                    // passed on, and PropertyInfo.SetValue rejects types it cannot assign.
                    if (pinfo.PropertyType == typeof(int) || pinfo.PropertyType == typeof(int?))
                    {
                        if (val is Int64)
                        {
                            long fw = (long)val;
                            if (fw > Int32.MaxValue)
                            {
                                throw new NotSupportedException("Long to int conversion failed because the long is too big.");
                            }
                            val = (int)fw;
                        }
                    }

					if (pinfo.PropertyType == typeof(string))
					{
						// Any non-null, non-string value bound for a string property is stored as
						// its ToString() text.
						if (val != null && !(val is string))
						{
                            val = val.ToString();
						}
					}
                }

                pinfo.SetValue(obj, val);
            } else
            {
                // Names that are not real properties fall back to the object's own generic
                // property store, and the value is handed over unconverted.
                ICustomGenericProperties genericable = obj as ICustomGenericProperties;
                if (genericable != null)
                {
                    genericable.SetGenericValue(propname, val);
                }
                else
                {
                    throw new Exception("Invalid property: " + propname);
                }
            }

            return;
        }

        /// <summary>
        /// Looks only at runtime reflection properties, so it can return false for a name that
        /// GetPropertyGeneric still resolves through ICustomGenericProperties. A null obj throws.
        /// </summary>
        public static bool HasPropertyGeneric(this object obj, string propname)
        {
            PropertyInfo pinfo = obj.GetType().GetRuntimeProperty(propname);
            return (pinfo != null);
        }

        /// <summary>
        /// Tries the runtime property first, then ICustomGenericProperties. An unknown name yields
        /// an empty string, not null, which GetPropertyAsString and path lookups then carry
        /// forward.
        /// </summary>
        public static object GetPropertyGeneric(this object obj, string propname)
		{
			PropertyInfo pinfo = obj.GetType().GetRuntimeProperty(propname);
			if (pinfo != null)
			{
				return pinfo.GetValue(obj);
			} else {
                ICustomGenericProperties genericable = obj as ICustomGenericProperties;
                if (genericable != null)
                {
                    return genericable.GetGenericValue(propname);
                }
            }
            return "";
		}

        /// <summary>
        /// Splits a dotted key path such as "Building.Name" and resolves it one segment at a time
        /// from obj. A null keypath throws.
        /// </summary>
        public static object GetPropertyPathGeneric(this object obj, string keypath)
        {
            string[] path_components = keypath.Split('.');
            return GetPropertyPathGenericInternal(obj, path_components, 0);
        }

        /// <summary>
        /// Null obj or a null resolved value gives null; anything else is returned as its
        /// ToString() text.
        /// </summary>
        public static string GetPropertyPathGenericAsString(this object obj, string keypath)
        {
            if (obj == null)
            {
                    return null;
            }

            object value = GetPropertyPathGeneric(obj, keypath);

            if(value == null)
            {
                return null;
            }

            return value.ToString();
          
        }

        /// <summary>
        /// Recursive step: a null object ends the walk with null, and running out of segments
        /// returns the current object.
        /// </summary>
        static object GetPropertyPathGenericInternal(object obj, string[] keypath_components, int comp_idx)
        {
            if (obj == null) return null;
            if (comp_idx >= keypath_components.Length) return obj;
            String kpcpnt = keypath_components[comp_idx];
            int new_comp_idx = comp_idx + 1;
            // Empty segments and "@%" are skipped, so "Building..Name" resolves like
            // "Building.Name".
            if (kpcpnt == "@%" || kpcpnt == "") {
                return GetPropertyPathGenericInternal(obj, keypath_components, new_comp_idx);
            }
            // When the current object is a sequence of reference objects, the same segment is
            // applied to each element and the results are flattened. For example, "Rooms.Number"
            // on an object whose Rooms is a list yields one flat list of room numbers. A string is
            // not IEnumerable<object>, so it is read as a single object.
            if (obj is IEnumerable<object> lst) {
                return (lst.Select(tmpobj => GetPropertyPathGenericInternal(tmpobj, keypath_components, comp_idx))).CollapseList();
            } else {
                return GetPropertyPathGenericInternal(obj.GetPropertyGeneric(kpcpnt), keypath_components, new_comp_idx);
            }
        }

        /// <summary>
        /// Flattens nested sequences depth-first into one shared accumulator list that the
        /// recursion passes down. For example, [1, [2, [3]], 4] becomes [1, 2, 3, 4].
        /// </summary>
        public static IEnumerable<T> CollapseList<T>(this IEnumerable<T> origlist, List<T> lst = null)
        {
            if (lst == null)
            {
                lst = new List<T>();
            }
            foreach ( var x in origlist)
            {
                if( x is IEnumerable<T> idk)
                {
                    CollapseList(idk, lst);
                } else
                {
                    lst.Add(x);
                }
            }
            return lst;
        }

        /// <summary>
        /// Converts the string according to the target property's type, then writes it through
        /// SetPropertyGeneric. That method applies its non-string rules to the converted value.
        /// Names without a runtime property go to ICustomGenericProperties as the raw string or
        /// throw "Invalid property". A null obj throws from GetType.
        /// </summary>
        public static void SetPropertyFromString(this object obj, string propname, string val)
        {
            object otherval = val;
            PropertyInfo pinfo = obj.GetType().GetRuntimeProperty(propname);
            if (pinfo == null)
            {
                ICustomGenericProperties genericable = obj as ICustomGenericProperties;
                if (genericable != null)
                {
                    genericable.SetGenericValue(propname, val);
                    return;
                }
                throw new Exception("Invalid property: " + propname);
            }
            Type pt = pinfo.PropertyType;

            if (pt == typeof(double) || pt == typeof(double?))
            {
                try
                {
                    otherval = double.Parse(val);
                }
                catch (Exception)
                {
                    otherval = null;
                }
            }

            // Only non-nullable int is parsed here. An int? property receives the original string,
            // and SetPropertyGeneric parses it instead.
            if (pt == typeof(int))
            {
                try
                {
                    otherval = int.Parse(val);
                }
                catch (Exception)
                {
                    otherval = null;
                }
            }

            if (pt == typeof(long) || pt == typeof(long?))
            {
                // Blank input clears a long or long? property directly, without trying to parse
                // it.
                if (String.IsNullOrWhiteSpace(val))
                {
                    otherval = null;
                } else {
                    try
                    {
                        otherval = long.Parse(val);
                    }
                    catch (Exception)
                    {
                        otherval = null;
                    }
                }
            }

            if (pt == typeof(decimal) || pt == typeof(decimal?))
            {
                try
                {
                    otherval = decimal.Parse(val);
                }
                catch (Exception)
                {
                    otherval = null;
                }
            }

            obj.SetPropertyGeneric(propname, otherval);
        }

        /// <summary>
        /// Null stays null and everything else becomes ToString() text. Because GetPropertyGeneric
        /// returns an empty string for unknown names, so does this method.
        /// </summary>
        public static String GetPropertyAsString(this object obj, string propname)
        {
            object tmpobj = obj.GetPropertyGeneric(propname);
            if (tmpobj == null)
            {
                return null;
            }
            return tmpobj.ToString();
        }

        /// <summary>
        /// Same as GetPropertyAsString, but the value is read through a dotted key path.
        /// </summary>
        public static String GetPropertyPathAsString(this object obj, string propname)
        {
            object tmpobj = obj.GetPropertyPathGeneric(propname);
            if (tmpobj == null)
            {
                return null;
            }
            return tmpobj.ToString();
        }

        /// <summary>
        /// Binds the property to the binding context's "Myself" path and computes the shown value
        /// by passing that object to func. It receives null when the object is not IMyselfable.
        /// ConvertBack throws, so the binding suits properties that are only written from the
        /// source side.
        /// </summary>
        public static void SetDynamicBinding<V>(this BindableObject b, BindableProperty p, Func<IMyselfable, V> func) {
            var converter = new MIVATIXLambdaMagicConverter<IMyselfable, V> { Lambda = func };
            b.SetBinding(p, "Myself", BindingMode.Default, converter);
        }

        public static Assembly ApplicationAssembly { get; set; }
        /// <summary>
        /// Loads the assembly by name on every read; nothing is cached here.
        /// </summary>
        public static Assembly EvriDorAssembly
        {
            get
            {
                return GetAssemblyByName("EvriDor");
            }
        }


        public static Assembly GetAssemblyByName(String nm)
        {
            return Assembly.Load(new AssemblyName(nm));
        }

        static string applicationAssemblyName;
        /// <summary>
        /// Each assignment also appends the name to AssemblyTypeSearchPath and loads that assembly,
        /// so setting it twice adds the name twice. Assembly.Load throws if no assembly of that
        /// name can be found.
        /// </summary>
        public static string ApplicationAssemblyName {
            get{
                return applicationAssemblyName;
            }
            set {
                applicationAssemblyName = value;
                MIVATIXUtility.AssemblyTypeSearchPath.Add(applicationAssemblyName);
                ApplicationAssembly = MIVATIXUtility.GetAssemblyByName(applicationAssemblyName);
            }
        }

        /// <summary>
        /// Case-insensitive comparison of ApplicationAssemblyName against one fixed application
        /// name. It throws while ApplicationAssemblyName is still null.
        /// </summary>
        public static bool IsRPGo {
            get{
                return ApplicationAssemblyName.ToLower().Equals("riskpartner");

            }
        }

        /// <summary>
        /// Same check as IsRPGo, against a different fixed application name. The alert in
        /// ShowMessageIfApiErrorResult depends on it.
        /// </summary>
        public static bool IsMGo{
            get{
                return ApplicationAssemblyName.ToLower().Equals("pelrodex");
            }
        }

        /// <summary>
        /// Tries the bare name first, then "Name, Assembly" for each assembly in
        /// AssemblyTypeSearchPath, in list order. So a name found in EvriDor wins over the same
        /// name in the application assembly.
        /// </summary>
        public static Type GetType(String typename)
        {
            // Type.GetType with a bare name searches only the calling assembly and the core
            // library, and it returns null instead of throwing. Unresolvable names therefore end
            // in a null result.
            Type t = Type.GetType(typename);
            if( t != null ) {
                return t;
            }

            foreach (string nm in MIVATIXUtility.AssemblyTypeSearchPath)
            {
                string qualifiedName = typename + ", " + nm;
                t = Type.GetType(qualifiedName);
                if (t != null){
                    return t;
                }
            }

            return null;
        }

        /// <summary>
        /// One loaded assembly for each search-path entry, in the same order. Duplicate entries
        /// load the same assembly twice.
        /// </summary>
        public static List<Assembly> GetAssemblies()
        {
			List<Assembly> a = new List<Assembly>();
			foreach (string nm in MIVATIXUtility.AssemblyTypeSearchPath)
			{
				a.Add(GetAssemblyByName(nm));
			}
            return a;
        }

        /// <summary>
        /// A lazy iterator: no assembly is loaded or scanned until the caller starts enumerating.
        /// GetTypes is called through reflection, and every type that carries attr is yielded,
        /// assembly by assembly.
        /// </summary>
        public static IEnumerable<Type> GetTypesWithAttribute(Type attr)
        {
            foreach( var ass in GetAssemblies() ) {
                MethodInfo gettypes = ass.GetType().GetRuntimeMethod("GetTypes", new Type[] { });
                var o = gettypes.Invoke(ass, new object[] { });
                Type[] o2 = o as Type[];

                foreach (var tt in o2)
                {
                    var bt = tt.GetTypeInfo().GetCustomAttribute(attr);
                    if (bt != null)
                    {
                        yield return tt;
                    }
                }
            }
        }



        /// <summary>
        /// When several keys share one value, the first key in enumeration order wins. For example,
        /// {a:1, b:1, c:2} becomes {1:a, 2:c}. A null value throws, because it would become a
        /// dictionary key.
        /// </summary>
        public static Dictionary<V, K> CreateInverseDictionary<K, V>(this Dictionary<K, V> original)
        {
            Dictionary<V, K> ret = new Dictionary<V, K>();
            foreach (var ent in original)
            {
                if (!ret.ContainsKey(ent.Value)) // skip double values
                {
                    ret.Add(ent.Value, ent.Key);
                }
            }
            return ret;
        }

        /// <summary>
        /// A null source does nothing. With overwrite, an existing key is removed before it is
        /// added again. Combined with skipnulls, a null source value therefore deletes the entry:
        /// target {x:1} with source {x:null} ends as {}.
        /// </summary>
        public static void AddAllEntries<K, V>(this Dictionary<K, V> target, Dictionary<K, V> source, bool overwrite = true, bool skipnulls = false)
        {
            if (source == null)
            {
                return;
            }

            foreach (var ent in source)
            {
                if (target.ContainsKey(ent.Key))
                {
                    if (!overwrite)
                    {
                        continue;
                    }
                    target.Remove(ent.Key);
                }
                if (!skipnulls || ent.Value != null)
                {
                    target.Add(ent.Key, ent.Value);
                }
            }
        }



        /// <summary>
        /// Uses the assembly that defines resolving_type as the resource source.
        /// </summary>
        public static String GetFilePathForResource(String resource, Type resolving_type)
        {
            return GetFilePathForResource(resource, resolving_type.GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Copies an embedded resource to a cache file once and returns that path. Later calls see
        /// the file and return at once without comparing content, so an updated resource is not
        /// recopied while the cached file exists.
        /// </summary>
        public static String GetFilePathForResource(String resource, Assembly source_assembly = null)
        {

            // use default type for resolution if possible
            if (source_assembly == null)
            {
                // Without an explicit assembly, GetCallingAssembly is looked up by reflection.
                // Where the runtime does not expose it, the method gives up and returns null.
                MethodInfo mmm = typeof(Assembly).GetTypeInfo().GetDeclaredMethod("GetCallingAssembly");

                if (mmm != null)
                {
                    source_assembly = (Assembly)mmm.Invoke(null, new Object[] { });
                }
                else
                {
                    return null;
                }
            }

           
			string path = PlatformHandler.GetCachePath("ResourceFiles", resource);

			if (!PlatformHandler.FileExists(path))
            {
                using (StreamWriter sw = PlatformHandler.FileOpenForWriting(path))
                {
                    // The resource name must match the manifest name exactly.
                    using (Stream stream = source_assembly.GetManifestResourceStream(resource))
                    {
                        int bufferSize = 4000;
                        byte[] bytes = new byte[bufferSize];
                        // Copies in 4000-byte chunks until the stream's reported Length has been
                        // read. The bytes go to sw.BaseStream directly, so the writer's text
                        // encoding never touches them.
                        long count = stream.Length;

                        while (count > 0)
                        {
                            int bytesRead = stream.Read(bytes, 0, bufferSize);
                            count -= bytesRead;
                            sw.BaseStream.Write(bytes, 0, bytesRead);

                        }
                    }
                }

            }

            return path;
        }


		/// <summary>
		/// Polls f every periodicity milliseconds on a thread-pool thread, so f must not touch UI
		/// objects. A maxtime of 0 means waiting forever. With the defaults, f is checked 500
		/// times, at 0, 10, ..., 4990 ms. On timeout the method returns normally unless
		/// throw_exception_on_timeout is set, so plain callers cannot tell success from timeout.
		/// </summary>
		public static async Task WaitForAsync(Func<bool> f, int periodicity = 10, int maxtime = 5000, bool throw_exception_on_timeout = false)
		{
			await Task.Run(async () =>
			{
				int time = 0;
				do
				{
					if (f.Invoke())
					{
						return;
					}

					await Task.Delay(periodicity);
                    time += periodicity;

				} while (maxtime == 0 || time < maxtime);

                if (throw_exception_on_timeout) {
                    throw new TimeoutException("Time exceeded");
                }
			});
		}

		/// <summary>
		/// Asks the user at most once per call and only when the permission is not yet granted,
		/// then reads the status again. Any status other than Granted, such as denied or
		/// restricted, gives false.
		/// </summary>
		public static async Task<bool> HavePermission(Permission permission)
		{
			PermissionStatus cpl = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
			if (cpl != PermissionStatus.Granted)
			{
				await CrossPermissions.Current.RequestPermissionsAsync(new Plugin.Permissions.Abstractions.Permission[] { permission });
				cpl = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
			}

			if (cpl != PermissionStatus.Granted)
			{
				return false;
			}

            return true;
		}

        /// <summary>
        /// Fire-and-forget: the caller gets no task to await or cancel, and the action runs on the
        /// UI thread after roughly the given delay.
        /// </summary>
        public static void RunOnMainThreadAfterDelay(int time_delay_millis, Action a) {
            Task.Run(async() => {
               await Task.Delay(time_delay_millis);
              Device.BeginInvokeOnMainThread(a);

          });
      }

		/// <summary>
		/// The optional entry loses focus before the dialer is opened. The number is appended to
		/// "tel:" as given, without escaping.
		/// </summary>
		public static void CallPhoneNumber(string number, MIVATIXEntry ent = null)
		{
			if (ent != null)
			{
                ent.UnfocusEvriDor();
			}
			Device.OpenUri(new Uri("tel:" + number));
		}

        public async static Task PerformScan(Entry ent)
        {
            ZXingScannerPage scanPage;

            // A EvriDor focusable parent unfocuses through its own method, and a plain Entry uses
            // the standard one.
            if (ent.Parent is ITMAFocusableControl fc)
            {
                fc.UnfocusEvriDor();
            }
            else
            {
                ent.Unfocus();
            }

            bool bl = await HavePermission(Permission.Camera);
            if (!bl)
            {
                return;
            }

            // Each result stops scanning first, so further frames do not deliver more results.
            // Then the page is popped and the text is written on the UI thread, because the
            // scanner raises results off the main thread.
            scanPage = new ZXingScannerPage();
            scanPage.OnScanResult += (result) =>
            {
                scanPage.IsScanning = false;
                Device.BeginInvokeOnMainThread(() =>
                    {
                        ent.Navigation.PopAsync();
                        ent.Text = result.Text;
                    });
            };
            // The method returns once the scanner page is shown, not when a code has been read;
            // the entry text is filled later by the handler.
            await ent.Navigation.PushAsync(scanPage);

            return;
        }

        /// <summary>
        /// Builds midnight of the same calendar date. This DateTime constructor produces Kind
        /// Unspecified, whatever the input's Kind was.
        /// </summary>
        public static DateTime StartOfDay(this DateTime d)
        {
            return new DateTime(d.Year, d.Month, d.Day, 0, 0, 0);
        }

        /// <summary>
        /// Only builds the map page; the caller must push it. Both coordinates together take
        /// priority over the address. Without them, the address is geocoded and the first position
        /// is used. Null comes back when location permission is refused, when there are no
        /// coordinates and the address is blank, or when geocoding finds nothing.
        /// </summary>
        public async static Task<MIVATIXMapPage> ShowOnMap(string title, double? lat = null, double? lon = null, string address = null)
        {
            bool bl = await HavePermission(Permission.Location);
            if (!bl)
            {
                return null;
            }

            MIVATIXMapPage mapPage = new MIVATIXMapPage();

            mapPage.Title = title;

            if (lat != null && lon != null)
            {
                mapPage.Lat = (double)lat;
                mapPage.Lon = (double)lon;
                mapPage.Address = address ?? "";
                return mapPage;
            }
            else
            {
                if (String.IsNullOrWhiteSpace(address))
                {
                    return null;
                }

                Geocoder geoCoder = new Geocoder();
                var approximateLocations = await geoCoder.GetPositionsForAddressAsync(address);

                if (approximateLocations.Any())
                {
                    Position position = approximateLocations.FirstOrDefault();
                    mapPage.Lat = position.Latitude;
                    mapPage.Lon = position.Longitude;
                    mapPage.Address = address;
                    return mapPage;
                }
            }

            return null;
        }

        /// <summary>
        /// Turns a JSON object into nested Dictionary&lt;string, object&gt; and List&lt;object&gt;
        /// values, with no Json.NET container types left. The JSON literal null gives null, and a
        /// top-level array cannot be read into the dictionary.
        /// </summary>
        public static IDictionary<string, object> DeserializeGenericJson(string data)
        {
            var json = JsonConvert.DeserializeObject<Dictionary<string, object>>(data);
            if (json == null)
            {
                return null;
            }
            return DeserializeData(json);

        }

        static IDictionary<string, object> DeserializeData(JObject data) {
            return DeserializeData(data.ToObject<Dictionary<string, object>>());
        }

        static IDictionary<string, object> DeserializeData(IDictionary<string, object> data) {
            // The keys are copied first because entries are replaced during the loop, and
            // assigning into a dictionary while enumerating its live key collection can throw
            // InvalidOperationException.
            foreach (var key in data.Keys.ToArray())
            {
                var val = data[key];
                if (val is JObject) { data[key] = DeserializeData(val as JObject); };
                if (val is JArray) { data[key] = DeserializeData(val as JArray); };
            }

            return data;
        }
        static IList<object> DeserializeData(JArray data) {
            // Arrays are converted to List<object>, and their nested objects and arrays are
            // replaced in place by index.
            var lst = data.ToObject<List<object>>();
            for (int i = 0; i < lst.Count; i++) {
                var val = lst[i];
                if (val is JObject) { lst[i] = DeserializeData(val as JObject); };
                if (val is JArray) { lst[i] = DeserializeData(val as JArray); };
            }
            return lst;
        }

        /// <summary>
        /// Walks from the element up through its parents and returns the first non-blank ScreenName
        /// it finds, or null when no ancestor supplies one.
        /// </summary>
        public static string GetScreenName(this Xamarin.Forms.Element v)
        {
            Element p = v;
            while (p != null)
            {
                if (p is ITMAUsesLangstring ss)
                {
                    String scrn = ss.ScreenName;
                    if (!String.IsNullOrWhiteSpace(scrn))
                    {
                        return scrn;
                    }
                }

                p = p.Parent;
            }
            return null;
        }

        /// <summary>
        /// Only a null ScreenName falls back to the ancestors; a blank one is used as it is. No
        /// langstring is assigned unless both a screen name and a ControlName are known.
        /// </summary>
        public static void SetLangstringOnObject(this ITMAUsesLangstring obj)
        {
            String val = obj.ScreenName;
            if (val == null)
            {
                if (obj is Xamarin.Forms.Element oe)
                {
                    val = oe.GetScreenName();
                }
            }

            if (val != null && obj.ControlName != null)
            {
                obj.Langstring = MIVATIXUtility.GetLangstring(val, obj.ControlName);
            }
        }

        /// <summary>
        /// Resolves the screen name the same way as SetLangstringOnObject. When either name is
        /// missing, the lookup is skipped and thedefault comes back.
        /// </summary>
        public static string Translate(ITMAUsesLangstring obj, string thedefault = null)
		{
            String scrn_name = obj.ScreenName;
            if (scrn_name == null)
            {
                if (obj is Element l)
                {
                    scrn_name = l.GetScreenName();
                }
            }
            return MIVATIXUtility.Translate(scrn_name, obj.ControlName, thedefault);
		}

        /// <summary>
        /// Uses only the last dotted segment. For example, "EvriDor.DataModel.MIVATIXLangstring" is
        /// looked up as "iPadSystemMessages/ClassNameMIVATIXLangstring", with the full input as the
        /// fallback. A blank last segment, as in "Foo.", returns the input unchanged.
        /// </summary>
        public static string TranslateClassName(string cls)
		{
            string[] arr = cls.Split('.');
            string clsnm = arr.LastOrDefault();
            if (!String.IsNullOrWhiteSpace(clsnm))
            {
                return MIVATIXUtility.Translate("iPadSystemMessages", "ClassName" + clsnm, cls);
            }
            return cls;
        }

        public static string Translate(string screen, string control, string thedefault)
        {
            if (screen == null || control == null)
            {
                return thedefault;
            }
            // Keys in the langstring table always take the form "screen/control".
            return MIVATIXUtility.Translate(screen + "/" + control, thedefault);
        }

        /// <summary>
        /// A missing record or an empty text falls back to thedefault. Otherwise, literal
        /// backslash-n pairs stored in the text become real line breaks.
        /// </summary>
        public static string Translate(string str, string thedefault)
        {
            MIVATIXLangstring ls = GetLangstring(str);
            if (ls == null)
            {
                return thedefault;
            }


            String lstr = ls.Langstring;
            if (lstr == null || lstr == "")
            {
                return thedefault;
            }


			lstr = lstr.Replace("\\n", "\n");

			return lstr;
        }

        public static MIVATIXLangstring GetLangstring(string screen, string controlname) {
            if (screen == null || controlname == null) {
                return null;
            }
            return MIVATIXUtility.GetLangstring(screen + "/" + controlname);
        }

        /// <summary>
        /// Returns null until LoadLangstrings has built the table. For keys that are absent, the
        /// result depends on the NullSafeDict indexer.
        /// </summary>
        public static MIVATIXLangstring GetLangstring(string controlname_full) {
            if (controlname_full == null)
            {
                return null;
            }
            if (langstrings == null)
            {
                return null;
            }
            return langstrings[controlname_full];
        }


        static NullSafeDict<string, MIVATIXLangstring> langstrings;
        /// <summary>
        /// Replaces the whole table with a new dictionary built from the loaded records. Records
        /// missing a ScreenName or ControlName are skipped.
        /// </summary>
        public static async Task LoadLangstrings(string langnum, bool forcereload = false) 
        {
            var cs = await MIVATIXLangstring.LoadStrings(langnum, forcereload);

            langstrings = new NullSafeDict<string, MIVATIXLangstring>();

            foreach (var c in cs)
            {
                if (c.ScreenName != null && c.ControlName != null)
                {
                    string crn = c.ScreenName + "/" + c.ControlName;

                    // The first record for a key wins, so duplicates later in the list are
                    // ignored.
                    if (!langstrings.ContainsKey(crn))
                    {
                        langstrings.Add(crn, c);
                    }
                    // A RelatedControl registers the same record under a second key, but only if
                    // that key is still free. Record order therefore decides which record an alias
                    // points to.
                    if (!String.IsNullOrWhiteSpace(c.RelatedControl))
                    {
                        string rc = c.ScreenName + "/" + c.RelatedControl;
                        if (!langstrings.ContainsKey(rc))
                        {
                            langstrings.Add(rc, c);
                        }
                    }

                }
            }

        }
        /// <summary>
        /// The element must implement ITMAUsesLangstring, because the cast result is dereferenced.
        /// Null is returned when either part of "screen/control" is missing.
        /// </summary>
        public static string GetFullControlName(Element val) {
            string sns = MIVATIXUtility.GetScreenName(val);

            string cns = (val as ITMAUsesLangstring).ControlName;
            if (sns == null || cns == null)
            {
                return null;
            }
            return sns + "/" + cns;

        }

		/// <summary>
		/// Reads the shared local database only. It returns the first row for the screen name, or
		/// null when there is none.
		/// </summary>
		public static MIVATIXMenuAccess MenuAccessForScreenName(string screenName)
		{
			var dict = new Dictionary<string, object>() {
					{ "ScreenName", screenName }
			};
			var lst = SharedDbConnection.QueryForRecords<MIVATIXMenuAccess>(dict);
			return lst.FirstOrDefault();
		}


        /// <summary>
        /// Each title is translated again on every read, so it follows the latest LoadLangstrings
        /// result and falls back to the English default while no langstring matches.
        /// </summary>
        public static string DONE_BUTTON_TITLE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemButtons", "btnDone", "Done");
            } 
        }
        public static string SAVE_BUTTON_TITLE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemButtons", "btnSave", "Save");
            } 
        }
        public static string YES_BUTTON_TITLE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemButtons", "btnYes", "Yes");
            } 
        }
        public static string NO_BUTTON_TITLE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemButtons", "btnNo", "No");
            } 
        }
        public static string OK_BUTTON_TITLE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemButtons", "btnOK", "OK");
            } 
        }
        public static string CANCEL_BUTTON_TITLE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemButtons", "btnCancel", "Cancel");
            } 
        }
        public static string SEND_BUTTON_TITLE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemButtons", "btnSend", "Send");
            } 
        }
        public static string REFRESH_BUTTON_TITLE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemButtons", "btnRefresh", "Refresh");
            } 
        }
        public static string NEW_RECORD_MESSAGE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemMessages", "msgNewrecord", "New Record");
            } 
        }
        public static string LOADING_MESSAGE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemMessages", "lblLoading", "Loading");
            } 
        }
        public static string ERROR_TITLE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemMessages", "titleError", "Error");
            } 
        }
        public static string ERROR_SAVING_TITLE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemMessages", "msgErrorSaving", "Error Saving");
            } 
        }
        public static string CONTINUE_BUTTON_TITLE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemMessages", "lblContinue", "Continue");
            } 
        }
        public static string CONFIRM_LABEL { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemMessages", "lblConfirm", "Confirm");
            } 
        }
        public static string REFRESHING_LABEL { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemMessages", "lblRefreshing", "Refreshing");
            } 
        }
        public static string YES_LABEL { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemMessages", "lblYes", "Yes");
            } 
        }
        public static string NO_LABEL { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemMessages", "lblNo", "No");
            } 
        }
        public static string DONE_TITLE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemMessages", "titleDone", "Done");
            } 
        }
        public static string INFO_TITLE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemMessages", "titleInfo", "Info");
            } 
        }
        public static string MISSING_REQUIRED_DATA_MESSAGE { 
            get{ 
                return MIVATIXUtility.Translate("iPadSystemMessages", "msgMissingRequiredData", "Missing required data. See Status for details.");
            } 
        }

		/// <summary>
		/// A null response counts as an error. A missing "status" key becomes an empty string, so
		/// only a literal "error" status is reported. For example, {"status":"ok"} gives false.
		/// </summary>
		public static bool IsErrorApiResult(JObject json_data)
		{
			if (json_data == null)
			{
				return true;
			}

			string status = "" + json_data["status"];

			if (status == "error")
			{
				return true;
			}

			return false;
		}


		public static bool ShowMessageIfApiErrorResult(JObject json_data)
		{
			if (MIVATIXUtility.IsErrorApiResult(json_data))
			{
				// The server's "message" is used when present, otherwise a fixed text.
				string err = json_data?["message"]?.ToString();
				if (err == null)
				{
					err = "An unknown error has occurred";
				}

                // The alert is shown only for the pelrodex application. Other applications only
                // get the true result.
                if (IsMGo)
                {
                    MIVATIXUtility.DisplayAlert(null, MIVATIXUtility.Translate("iPadSystemMessages/titleCommunicationError", "Communication Error"), err, "OK");
                }

				return true;
			}
			return false;
		}

		/// <summary>
		/// True only for an "error" status whose "connectionError" flag is true.
		/// IsDataErrorApiResult covers the remaining error responses, so for any error response
		/// exactly one of the two is true, and a non-error response makes both false.
		/// </summary>
		public static bool IsConnectionErrorApiResult(JToken val)
		{
			string status = val["status"]?.Value<String>();
			if (status == "error")
			{
				bool? connectionError = val["connectionError"]?.Value<bool>();
				if (connectionError == true)
				{
					return true;
				}
			}
			return false;
		}

		public static bool IsDataErrorApiResult(JToken val)
		{
			string status = val["status"]?.Value<String>();
			if (status == "error")
			{
				bool? connectionError = val["connectionError"]?.Value<bool>();
				if (connectionError != true)
				{
					return true;
				}
			}
			return false;
		}

        public static bool IsNetworkReachable()
        {
            // Platforms without connectivity support are treated as always reachable.
            if (!CrossConnectivity.IsSupported)
                return true;

            return CrossConnectivity.Current.IsConnected;
        }

        /// <summary>
        /// The unreachable alert is awaited before returning, so the caller only continues after
        /// the user has dismissed it.
        /// </summary>
        public static async Task<bool> IsNetworkReachableWithMessage(Page p)
        {
            bool network_reachable = MIVATIXUtility.IsNetworkReachable();
            if (!network_reachable)
            {
                await p.DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages", "titleNetworkUnreachable", "Network Unreachable"), MIVATIXUtility.Translate("iPadSystemMessages", "msgNetworkUnreachable", "This operation is unavailable because the network is currently unreachable."), MIVATIXUtility.OK_BUTTON_TITLE);
            }

            return network_reachable;
        }


        public static Int64 UserId { get; set; }

        public static Int64 WkId { get; set; }

        public static String WkCode { get; set; }


        public static string UserLoginID { get; set; }

        public static string LanguageCode { get; set; }

        public static string UserFirstLastName { get; set; }

        public static string UserInitials { get; set; }

        public static string UserRole { get; set; }

        public static string UserInitialsRole { get; set; }

        public static string CompanyName { get; set; }

        /// <summary>
        /// The Has* flags have private setters, so only Authenticate and LoadUserdataFromProperties
        /// change them. Both convert the raw value through a 16-bit integer, and values outside
        /// that range throw OverflowException.
        /// </summary>
        public static int HasBiomed { get; private set; }

        public static int HasIT { get; private set; }

        public static int HasMaterialsMgmt { get; private set; }

        public static int HasMobileCustodial { get; private set; }

        public static int HasMobileGeneralInspection { get; private set; }

        public static int HasMobileRoomInspections { get; private set; }

        /// <summary>
        /// Posts the credentials and, on success, points MIVATIXApi at the server-supplied base URL
        /// and token, fills the session statics and persists them. A missing "status" or a status
        /// of "error" returns false before anything is changed.
        /// </summary>
        public static async Task<bool> Authenticate(string username, string pass, string company, string langnum)
        {

			JObject data = await MIVATIXApi.SharedInstance.ApiCallJsonAsync("/webservice/Mobilelogin.svc/Authenticate", "POST", null, null, new Dictionary<string, string> {
					{"username", username},
					{"password", pass},
					{"language", langnum},
					{"client", company}
				});



			JToken tmptoken;

            if (data["status"] == null) {
                return false;
            }
            var ds = data["status"] as JValue;
            if( ds.Value as string == "error") {
                return false;
            }



			// key, url, wkPk, wkCode, userPk and userName are read without checks, so a success
			// response missing any of them throws.
			var keyValue = data["key"] as JValue;
			string authToken = keyValue.Value as string;

			string url = (data["url"] as JValue).Value as string;
            MIVATIXApi.SharedInstance.ApiBase = url;
			MIVATIXApi.SharedInstance.AuthToken = authToken;

            // Convert.ToInt64 accepts the id whether the JSON carries it as a number or as a
            // numeric string.
            WkId = Convert.ToInt64((data["wkPk"] as JValue).Value);
            WkCode = (data["wkCode"] as JValue).Value as String;
            UserLoginID = username;
            UserId = Convert.ToInt64((data["userPk"] as JValue).Value);
            UserFirstLastName = (data["userName"] as JValue).Value as string;
            LanguageCode = langnum;
			CompanyName = company;

            // Optional fields are applied only when present as JSON values. If one is absent, the
            // value from an earlier session stays in memory and is saved again.
            var vmsg = data["version"] as JValue;
            if (vmsg != null)
            {
                ApiVersion = vmsg.Value as String;
            }

            tmptoken = data["userInitials"];
            if( tmptoken is JValue) {
                UserInitials = (tmptoken as JValue).Value as String;
            }

            tmptoken = data["userRole"];
			if (tmptoken is JValue)
			{
				UserRole = (tmptoken as JValue).Value as String;
			}

			tmptoken = data["userInitialsRole"];
			if (tmptoken is JValue)
			{
				UserInitialsRole = (tmptoken as JValue).Value as String;
			}

			tmptoken = data["hasBiomed"];
			if (tmptoken is JValue)
			{
                HasBiomed = Convert.ToInt16((tmptoken as JValue).Value);
			}
            tmptoken = data["hasIT"];
            if (tmptoken is JValue)
            {
                HasIT = Convert.ToInt16((tmptoken as JValue).Value);
            }
			tmptoken = data["hasMaterialsMgmt"];
			if (tmptoken is JValue)
			{
                HasMaterialsMgmt = Convert.ToInt16((tmptoken as JValue).Value);
			}
			tmptoken = data["hasMobileCustodial"];
			if (tmptoken is JValue)
			{
                HasMobileCustodial = Convert.ToInt16((tmptoken as JValue).Value);
			}
			tmptoken = data["hasMobileGeneralInspection"];
			if (tmptoken is JValue)
			{
                HasMobileGeneralInspection = Convert.ToInt16((tmptoken as JValue).Value);
			}
			tmptoken = data["hasMobileRoomInspections"];
			if (tmptoken is JValue)
			{
                HasMobileRoomInspections = Convert.ToInt16((tmptoken as JValue).Value);
			}

			// Persisting last means Properties is updated only after all fields have been read
			// successfully.
			SaveUserdataToProperties();

            return true;
        }

        public static String ApiVersion { get; set; }

        /// <summary>
        /// Null ApiVersion compares as "0.0.0", so IsRefresh is false until a version is known.
        /// </summary>
        public static bool IsRefresh {
            get{ 
                return ApiVersionAtLeast("7.0.0");
            }
        }

		/// <summary>
		/// Accepts "&lt;=x", "&gt;=x", "&lt;x", "&gt;x", an inclusive range "a-b", or an exact
		/// version. The two-character operators are tested first so that "&lt;=" is not read as
		/// "&lt;". Null and empty are handled up front because Substring(0, 1) would throw on "".
		/// For example, with ApiVersion 6.2.0, "&lt;6.2" is false, "&gt;=6.0" is true and "5.0-6.5"
		/// is true.
		/// </summary>
		private static bool MatchesSingleVersionSpecification(string vstr)
		{
            if (vstr == null) {
                return true;
            }
            if (vstr == "") {
                return true;
            }

			var sub2 = vstr.Length >= 2 ? vstr.Substring(0, 2) : vstr;
			var sub1 = vstr.Substring(0, 1);
			var post2 = vstr.Length >= 2 ? vstr.Substring(2) : "";
			var post1 = vstr.Substring(1);

			if (sub2 == "<=")
			{
				return ApiVersionAtMost(post2);
			}
			if (sub2 == ">=")
			{
				return ApiVersionAtLeast(post2);
			}
			if (sub1 == "<")
			{
				return !ApiVersionAtLeast(post1);
			}
			if (sub1 == ">")
			{
				return !ApiVersionAtMost(post1);
			}
			if (vstr.Contains("-"))
			{
				string[] arr = vstr.Split('-');

				return ApiVersionAtLeast(arr[0]) && ApiVersionAtMost(arr[1]);
			}

			// No text is trimmed, so a part such as " >=7.0" hides its operator and then fails to
			// parse as a number.
			return ApiVersionCompareTo(vstr) == 0;
		}

		/// <summary>
		/// A comma-separated list of single specs that passes if any part matches. Null, empty or
		/// exactly the application assembly name always pass. For example, with ApiVersion 7.1.0,
		/// "6.0-6.9,&gt;=8.0" fails.
		/// </summary>
		public static bool MatchesVersionSpecification(string val)
		{
            if (val == null)
            {
                return true;
            }
            if (val == "")
            {
                return true;
            }

            if (val == MIVATIXUtility.ApplicationAssemblyName)
            {
                return true;
            }

            string[] alls = val.Split(',');

            foreach (var str in alls)
            {
                if (MIVATIXUtility.MatchesSingleVersionSpecification(str))
                {
                    return true;
                }
            }

            return false;
		}

        public static int ApiVersionCompareTo(string vstr)
        {
            return VersionNumberCompare(ApiVersion == null ? "0.0.0" : ApiVersion, vstr);
        }

        /// <summary>
        /// Compares numerically component by component and treats missing components as 0. So "7"
        /// equals "7.0.0" and "7.10" is greater than "7.9". A component that is not an integer
        /// makes int.Parse throw FormatException.
        /// </summary>
        public static int VersionNumberCompare(string v1, string v2)
        {
            string[] arr1 = v1.Split('.');
            string[] arr2 = v2.Split('.');

            int mx = Math.Max(arr1.Count(), arr2.Count());

            for (int i = 0; i < mx; i++)
            {
                int x1 = 0;
                int x2 = 0;

                if (i < arr1.Count())
                {
                    x1 = int.Parse(arr1[i]);
                }

                if (i < arr2.Count())
                {
                    x2 = int.Parse(arr2[i]);
                }

                if (x1 > x2)
                {
                    return 1;
                }
                if (x2 > x1)
                {
                    return -1;
                }
            }

            return 0;
        }

        public static bool ApiVersionAtMost(string val)
        {
            return MIVATIXUtility.ApiVersionCompareTo(val) <= 0;
        }


		public static bool ApiVersionAtLeast(string val) { 
			return MIVATIXUtility.ApiVersionCompareTo(val) >= 0;
		}

		/// <summary>
		/// Only an explicit server verdict blocks login. Being offline, having no minimum version
		/// set, or getting an error response all return true.
		/// </summary>
		public async static Task<bool> RecheckApiVersion()
		{

            if (!IsNetworkReachable()) {
                return true;
            }

			if (String.IsNullOrEmpty(MinimumServerVersion))
			{
				return true;
			}

			bool validVersion = true;
			JObject val = await MIVATIXApi.SharedInstance.ApiCallJsonAsync("/CheckVersion", "GET");

			if (MIVATIXUtility.IsErrorApiResult(val))
			{
				return true;
			}

			// The response must contain ServerVersion, and the received value becomes ApiVersion
			// even when it is below the minimum.
			string vstr = val["ServerVersion"].ToString();
            if( VersionNumberCompare(vstr, MinimumServerVersion) < 0 ) {
                validVersion = false;
                // The alert is not awaited, and both checks can fail, so two alerts may be queued.
                MIVATIXUtility.DisplayAlert(null, Translate("iPadSystemMessages/titleVersionMissmatch", "Version Missmatch"), Translate("iPadSystemMessages/msgMobileTMAGOVersionMismatch5127", "Error!\nLogin is prohibited.\nThis version of MobileMIVATIX GO requires SyriVio application version 5.1.27 or greater."), OK_BUTTON_TITLE);
            }

            ApiVersion = vstr;

			var clacc = val["ClientAccepted"];
			// A missing ClientAccepted flag is treated the same as false.
			if (clacc == null || !((bool)clacc))
			{
                validVersion = false;
                MIVATIXUtility.DisplayAlert(null, Translate("iPadSystemMessages/titleVersionMissmatch", "Version Missmatch"), Translate("iPadSystemMessages/msgMobileTMAGOVersionMismatch5127", "Error!\nLogin is prohibited.\nThis version of MobileMIVATIX GO requires SyriVio application version 5.1.27 or greater."), OK_BUTTON_TITLE);
			}

            return validVersion;
		}

        /// <summary>
        /// Minimum server version checked by RecheckApiVersion. Setting it to null or empty turns
        /// that check off.
        /// </summary>
        private static string minimumServerVersion = "5.1.27";
        public static string MinimumServerVersion
        {
            get
            {
                return minimumServerVersion;
            }
            set
            {
                minimumServerVersion = value;
            }
        }


		/// <summary>
		/// Properties is an IDictionary, so an indexer assignment adds or replaces a key; the
		/// ContainsKey branches below end the same way.
		/// </summary>
		public static void SaveUserdataToProperties()
		{
			var support = Application.Current.Properties;

			support["AuthLoginApiBase"] = loginApiBase;
            support["AuthApiBase"] = MIVATIXApi.SharedInstance.ApiBase;
            support["AuthApiToken"] = MIVATIXApi.SharedInstance.AuthToken;
			support["AuthUserId"] = UserId;
			support["AuthUserLoginID"] = UserLoginID;
			support["AuthWkId"] = WkId;
			support["AuthWkCode"] = WkCode;
			support["AuthApiVersion"] = ApiVersion;
			support["AuthLanguageCode"] = LanguageCode;
			support["AuthCompanyName"] = CompanyName;
			support["AuthUserFirstLastName"] = UserFirstLastName;

			if (support.ContainsKey("AuthUserInitials"))
			{
				support["AuthUserInitials"] = UserInitials;
			}
			else {
				support.Add("AuthUserInitials", UserInitials);
			}
            if (support.ContainsKey("AuthUserRole"))
            {
                support["AuthUserRole"] = UserRole;
            }
            else
            {
                support.Add("AuthUserRole", UserRole);
            }
            if (support.ContainsKey("AuthUserInitialsRole"))
            {
                support["AuthUserInitialsRole"] = UserInitialsRole;
            }
            else
            {
                support.Add("AuthUserInitialsRole", UserInitialsRole);
            }
			if (support.ContainsKey("AuthHasBiomed"))
			{
				support["AuthHasBiomed"] = HasBiomed;
			}
			else {
				support.Add("AuthHasBiomed", HasBiomed);
			}
            if (support.ContainsKey("AuthHasIT"))
            {
                support["AuthHasIT"] = HasIT;
            }
            else
            {
                support.Add("AuthHasIT", HasIT);
            }
			if (support.ContainsKey("AuthHasMaterialsMgmt"))
			{
				support["AuthHasMaterialsMgmt"] = HasMaterialsMgmt;
			}
			else {
				support.Add("AuthHasMaterialsMgmt", HasMaterialsMgmt);
			}
			if (support.ContainsKey("AuthHasMobileCustodial"))
			{
				support["AuthHasMobileCustodial"] = HasMobileCustodial;
			}
			else {
				support.Add("AuthHasMobileCustodial", HasMobileCustodial);
			}
			if (support.ContainsKey("AuthHasMobileGeneralInspection"))
			{
				support["AuthHasMobileGeneralInspection"] = HasMobileGeneralInspection;
			}
			else {
				support.Add("AuthHasMobileGeneralInspection", HasMobileGeneralInspection);
			}
			if (support.ContainsKey("AuthHasMobileRoomInspections"))
			{
				support["AuthHasMobileRoomInspections"] = HasMobileRoomInspections;
			}
			else {
				support.Add("AuthHasMobileRoomInspections", HasMobileRoomInspections);
			}

			// The save is started but not awaited, so the method returns before the values reach
			// storage.
			Application.Current.SavePropertiesAsync();

		}

        /// <summary>
        /// Returns false, leaving the statics untouched, when no token is stored or the stored
        /// token is blank. Logout stores a blank token, so after a logout this returns false.
        /// </summary>
        public static bool LoadUserdataFromProperties()
        {
            var props = Application.Current.Properties;

            if (!props.ContainsKey("AuthApiToken"))
            {
                return false;
            }
            if (String.IsNullOrWhiteSpace(props["AuthApiToken"] as string))
            {
                return false;
            }

            // AuthUserId, AuthLoginApiBase, AuthApiBase, AuthApiVersion, AuthLanguageCode and
            // AuthCompanyName are read by indexer, which throws when the key is absent.
            // SaveUserdataToProperties writes all of them. A stored id that is not a long reads as
            // 0.
            UserId = (props["AuthUserId"] as Int64?) ?? 0;

            loginApiBase = props["AuthLoginApiBase"] as string;
            MIVATIXApi.SharedInstance.ApiBase = props["AuthApiBase"] as string;
            MIVATIXApi.SharedInstance.AuthToken = props["AuthApiToken"] as string;
            ApiVersion = props["AuthApiVersion"] as string;
            LanguageCode = props["AuthLanguageCode"] as string;
            CompanyName = props["AuthCompanyName"] as string;

            // Keys missing from older saves are seeded from the current static values, so the
            // read-back below leaves those statics as they were. The seeded entries stay in
            // Properties until the next save.
            if (!props.ContainsKey("AuthUserLoginID"))
            {
                props.Add("AuthUserLoginID", UserLoginID);
            }

            if (!props.ContainsKey("AuthUserFirstLastName"))
            {
                props.Add("AuthUserFirstLastName", UserFirstLastName);
            }

            if (!props.ContainsKey("AuthUserInitials"))
            {
                props.Add("AuthUserInitials", UserInitials);
            }

            if (!props.ContainsKey("AuthUserRole"))
            {
                props.Add("AuthUserRole", UserRole);
            }

            if (!props.ContainsKey("AuthUserInitialsRole"))
            {
                props.Add("AuthUserInitialsRole", UserInitialsRole);
            }

            UserLoginID = props["AuthUserLoginID"] as String;
            UserFirstLastName = props["AuthUserFirstLastName"] as String;
            UserInitials = props["AuthUserInitials"] as String;
            UserRole = props["AuthUserRole"] as String;
            UserInitialsRole = props["AuthUserInitialsRole"] as String;

            if (!props.ContainsKey("AuthWkId"))
			{
				props.Add("AuthWkId", WkId);
			}
			if (!props.ContainsKey("AuthWkCode"))
			{
				props.Add("AuthWkCode", WkCode);
			}

            WkId = (props["AuthWkId"] as Int64?) ?? 0;
            WkCode = props["AuthWkCode"] as String;

			if (!props.ContainsKey("AuthHasBiomed"))
			{
				props.Add("AuthHasBiomed", HasBiomed);
			}
            if (!props.ContainsKey("AuthHasIT"))
            {
                props.Add("AuthHasIT", HasIT);
            }
			if (!props.ContainsKey("AuthHasMaterialsMgmt"))
			{
				props.Add("AuthHasMaterialsMgmt", HasMaterialsMgmt);
			}
			if (!props.ContainsKey("AuthHasMobileCustodial"))
			{
				props.Add("AuthHasMobileCustodial", HasMobileCustodial);
			}
			if (!props.ContainsKey("AuthHasMobileGeneralInspection"))
			{
				props.Add("AuthHasMobileGeneralInspection", HasMobileGeneralInspection);
			}
			if (!props.ContainsKey("AuthHasMobileRoomInspections"))
			{
				props.Add("AuthHasMobileRoomInspections", HasMobileRoomInspections);
			}

			HasBiomed = Convert.ToInt16(props["AuthHasBiomed"]);
            HasIT = Convert.ToInt16(props["AuthHasIT"]);
			HasMaterialsMgmt = Convert.ToInt16(props["AuthHasMaterialsMgmt"]);
			HasMobileCustodial = Convert.ToInt16(props["AuthHasMobileCustodial"]);
			HasMobileGeneralInspection = Convert.ToInt16(props["AuthHasMobileGeneralInspection"]);
			HasMobileRoomInspections = Convert.ToInt16(props["AuthHasMobileRoomInspections"]);

			return true;
        }

        /// <summary>
        /// Blanks the token before saving, so the next LoadUserdataFromProperties returns false,
        /// and then empties every local table. The other session statics keep their values in
        /// memory.
        /// </summary>
        public static void Logout()
        {
			MIVATIXApi.SharedInstance.AuthToken = "";

			SaveUserdataToProperties();

            RemoveAllTableData();
        }

		public static Func<List<MIVATIXNavigationItem>> NavigationItemRetriever { get; set; }

		/// <summary>
		/// Every read reloads user data from Properties before calling NavigationItemRetriever, so
		/// the items reflect the saved session. The retriever must be set, or the call throws.
		/// </summary>
		public static List<MIVATIXNavigationItem> NavigationItems
		{
			get
			{
                LoadUserdataFromProperties();
				return NavigationItemRetriever();
			}
		}

        /// <summary>
        /// Installs a new NavigationPage rooted at startpage as the main page, which drops the
        /// whole previous navigation stack.
        /// </summary>
        public static void SetupMainPage(Page startpage)
        {
            Xamarin.Forms.NavigationPage navpage = new Xamarin.Forms.NavigationPage(startpage);
            Xamarin.Forms.Application.Current.MainPage = navpage;
        }

        /// <summary>
        /// Clearing and reassigning the same source makes the ListView rebuild its rows; the
        /// collection instance itself does not change.
        /// </summary>
        public static void ReloadData(this ListView l)
        {
            IEnumerable i = l.ItemsSource;
            l.ItemsSource = null;
            l.ItemsSource = i;
        }

        /// <summary>
        /// The nearest Page among the element and its ancestors, or null when there is none.
        /// </summary>
        public static Page FindContainingPage(this Element v)
        {
            return (Page) FindContainingElement(v);
        }

        /// <summary>
        /// True only when the element and every VisualElement ancestor have IsVisible set. The walk
        /// stops at the first parent that is not a VisualElement, and opacity and bounds are not
        /// considered.
        /// </summary>
        public static bool IsFullyVisible(this VisualElement v)
        {
            if (!v.IsVisible)
            {
                return false;
            }
            if (v.Parent is VisualElement ve)
            {
                return ve.IsFullyVisible();
            }
            return true;
        }

        public static T FindContainingElement<T>(this Element v) where T : class
        {
            var t = FindContainingElement(v, typeof(T));
            return t as T;
        }

        /// <summary>
        /// The element itself is tested first, so a Page passed in is returned as it is.
        /// </summary>
        public static Element FindContainingElement(this Element v, Type t = null)
        {
            if (t == null)
            {
                t = typeof(Page);
            }

            var t_info = t.GetTypeInfo();

            while (v != null)
            {
                TypeInfo val_info = v.GetType().GetTypeInfo();

                if (t_info.IsAssignableFrom(val_info))
                {
                    return v;
                }
                v = v.Parent;
            }
            return null;
        }

        public static MIVATIXBusinessObject FindBusinessObject(this View v)
        {
            Console.WriteLine("FindBusinessObject(this View v)");
            return null;
        }

        /// <summary>
        /// For each entry with a live target, the value is read from ValueFieldName and the label
        /// from LabelFieldName, and both are passed to the listener with o as sender. A blank field
        /// name, a null selection or a blank label all become null. Entries with a null target are
        /// skipped.
        /// </summary>
        public static void ProcessNotificationListeners(this object o, object selectedObject, List<MIVATIXNotificationListenerEntry> listeners)
        {
            foreach (var entry in listeners)
            {
                ITMANotificationListener listener = entry.Target;

                if (listener == null)
                {
                    continue;
                }

                object value = String.IsNullOrWhiteSpace(entry.ValueFieldName) ? null : selectedObject?.GetPropertyGeneric(entry.ValueFieldName);
                String label = String.IsNullOrWhiteSpace(entry.LabelFieldName) || String.IsNullOrWhiteSpace(selectedObject?.GetPropertyAsString(entry.LabelFieldName)) ? null : selectedObject?.GetPropertyAsString(entry.LabelFieldName).ToString();
                listener.ReceiveChangeNotification(o, selectedObject, value, label, entry);
            }
        }

        /// <summary>
        /// Pre-order walk: the callback sees the root before its children. Only ContentPage
        /// content, Layout&lt;View&gt; children, ContentView content and ScrollView content are
        /// descended into. A null Content still reaches the callback as null, so callbacks must
        /// accept null.
        /// </summary>
        public static void ComponentTreeIterate(this Element root, Action<Element> callback)
        {
            callback.Invoke(root);
            if (root is ContentPage cp)
            {
                cp.Content.ComponentTreeIterate(callback);
                return;
            }
            if (root is Layout<View> ln)
            {
                foreach (var c in ln.Children)
                {
                    c.ComponentTreeIterate(callback);
                }
            }
            if (root is ContentView cv)
            {
                cv.Content.ComponentTreeIterate(callback);
            }
            if (root is ScrollView sv)
            {
                sv.Content.ComponentTreeIterate(callback);
            }
        }

        /// <summary>
        /// Only data controls that have no container yet are claimed and added, so controls already
        /// owned by a nested container stay with it, and a second pass adds nothing new.
        /// </summary>
        public static void GatherDataComponents(ITMABusinessObjectContainer main_bo_container, View root, List<ITMADataControl> components)
        {
            root.ComponentTreeIterate((v) =>
            {
                if (v is ITMADataControl tdc)
                {
                    if (tdc.BusinessObjectContainer == null)
                    {
                        tdc.BusinessObjectContainer = main_bo_container;
                        components.Add(tdc);
                    }
                }
            });
        }

        /// <summary>
        /// Disables every enabled control in EditModeManagedControls, using IsEnabledEvriDor on
        /// focusable controls. The list must already exist, which SetupFieldsForContainer ensures.
        /// </summary>
        public static void GetNextFieldForContainer(ITMABusinessObjectContainer c)
        {
            foreach (ITMADataControl f in c.EditModeManagedControls)
            {
                if (f is VisualElement vi)
                {
                    if (vi.IsEnabled)
                    {
                        if (vi is ITMAFocusableControl hfc ) {
                            hfc.IsEnabledEvriDor = false;
                        } else {
                            vi.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Readies a container's controls in a fixed order: attach them to the container and run
        /// coordinating work, capture the edit-managed set, uninit, init with retries, run phase
        /// two, and finally disable the managed controls when the container is not in edit mode.
        /// </summary>
        public static void SetupFieldsForContainer(ITMABusinessObjectContainer c)
        {
            foreach (ITMADataControl f in c.DataControls)
            {
                if (f.BusinessObjectContainer == null)
                {
                    f.BusinessObjectContainer = c;
                }
                if (f is ITMACoordinatingControl pc)
                {
                    pc.PerformCoordinatingActivities();
                }
            }

            // The managed set is captured only on the first call, from controls that are enabled
            // at that moment and do not suppress auto-disable. Later calls keep that set even
            // after the controls have been disabled below.
            if (c.EditModeManagedControls == null)
            {
                List<ITMADataControl> foe = new List<ITMADataControl>();

                foreach (ITMADataControl mc in c.DataControls)
                {
                    if (mc.ShouldSuppressAutoDisable)
                    {
                        continue;
                    }

                    if (mc is VisualElement ve)
                    {
                        if (ve.IsEnabled)
                        {
                            foe.Add(mc);
                        }
                    }
                }

                c.EditModeManagedControls = foe;
            }

            foreach (ITMADataControl f in c.DataControls)
            {
                f.DataControlUninit();
            }

            List<ITMADataControl> pendingControls = new List<ITMADataControl>(c.DataControls);
            List<ITMADataControl> retryControls = new List<ITMADataControl>();

            // Controls whose init returns false are retried in further passes until every one
            // succeeds. For example, if A depends on B, the first pass may fail A and pass B, and
            // the second pass then passes A. A control that never succeeds keeps this loop running
            // forever.
            while (pendingControls.Count > 0)
            {
                foreach (ITMADataControl f in pendingControls)
                {
                    if (!f.DataControlInit())
                    {
                        retryControls.Add(f);
                    }
                }
                pendingControls = retryControls;
                retryControls = new List<ITMADataControl>();
            }

            foreach (ITMADataControl f in c.DataControls)
            {
                f.DataControlInitPhaseTwo();
            }

            foreach (ITMADataControl f in c.EditModeManagedControls)
            {
                if (f is VisualElement vi)
                {
                    if (vi.IsEnabled && !c.IsEditMode)
                    {
                        if (vi is ITMAFocusableControl hfc)
                        {
                            hfc.IsEnabledEvriDor = false;
                        } else
                        {
                            vi.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the control's transient errors on its business object: the old entries for its
        /// full control name are cleared, then one entry is added per message. Nothing happens when
        /// no business object is found.
        /// </summary>
        public static void SetTransientErrors<T>(T control, List<string> errors) where T : View, ITMADataControl
        {
            MIVATIXBusinessObject bo = control.FindBusinessObject();
            if (bo != null)
            {

                String ctrlnm = GetFullControlName(control);
                bo.ClearTransientError(ctrlnm);
                foreach (String strstr in errors)
                {
                    bo.SetTransientError(ctrlnm, strstr);
                }
            }
        }

		/// <summary>
		/// A back action needs confirmation only when a business object exists and reports unsaved
		/// changes.
		/// </summary>
		public static bool DefaultShouldConfirmBackAction(ITMAPageShell shell)
		{
            if ((shell.BusinessObject?.HasChanges ?? false)) {
                return true;
            }
            return false;
		}

		/// <summary>
		/// A custom back action runs first; if it returns true the page is popped, otherwise the
		/// standard handling follows. A shell that asks for confirmation pops only after OK, and a
		/// shell that is not a Page is never popped. Every other page pops directly, which requires
		/// the page to be a NavigableElement.
		/// </summary>
		public async static Task StandardBackButtonPressed(ITMACustomNavigable page)
		{
			Xamarin.Forms.NavigableElement nav_e = (page as Xamarin.Forms.NavigableElement);
            if (page.CustomBackAction != null)
            {
                var res = await page.CustomBackAction(page);

                if( res ) {
					await nav_e.Navigation.PopAsync();
                    return;
				}
            }
            if (page is ITMAPageShell cd)
            {
                if (cd.ShouldConfirmBackAction)
                {
                    if (cd is Page pged)
                    {
                        string title = Translate("iPadSystemMessages", "lblConfirm", "Confirm");
                        string msg = MIVATIXUtility.Translate("iPadSystemMessages", "msgConfirmCancelChangers", "Are you sure you want to cancel your changes?");

                        if (await pged.DisplayAlert(title, msg, MIVATIXUtility.OK_BUTTON_TITLE, MIVATIXUtility.CANCEL_BUTTON_TITLE))
                        {
                            await pged.Navigation.PopAsync();
                        }
                    }
                    return;
                } else {
					await nav_e.Navigation.PopAsync();
                }
            } else {
				await nav_e.Navigation.PopAsync();
            }
		}



		/// <summary>
		/// Starts in edit mode and lets each rule switch it off: menu access denial, a record not
		/// created on the device, a synced record (SyncStatus "0"), or a ReadOnlyIf expression
		/// evaluating to true. The shell's own rules run last and may return either value. A null
		/// MenuAccessPermissions imposes no restriction.
		/// </summary>
		public static bool DetermineEditModeForContainer(ITMAPageShell shell)
		{
			bool is_edit_mode = true;
            MIVATIXBusinessObject obj = shell.BusinessObject;

            MIVATIXMenuAccess mad = shell.MenuAccessPermissions;
            if( !(mad?.CanEditObject(obj) ?? true) ){
                is_edit_mode = false;
            }

			// Both read-only flags dereference the business object, so it must not be null when
			// either flag is set.
			if (shell.ReadOnlyUnlessOriginatedOnDevice && !obj.OriginatedOnDevice)
			{
				is_edit_mode = false;
			}

			if (shell.ReadOnlyIfSynced && obj.SyncStatus == "0")
			{
				is_edit_mode = false;
			}

			if (!String.IsNullOrWhiteSpace(shell.ReadOnlyIf))
			{
				// The expression is parsed again on every call. Only a boolean true result makes
				// the page read-only; non-boolean results are ignored.
				var val = DataModel.Expression.BooleanOperatorExpression.Parse(shell.ReadOnlyIf);
				object resval = val.EvaluateWithObject(obj);

				if (resval is bool b)
				{
                    if (b)
                    {
                        is_edit_mode = false;
                    }
				}
			}

            is_edit_mode = shell.ProcessAdditionalEditRules(is_edit_mode);

			return is_edit_mode;
		}


        /// <summary>
        /// Returns true when the control's value passes and false after recording an error. In the
        /// normal path the message is stored as a transient error on the business object and the
        /// page's status icon is refreshed.
        /// </summary>
        public static bool PerformBasicValidations(this ITMADataControl c, Page pg = null)
		{
			var langstr = c.Langstring;
            MIVATIXBusinessObject bo = c.BusinessObjectContainer.BusinessObject;

            // Without a langstring, only one application, matched by an exact, case-sensitive
            // comparison of the assembly name, runs a plain required check. Every other
            // application treats the control as valid. That branch records no transient error.
            if (langstr == null && !(MIVATIXUtility.ApplicationAssemblyName.Equals("RiskPartner"))) {
                
                return true;
            }
            if(langstr == null && MIVATIXUtility.ApplicationAssemblyName.Equals("RiskPartner")) {
                var req = c.IsRequired;
                var x = bo?.GetPropertyPathGeneric(c.FieldName);
                string rhstr = "";
                if (x != null)
                {
                    rhstr = x.ToString();
                }

                if (req && string.IsNullOrWhiteSpace(rhstr))
                {
                    return false;
                }
                else if (!string.IsNullOrWhiteSpace(rhstr))
                {
                    UpdateStatusIcon(pg);
                    return true;
                }


                return true;
            }



			// Any earlier error for this control is cleared before validating, so an error does
			// not outlive the fix that corrects it.
			string ctrlnm = langstr?.FullControlName;
            bo?.ClearTransientError(ctrlnm);


			if (!c.IsSubjectToValidations())
			{
				return true;
			}

            bool required = c.IsRequired;

            // A control that is not marked required still becomes required when
            // AlwaysRequireIfPredicate evaluates to true against the business object.
            if (c.AlwaysRequireIfPredicate != null)
            {
                if (c.AlwaysRequireIfPredicate.EvaluateWithObject(bo).Equals(true))
                {
                    required = true;
                }
            }

			if (c.FieldName == null)
			{
				return true;
			}

            object value = bo?.GetPropertyPathGeneric(c.FieldName);

			// When the bound field is empty, some control types supply a value from elsewhere: a
			// lookup field uses its label field, and an entry uses the text the user has typed.
			if (value == null || value.Equals(""))
			{
				if (c is MIVATIXMultiValueSelectField z2)
				{
					if (z2.SelectedObjects.Count > 0 && required)
					{

					}
				} else if (c is MIVATIXTextFieldLookup tfl) {
                    if (tfl.IsFreeformAllowed)
                    {
                        value = bo?.GetPropertyPathGeneric(tfl.LabelFieldName);
                    }
                    else if( tfl.LabelFieldName != null) {
						value = bo?.GetPropertyPathGeneric(tfl.LabelFieldName);
                    }
				} else if( c is MIVATIXEntry tme) {
                    if (!String.IsNullOrWhiteSpace(tme.Text))
                    {
                        value = tme.Text;
                    }

                }
			}

            // The langstring decides validity. A null error string means the value is acceptable.
            string bufstr = langstr.GetErrorStringForValue(value, required);
            if (bufstr == null)
            {
				UpdateStatusIcon(pg);
                return true;
            }



            // The error is prefixed with the control's translated label when there is one. For
            // example, a label "Room" gives "Room: " followed by the error text.
            String cntlname = langstr?.Langstring;
            if (cntlname != null) {
                bo?.SetTransientError(ctrlnm, cntlname + ": " + bufstr);
            } else {
                bo?.SetTransientError(ctrlnm, bufstr);
            }
			UpdateStatusIcon(pg);

			return false;
		}

        /// <summary>
        /// Refreshes the first status view found among the page's toolbar items. Nothing happens
        /// without a page or without such an item.
        /// </summary>
        public static void UpdateStatusIcon(Page pg) {
            if( pg == null ) {
                return;
            }
			foreach (var v in pg.ToolbarItems)
			{
                if (v is MIVATIXObjectStatusView osv) {
                    osv.CheckStatus();
                    return;
                }
			}			
        }

		/// <summary>
		/// A control is validated only when it is enabled and its skip predicate does not evaluate
		/// to true. Controls without an IsEnabled property count as enabled, while a non-bool
		/// IsEnabled value counts as disabled.
		/// </summary>
		public static bool IsSubjectToValidations(this ITMADataControl c)
		{
            bool ise = true;
            bool tskip = false;
            if (c.HasPropertyGeneric("IsEnabled"))
			{
                ise = (true == (c.GetPropertyGeneric("IsEnabled") as bool?));
            }
            
            if (c.SkipValidationIfPredicate != null) {
                tskip = c.SkipValidationIfPredicate.EvaluateWithObject(c?.BusinessObjectContainer?.BusinessObject).Equals(true);
            }

			return ( ise && !tskip );

		}

        /// <summary>
        /// Zoom is possible when the field is zoomable, a business object is present, and at least
        /// one zoom field has a non-null value on it.
        /// </summary>
        public static bool CanPerformZoom(ITMAZoomableControl zoomable)
        {
            if (!IsZoomableField(zoomable))
            {
                return false;
            }
            MIVATIXBusinessObject bo = zoomable.BusinessObjectContainer.BusinessObject;
            if (bo == null)
            {
                return false;
            }
            foreach (var tzf in zoomable.ZoomFields)
            {
                if (bo.GetPropertyGeneric(tzf.RecordFieldName) != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Needs at least one zoom field. The menu access check blocks only when a row exists and
        /// denies viewing; a missing row does not block.
        /// </summary>
        public static bool IsZoomableField(ITMAZoomableControl zoomable)
        {
            if ((zoomable.ZoomFields?.Count ?? 0) == 0)
            {
                return false;
            }
            if (!String.IsNullOrWhiteSpace(zoomable.ZoomMenuAccess))
            {
                var macc = MIVATIXUtility.MenuAccessForScreenName(zoomable.ZoomMenuAccess);
                if (macc != null && !macc.CanView)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tries the local database first and the server only when no local record matches. If
        /// neither finds one, nothing happens.
        /// </summary>
        public async static Task PerformZoom(ITMAZoomableControl zoomable)
        {
            if (zoomable is ITMAFocusableControl xd)
            {
                xd.UnfocusEvriDor();
            }


			MIVATIXBusinessObject zoomObj = GetLocalZoomObject(zoomable);

            if (zoomObj == null) {

                zoomObj = await GetRemoteZoomObject(zoomable);
			}

			if (zoomObj != null)
			{
                await PerformZoomWithObject(zoomable, zoomObj);
			}
        }

        public async static Task PerformZoomWithObject(ITMAZoomableControl zoomable, MIVATIXBusinessObject obj)
        {

			// An explicit ZoomScreen type name wins; otherwise the detail screen type of the
			// zoomed record type is used. The resolved type needs a parameterless constructor.
			string zoom_type = zoomable.ZoomScreen;

			Type t;
			if (String.IsNullOrWhiteSpace(zoom_type))
			{
                t = VStatic.For(MIVATIXUtility.GetType(zoomable.ZoomTypeName)).DetailScreenType;
			} else {
				t = MIVATIXUtility.GetType(zoom_type);
			}

			// Only visual zoomables can navigate, because the current page is found through their
			// parent chain.
			if (zoomable is VisualElement ve) {
				Page curPage = ve.FindContainingPage();
				var v = Activator.CreateInstance(t);

				if (v is Page page)
				{
					if (page is ITMABusinessObjectContainer bocont)
					{
						bocont.BusinessObject = obj;
					}

					// A zoomed page is shown for viewing: every action button except Done is
					// hidden. Detail and tabbed pages rerun their field setup so the new flags
					// take effect.
					if (page is ITMAPageShell pageshell) {
                        pageshell.WasZoomed = true;
						pageshell.ShouldShowCancelButton = false;
						pageshell.ShouldShowSaveAndAddButton = false;
						pageshell.ShouldShowSaveButton = false;
						pageshell.ShouldShowSendButton = false;
                        pageshell.ShouldShowDoneButton = true;

                        if (page is MIVATIXDetailPage tdp)
                        {
                            tdp.WasZoomed = true;
                            tdp.ResetupFields();
                        }

						if (page is MIVATIXTabbedPage ttp)
						{
                            ttp.WasZoomed = true;
							ttp.ResetupFields();
						}
					}
					await curPage.Navigation.PushAsync(page);

				} else {
					return;
				}
			}

            return;
        }

        public static void DisableZoomedScreen(Page p) {
            
        }


        /// <summary>
        /// Maps each ZoomFieldName, or "Id" when none is set, to the value of its RecordFieldName
        /// on the current business object. For example, RecordFieldName "BuildingId" with value 42
        /// and no zoom field name gives {"Id": 42}. Two zoom fields with the same target name make
        /// Add throw.
        /// </summary>
        public static Dictionary<string, object> GetZoomQueryDictionary(ITMAZoomableControl zoomable)
        {
            Dictionary<string, object> queryDict = new Dictionary<string, object>();
            MIVATIXBusinessObject bo = zoomable.BusinessObjectContainer.BusinessObject;

            foreach (MIVATIXZoomField tmpent in zoomable.ZoomFields)
            {
                object val = bo.GetPropertyGeneric(tmpent.RecordFieldName);

                string fldn = tmpent.ZoomFieldName ?? "Id";

                queryDict.Add(fldn, val);
            }

            return queryDict;
        }

        public static MIVATIXBusinessObject GetLocalZoomObject(ITMAZoomableControl zoomable)
        {
            var conn = MIVATIXUtility.SharedDbConnection;

            var queryDict = GetZoomQueryDictionary(zoomable);
            var zoomType = MIVATIXUtility.GetType(zoomable.ZoomTypeName);
            IEnumerable<object> ims = conn.QueryForRecords(zoomType, queryDict);

            // The first local row that matches every query entry, or null when none does.
            return ims.FirstOrDefault() as MIVATIXBusinessObject;
        }

        public async static Task<MIVATIXBusinessObject> GetRemoteZoomObject(ITMAZoomableControl zoomable)
        {
            var queryDict = GetZoomQueryDictionary(zoomable);
            var zoomType = MIVATIXUtility.GetType(zoomable.ZoomTypeName);

            MIVATIXFetchRequest tr = new MIVATIXFetchRequest() { RecordType = zoomType };
            List<DataModel.Expression.BooleanOperatorExpression> boolList = queryDict.ConvertToBooleanExpressionList();
            // All field conditions are joined with AND, mirroring the local query.
            tr.Predicate = new EvriDor.DataModel.Expression.BooleanOperatorExpression()
            {
                OperatorType = BooleanOperatorType.AND,
                SubExpressions = boolList.Cast<DataModel.Expression.Expression>().ToList()
            };

            var results = await tr.ExecuteRemoteRequest(true);

            return results.FirstOrDefault() as MIVATIXBusinessObject;
        }

        /// <summary>
        /// Marks unsaved changes only when has_changed is true. Either way, the status is
        /// recomputed from transient errors and the status view is refreshed.
        /// </summary>
        public static void BusinessObjectDidChangeDefault(ITMAPageShell shell, bool has_changed = true) {
            if ((shell.BusinessObject != null) && has_changed) {
                shell.BusinessObject.HasChanges = true;
            }
            shell.BusinessObject?.RecheckStatusFromTransientErrors();
            shell.ObjectStatusView?.CheckStatus ();
        }

		static Object DefaultLockable { get; set; } = new Object();
		static Dictionary<Object, bool> DoubleEntryLockDictionary { get; set; } = new Dictionary<object, bool>();
		/// <summary>
		/// Uses one shared lock object, so every caller of this overload is blocked while any other
		/// caller's action is running or in its 100 ms tail.
		/// </summary>
		public static Task PreventDoubleEntry(Func<Task> action, int extra_time = 100)
		{
			return PreventDoubleEntry(MIVATIXUtility.DefaultLockable, action, extra_time);
		}

		/// <summary>
		/// While an action for the same lockable is running, or within extra_time after it
		/// finishes, further calls return at once without running their action. The entry is
		/// removed in finally, so a throwing action does not leave the guard stuck.
		/// </summary>
		public async static Task PreventDoubleEntry(Object lockable, Func<Task> action, int extra_time = 0)
		{
            lock( lockable ) {
                if(MIVATIXUtility.DoubleEntryLockDictionary.ContainsKey(lockable)) {
                    return;
                }
                MIVATIXUtility.DoubleEntryLockDictionary.Add(lockable, true);
            }

            try
            {
                await action();

                if (extra_time > 0)
                {
                    await Task.Delay(extra_time);
                }
            }
            finally
            {
                lock( lockable ) {
                    DoubleEntryLockDictionary.Remove(lockable);
                }
            }
        }

        /// <summary>
        /// Maps color names to fixed hex colors.
        /// </summary>
        public static Dictionary<string, Color> MIVATIXColorMap { get; set; } = new Dictionary<string, Color>
		{
			{ "Black", Color.FromHex("000000") },
			{ "Blue", Color.FromHex("0000ff") },
			{ "Green", Color.FromHex("008000") },
			{ "Purple", Color.FromHex("9400D3") },
			{ "Red", Color.FromHex("ff0000") },
			{ "Orange", Color.FromHex("ffa500") },
			{ "Yellow", Color.FromHex("ffff00") },
			{ "LightBlue", Color.FromHex("1e90ff") },
            { "Brown", Color.FromHex("8b4513")}
        };

        public static Color GetContrastingColor(Xamarin.Forms.Color c)
        {
            // Xamarin color components range from 0 to 1, and x is one minus the weighted
            // luminance. For white, the luminance is 1, x is 0 and the result is black; for (0, 0,
            // 0.5), the luminance is about 0.057, x about 0.943 and the result is white.
            double x = (1 - ((0.299 * c.R) + (0.587 * c.G) + (0.114 * c.B)));
            if (x < 0.5)
            {
                return Color.Black;
            }
            return Color.White;
        }


        /// <summary>
        /// Inserts the replacement below the current page and then pops, so the replacement takes
        /// its place without growing the stack. The page must be at the top of its navigation
        /// stack.
        /// </summary>
        public static async Task ReplacePage(Page page, Page replacement)
        {
            var nav = page.Navigation;
            nav.InsertPageBefore(replacement, page);
            await nav.PopAsync();
        }

        /// <summary>
        /// Opens a duplicate of the shell's business object on a new instance of its detail screen
        /// and swaps it in for the current page. The detail screen type must implement
        /// ITMAPageShell. The page swap is not awaited.
        /// </summary>
        public static void DuplicateObject(ITMAPageShell sh) {

            MIVATIXBusinessObject ndup = sh.BusinessObject.DuplicateObject();

            var v = Activator.CreateInstance(ndup.DetailScreenType);
            ITMAPageShell page = v as ITMAPageShell;

            page.BusinessObject = ndup;

            Page originalPage = sh as Page;
            if (originalPage != null)
            {
                Page newPage = page as Page;
                if (newPage != null)
                {
                    MIVATIXUtility.ReplacePage(originalPage, newPage);
                }
            }
        }

        /// <summary>
        /// Requires both a camera and support for taking photos.
        /// </summary>
        public static bool IsCameraAvailable {
            get {
                return CrossMedia.Current.IsCameraAvailable
					&& CrossMedia.Current.IsTakePhotoSupported;
            }
        }

        /// <summary>
        /// Login service base address. It is saved as AuthLoginApiBase and restored by
        /// LoadUserdataFromProperties.
        /// </summary>
        public static string loginApiBase = "https://www.loginservice.example";

        /// <summary>
        /// One-way converter used by SetDynamicBinding. It passes the bound value to Lambda as T,
        /// and the value becomes null when it is not a T.
        /// </summary>
        private class MIVATIXLambdaMagicConverter<T, V> : IValueConverter where T : class
        {
            public Func<T, V> Lambda { get; set; }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Lambda(value as T);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
	}



}
