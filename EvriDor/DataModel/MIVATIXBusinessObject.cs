/*
 * Keeps business records in a local SQLite table and in step with a remote JSON API, with each
 * record holding a string SyncStatus and error code that EditStatusMyselfOnly and DisplayStatus
 * turn into UI states. Attribute-built field mappings translate property names to feed names in
 * both directions. Pulled JSON flows through LiveSearch or PullUsingId into HandleFullPullData,
 * then HandlePullData, UpdateWithFeedData, SetValuesFromFeed and SetPropertyFromJToken. Pushes
 * send GetAsEncapsulation to the server and fold the reply back with UpdateWithEncapsulation,
 * rewriting dependents when a negative device key becomes a server Id. Relationship helpers
 * collect related records in ObjectsPendingSave, which SaveBusinessObject saves before the record
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Xamarin.Forms;

using SQLite;

using EvriDor.DataModel.Expression;
using EvriDor.UI;

namespace EvriDor.DataModel {
	/// <summary>
	/// Base of every stored record type: per-type metadata such as feed table, category, class,
	/// prefix and API paths comes from class attributes read through GetClassAttribute, and
	/// property feed names come from property attributes.
	/// </summary>
	public abstract class MIVATIXBusinessObject : IMyselfable, ITMABusinessObject
	{
		// Synchronization Statuses
		public const string SyncStatusUnmodified = "0";
		/// <summary>
		/// These codes live in the indexed SyncStatus column; UpdateWithFeedData, WillSave and the
		/// ClearExpiredObjects query also use the literals "0", "2" and "4" directly, so a change
		/// of value here has to be made there too.
		/// </summary>
		public const string SyncStatusModified = "2";
		public const string SyncStatusAdded = "1";
		public const string SyncStatusDeleted = "3";
		public const string SyncStatusUnhydrated = "4";

		// Editing Statuses
		public const string EditStatusUnhydrated = "hydrating";
		/// <summary>
		/// UI-facing states returned by EditStatusMyselfOnly and DisplayStatus, derived from
		/// SyncStatus, SyncErrorCode, transient errors and HasChanges.
		/// </summary>
		public const string EditStatusDeleted = "deleted";
		public const string EditStatusError = "error";
		public const string EditStatusEditing = "edit";
		public const string EditStatusPendingSync = "pending";
		public const string EditStatusSynchronized = "synced";

		/// <summary>
		/// ELOCAL is set by SaveBusinessObject while transient errors exist; ESERVER is set when
		/// the API returns a data error or unreadable data.
		/// </summary>
		public const string SyncErrorCodeLocal = "ELOCAL";
		public const string SyncErrorCodeServer = "ESERVER";
		public const string SyncErrorCodeConnection = "ECONN";
		public const string SignatureStatusSigned = "signed";
		public const string SignatureStatusUnsigned = "unsigned";

		// Live search options
		public const int PageSizeDefault = 250;
		/// <summary>
		/// Keys of the LiveSearch options dictionary; they are read through a NullSafeDict, so an
		/// absent key reads as null and falls back to that option's default.
		/// </summary>
		public const string KeySaveObjects = "saveObjects";
		public const string KeyRawConstraints = "rawConstraints";
		public const string KeyPageSize = "pagesize";
		public const string KeyPageIndex = "pageindex";
		public const string KeyBareQuery = "bareQuery";
		public const string KeySearchIfEmpty = "searchIfEmpty";
		public const string KeyHydrated = "hydrated";
		public const string KeyExactMatchSortFields = "exactMatchSortColumns";
		public const string KeyExactMatchSortValue = "exactMatchSortText";
		public const string KeyAPIPath = "apiPath";
		public const string KeyIncludeDetailForLiveSearch = "details";
		public const string KeyForceMainThread = "mainThread";

		/// <summary>
		/// Row key given by SQLite on insert; zero means the record has never been stored, which is
		/// what IsInLocalDatabase tests.
		/// </summary>
		[PrimaryKey, Indexed, AutoIncrement]
		public int InternalPrimaryKey { get; set; }

		/// <summary>
		/// Server key: negative values are keys made on the device by GenerateLocalKey and replaced
		/// after a successful push, positive values are server ids. Equals and GetHashCode depend
		/// on it.
		/// </summary>
		[Indexed]
		public long Id { get; set; }

		[Ignore]
		public bool IsInLocalDatabase
		{
			get
			{
				return this.InternalPrimaryKey != 0;
			}
		}

		[Ignore]
		public bool IsInRemoteDatabase
		{
			get
			{
				// Zero and negative Ids both count as not yet on the server.
				return this.Id > 0;
			}
		}

		[Ignore]
		public virtual bool IsBlankObject
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Holds one of the SyncStatus codes; a null value is treated as "added" by
		/// EditStatusMyselfOnly and WillSave, and as "pending" by DisplayStatus.
		/// </summary>
		[Indexed]
		public string SyncStatus { get; set; }

		public string SyncErrorCode { get; set; }

		public string SyncErrorMessage { get; set; }

		/// <summary>
		/// Set by MarkAsDeviceOriginated, which CreateBusinessObjectBase calls for every record
		/// created on the device.
		/// </summary>
		public bool OriginatedOnDevice { get; set; }

		/// <summary>
		/// Stamped by UpdateWithFeedData each time server data is applied; it is the default age
		/// column for ClearExpiredObjects.
		/// </summary>
		public DateTime? DeviceLoadDate { get; set; }

		/// <summary>
		/// In-memory flag set by DeleteBusinessObject so that SaveBusinessObject skips a record
		/// already removed while it still sits in some ObjectsPendingSave list.
		/// </summary>
		[Ignore]
		public bool DeletedOnDevice { get; set; }

		/// <summary>
		/// Set once feed data has been applied; WillSave leaves SyncStatus alone for such records,
		/// since the feed path sets the status itself.
		/// </summary>
		[Ignore]
		public bool FeedStateManaged { get; set; }

		/// <summary>
		/// Not stored: raised by editing code, read by the status properties and
		/// SaveBusinessObject, and cleared at the end of SaveBusinessObject.
		/// </summary>
		[Ignore]
		public bool HasChanges { get; set; }

		[Ignore]
		public bool IgnoreTransientErrors { get; set; }

		/// <summary>
		/// Maps a control name to its current validation message; a non-empty catalog is what
		/// HasLocalErrors reports.
		/// </summary>
		[Ignore]
		private Dictionary<string, string> TransientErrorCatalog { get; set; } = new Dictionary<string, string>();

		/// <summary>
		/// Replaces any earlier message for the same control, so each control holds at most one
		/// message.
		/// </summary>
		public virtual void SetTransientError(string controlname, string error)
		{
			if (TransientErrorCatalog.ContainsKey(controlname))
			{
				TransientErrorCatalog.Remove(controlname);
			}

			TransientErrorCatalog.Add(controlname, error);
		}

		[Ignore]
		public virtual string RecordTypeForDisplay
		{
			get
			{
				return GetType().Name;
			}
		}

		[Ignore]
		public virtual string RecordNumberForDisplay
		{
			get
			{
				return Id.ToString();
			}
		}

		public virtual void ClearTransientError(string controlname)
		{
			if (TransientErrorCatalog.ContainsKey(controlname))
			{
				TransientErrorCatalog.Remove(controlname);
			}
		}

		public virtual void ResetTransientErrorCatalog()
		{
			TransientErrorCatalog.Clear();
		}

		/// <summary>
		/// Reruns validation and, once no local errors are left while the code is still ELOCAL,
		/// clears the code, or reverts it to ESERVER when a server message from an earlier push is
		/// still stored.
		/// </summary>
		public virtual void RecheckStatusFromTransientErrors()
		{
			PerformInternalValidation();
			if (!HasLocalErrors && SyncErrorCode == SyncErrorCodeLocal)
			{
				if (string.IsNullOrWhiteSpace(SyncErrorMessage))
				{
					SyncErrorCode = null;
				}
				else
				{
					SyncErrorCode = SyncErrorCodeServer;
				}
			}
		}

		/// <summary>
		/// Hook for subclasses to refill the transient error catalog; the base does nothing.
		/// </summary>
		public virtual void PerformInternalValidation()
		{

		}

		public virtual IEnumerable<string> GetTransientErrors()
		{
			return this.TransientErrorCatalog.Values;
		}

		[Ignore]
		public virtual bool HasLocalErrors
		{
			get
			{
				return this.TransientErrorCatalog.Count() > 0;
			}
		}

		[Ignore]
		public virtual string EditStatusMyselfOnly
		{
			get
			{
				// Checks run in a fixed precedence: deleted, unhydrated, server error, local
				// error, synced, editing, pending. For example "0" with HasChanges falls to
				// editing, while "2" with no changes and no errors ends as pending.
				string status = this.SyncStatus;
				var has_changes = HasChanges;

				// A null or empty status is read as "added", so a record never saved shows as
				// editing, not pending.
				if (string.IsNullOrEmpty(status))
				{
					status = SyncStatusAdded;
				}

				if (status == SyncStatusDeleted)
				{
					return EditStatusDeleted;
				}
				else if (status == SyncStatusUnhydrated)
				{
					return EditStatusUnhydrated;
				}
				else if (SyncErrorCode == SyncErrorCodeServer)
				{
					return EditStatusError;
				}
				else if (HasLocalErrors)
				{
					return EditStatusError;
				}
				else if (status == SyncStatusUnmodified && !has_changes)
				{
					return EditStatusSynchronized;
				}
				else if (has_changes || status == SyncStatusAdded)
				{
					return EditStatusEditing;
				}
				return EditStatusPendingSync;
			}
		}

		[Ignore]
		public virtual string EditStatus
		{
			get
			{
				// The base returns only this record's own state; subclasses can override to fold
				// in other records.
				return this.EditStatusMyselfOnly;
			}
		}

		[Ignore]
		public virtual bool IsUnread
		{
			get
			{
				return false;
			}
		}

		public virtual void MarkAsDeviceOriginated()
		{
			this.OriginatedOnDevice = true;
		}

		[Ignore]
		public virtual bool HasDeviceOriginationFieldForServer
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Creates the copy through CreateBusinessObject, so it gets a fresh negative Id and
		/// InitializeNewObject, then copies every other mapped column, SyncStatus and error columns
		/// included, leaving the copy unsaved.
		/// </summary>
		public virtual MIVATIXBusinessObject DuplicateObject()
		{
			var my_type = GetType();
			var tm = MIVATIXUtility.SharedDbConnection.GetMapping(my_type);
			var obj = CreateBusinessObject(my_type);
			foreach (var col in tm.Columns)
			{
				var prop_name = col.PropertyName;
				if (prop_name == "Id" || prop_name == "InternalPrimaryKey")
				{
					continue;
				}
				var tmp_obj = MIVATIXUtility.GetPropertyGeneric(this, prop_name);
				MIVATIXUtility.SetPropertyGeneric(obj, prop_name, tmp_obj);
			}
			return obj;
		}

		/// <summary>
		/// Reads the property-to-feed-name map from the per-type instance returned by VStatic.For,
		/// so callers need no instance of that type.
		/// </summary>
		public static Dictionary<string, string> FeedFieldMappingsFor(Type t)
		{
			var vs = VStatic.For(t);
			return vs.FeedFieldMappings;
		}

		/// <summary>
		/// Cache for FeedFieldMappings, rebuilt whenever MIVATIXUtility.ApiVersion differs from the
		/// version it was built for.
		/// </summary>
		private string feedMapApiVersion;
		private Dictionary<string, string> myFeedFieldMappings;

		[Ignore]
		public object Myself
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Applies server data to this record and sets its status; the caller chooses whether the
		/// row is written at the end.
		/// </summary>
		public virtual void UpdateWithFeedData(MIVATIXDbConnection conn, JObject feed_data, bool hydrated, bool saveWhenFinished = true)
		{
			// Unhydrated data for a fully synced record does not overwrite it; a resync is queued
			// instead, and nothing is written.
			if (!hydrated && SyncStatus == "0")
			{
				EnqueueResyncRequest();
				return;
			}

			var vs = VStatic.For(GetType());
			var mappings = vs.FeedFieldMappings;
			FeedStateManaged = true;
			SetValuesFromFeed(feed_data);
			DeviceLoadDate = DateTime.Now;
			// A record held as unhydrated becomes unmodified once hydrated data arrives.
			if (SyncStatus == "4" & hydrated)
			{
				SyncStatus = "0";
			}

			// Any other status is replaced and its error cleared: hydrated data gives "0",
			// otherwise "4" with a resync queued. After a push UpdateWithEncapsulation passes
			// hydrated, so an added or modified record ends as "0".
			if (SyncStatus != "0")
			{
				SyncErrorCode = null;
				SyncErrorMessage = null;
				if (hydrated)
				{
					SyncStatus = "0";
				}
				else
				{
					SyncStatus = "4";
					EnqueueResyncRequest();
				}
			}

			// The row is written with Update; HandlePullData passes false when it is not saving,
			// and otherwise chooses Insert or Update itself afterwards.
			if (saveWhenFinished)
			{
				conn.Update(this);
			}
		}

		[Ignore]
		public virtual bool ShouldEnqueueResync
		{
			// Only records already in the local table are resynced, so EnqueueResyncRequest
			// returns null for others.
			get
			{
				return IsInLocalDatabase;
			}
		}

		/// <summary>
		/// Queues a RESYNC task, optionally moves it to the front, polls the task until it reports
		/// finished, then loads the record the task produced. Throws when no task could be queued
		/// because the record is not stored locally.
		/// </summary>
		public async Task<MIVATIXBusinessObject> EnqueueResyncAndWaitForNewObject(bool prioritize = false)
		{
			var tsk = EnqueueResyncRequest();
			if (tsk == null)
			{
				throw new MIVATIXException(MIVATIXUtility.Translate("iPadSystemMessages/msgObjectInvalidState", "Object is in an invalid state"));
			}
			if (prioritize)
			{
				MIVATIXUtility.BackgroundQueue.PrioritizeTask(tsk);
			}
			await MIVATIXUtility.WaitForAsync(() =>
			{
				return tsk.IsFinished;
			}, 10, 10000, true);
			return tsk.LoadBusinessObject();
		}

		/// <summary>
		/// The task names the record by type and Id only, so the resync works on the stored row
		/// rather than on this instance.
		/// </summary>
		public MIVATIXBackgroundTask EnqueueResyncRequest()
		{
			if (ShouldEnqueueResync)
			{
				var tmatask = new MIVATIXBackgroundTask
				{
					EntityType = GetType(),
					EntityId = this.Id,
					OperationName = "RESYNC"
				};
				MIVATIXUtility.BackgroundQueue.EnqueueTask(tmatask);
				return tmatask;
			}
			return null;
		}

		public virtual bool ShouldForceUnhydratedEncapsulation(Type t)
		{
			return false;
		}

		/// <summary>
		/// The value returned here is handed back to PostflightPush together with the server reply,
		/// and only after a successful push; the base uses neither.
		/// </summary>
		public virtual object PreflightPush()
		{
			return null;
		}

		public virtual void PostflightPush(object preflightObj, JObject result)
		{

		}

		/// <summary>
		/// With the default false, IsReadyForPushing is always true and foreign keys are not
		/// checked.
		/// </summary>
		[Ignore]
		public virtual bool WaitForAllFksBeforePushing
		{
			get
			{
				return false;
			}
		}

		[Ignore]
		public virtual List<string> FkFieldsToWaitFor
		{
			// Collects every runtime property whose name ends in "Id" (ordinal), except Id itself;
			// ItemTypeId and LinkedDocumentsWindowId of this class match too.
			get
			{
				var fks = new List<string>();
				var pis = GetType().GetRuntimeProperties();
				foreach (var pi in pis)
				{
					if (pi.Name.Equals("Id"))
					{
						continue;
					}
					if (pi.Name.EndsWith("Id", StringComparison.Ordinal))
					{
						fks.Add(pi.Name);
					}
				}
				return fks;
			}
		}

		[Ignore]
		public virtual bool AreAllFksReady
		{
			get
			{
				// Only long values are checked; null and other types such as int are skipped. A
				// negative long, e.g. ParentId = -5, means the referenced record has no server key
				// yet, so pushing waits.
				var fks = FkFieldsToWaitFor;
				foreach (var fk in fks)
				{
					var obj_rawpk = MIVATIXUtility.GetPropertyGeneric(this, fk);
					if (obj_rawpk == null)
					{
						continue;
					}
					if (obj_rawpk is long)
					{
						var obj_pk = (long)obj_rawpk;
						if (obj_pk < 0) // i.e. is a placeholder/local primary key
						{
							return false;
						}
					}
				}
				return true;
			}
		}

		[Ignore]
		public virtual bool IsReadyForPushing
		{
			get
			{
				if (!WaitForAllFksBeforePushing)
				{
					return true;
				}
				else if (AreAllFksReady)
				{
					return true;
				}
				return false;
			}
		}

		[Ignore]
		public bool IsPreparedToPush
		{
			// Checked in order: local validation errors, foreign-key readiness, then network
			// reachability; any failure stops PushToServer before it calls the API.
			get
			{
				if (HasLocalErrors)
				{
					return false;
				}

				if (!IsReadyForPushing)
				{
					return false;
				}

				if (!MIVATIXUtility.IsNetworkReachable())
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Each non-empty key of AdditionalEncapsulationObjectMethods is a property path: a
		/// collection adds each business-object element, a single business object adds itself, and
		/// other values are ignored.
		/// </summary>
		public virtual List<MIVATIXBusinessObject> GetAdditionalEncapsulationObjects()
		{
			var res = new List<MIVATIXBusinessObject>();
			var encobjsmeths = AdditionalEncapsulationObjectMethods;
			foreach (var encobjs in encobjsmeths)
			{
				if (!string.IsNullOrEmpty(encobjs.Key))
				{
					var oenc = MIVATIXUtility.GetPropertyPathGeneric(this, encobjs.Key);
					if (oenc is IEnumerable<object>)
					{
						var eenc = (IEnumerable<object>)oenc;
						foreach (var da in eenc)
						{
							if (da is MIVATIXBusinessObject)
							{
								res.Add((MIVATIXBusinessObject)da);
							}
						}
					}
					if (oenc is MIVATIXBusinessObject)
					{
						res.Add((MIVATIXBusinessObject)oenc);
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Builds {"NewDataSet": {tableName: [row, ...]}} with this record's AsJSON row first under
		/// its own table, then each child's row grouped under its own table name; a child in the
		/// same table follows this row.
		/// </summary>
		public virtual Dictionary<string, Dictionary<string, List<Dictionary<string, object>>>> GetAsEncapsulation()
		{
			var root = new Dictionary<string, Dictionary<string, List<Dictionary<string, object>>>>();
			var payload = new Dictionary<string, List<Dictionary<string, object>>>();
			root.Add("NewDataSet", payload);

			var vs = VStatic.For(this);
			payload.Add(vs.FeedTableName, new List<Dictionary<string, object>> { this.AsJSON });

			var addl = this.GetAdditionalEncapsulationObjects();
			foreach (var al_obj in addl)
			{
				var vua = VStatic.For(al_obj);
				var key = vua.FeedTableName;

				List<Dictionary<string, object>> arr;
				if (payload.ContainsKey(key))
				{
					arr = payload[key];
				}
				else
				{
					arr = new List<Dictionary<string, object>>();
					payload.Add(key, arr);
				}
				arr.Add(al_obj.AsJSON);
			}

			return root;
		}

		/// <summary>
		/// Sends this record and its child records as one POST and folds the server reply back into
		/// the local rows. Returns false when not prepared or when the API reports an error.
		/// </summary>
		public virtual async Task<bool> PushToServer()
		{
			if (!IsPreparedToPush)
			{
				return false;
			}

			var orig_pk = Id;
			var could_have_new_pk = orig_pk < 0;

			// Dependents and linked documents are gathered before the push, while they can still
			// be found by the negative device key.
			var ld_dependencies = (could_have_new_pk) ? GetLocalLinkedDocuments() : null;
			var fk_dependencies = (could_have_new_pk) ? GetDependentObjects() : null;

			var preflight_opaque_value = PreflightPush();
			var opstr = "POST";

			var data = this.GetAsEncapsulation();
			var rslt = await MIVATIXApi.SharedInstance.ApiCallJsonAsync(ClassApiPath, opstr, data: data);
			// A connection failure leaves status and error fields untouched, so a later push can
			// retry.
			if (MIVATIXUtility.IsConnectionErrorApiResult(rslt))
			{
				return false;
			}

			// A data error stores the server code and message on the row, so the record shows the
			// error state until pushed again.
			if (MIVATIXUtility.IsDataErrorApiResult(rslt))
			{
				SyncErrorCode = SyncErrorCodeServer;
				SyncErrorMessage = rslt["message"]?.Value<string>();
				MIVATIXUtility.SharedDbConnection.Update(this);
				return false;
			}

			var conn = MIVATIXUtility.SharedDbConnection;

			// A deleted record is removed locally once the server has accepted the push; the reply
			// is not read.
			if (SyncStatus == SyncStatusDeleted)
			{
				conn.Delete(this);
				return true;
			}

			// The reply can carry a new server Id; comparing against the key saved before the push
			// decides whether dependents need rewriting.
			UpdateWithEncapsulation(rslt);
			if (could_have_new_pk && Id != orig_pk)
			{
				UpdateDependentObjectsForNewId(Id, fk_dependencies);
				UpdateLinkedDocumentsForNewId(ld_dependencies);
			}
			PostflightPush(preflight_opaque_value, rslt);
			return true;
		}

		/// <summary>
		/// Picks this record's row from the NewDataSet reply, deletes local child records, then
		/// stores the reply's record and child rows.
		/// </summary>
		public void UpdateWithEncapsulation(JObject data)
		{
			var conn = MIVATIXUtility.SharedDbConnection;
			var vs = VStatic.For(this);
			var enc_tbl = data["NewDataSet"];
			var pef = PullEncapsulationInformation;
			var encobjsmeths = AdditionalEncapsulationObjectMethods;
			var encpres = PreserveEncapsulatedObjectMethods;

			var primary_tokens = enc_tbl[vs.FeedTableName];
			JToken curtok = null;
			var primary_key_feed_name = vs.PrimaryKeyFeedName;
			var old_pk = Id;
			var old_pk_str = old_pk.ToString();
			// With several rows, a row whose originalPk or primary key equals the old Id is taken,
			// a later match replacing an earlier one; with no match the first row is used. For
			// example, old Id -3 picks the row with originalPk "-3".
			if (primary_tokens.Count() == 1)
			{
				curtok = primary_tokens.First;
			}
			else
			{
				foreach (var tok in primary_tokens)
				{
					var orpk = tok["originalPk"]?.Value<string>();
					if (orpk == old_pk_str)
					{
						curtok = tok;
						continue;
					}
					var crpk = tok[primary_key_feed_name].Value<string>();
					if (crpk == old_pk_str)
					{
						curtok = tok;
						continue;
					}
				}
				if (curtok == null)
				{
					curtok = primary_tokens.First;
				}
			}

			// delete all child records, in reverse order, which may not be a perfect order
			foreach (var tableKey in encobjsmeths.Keys.OrderByDescending(v => v))
			{
				// Children under preserved paths keep their local rows; the server rows for their
				// tables are still applied below.
				if (encpres.Contains(tableKey))
				{
					continue;
				}

				var objArmy = MIVATIXUtility.GetPropertyPathGeneric(this, tableKey);

				// A collection is deleted element by element; any other value, including a single
				// child object, goes to Delete as it is.
				var asIter = objArmy as IEnumerable<object>;
				if (asIter != null)
				{
					foreach (var obj in asIter)
					{
						conn.Delete(obj);
					}
					continue;
				}

				conn.Delete(objArmy);
			}
			// Emptied so that a later SaveBusinessObject does not write back children just
			// deleted.
			ObjectsPendingSave.Clear();

			// Passed as hydrated and saved, so this record ends with status "0" and its row
			// written.
			UpdateWithFeedData(conn, curtok as JObject, true, true);
			// Every child table in the reply is stored through HandlePullData of its type, which
			// keeps local records still waiting to be pushed.
			foreach (var encobj in encobjsmeths)
			{
				var table_name_vs = VStatic.For(encobj.Value);
				var table_name = table_name_vs.FeedTableName;
				foreach (var encrow in enc_tbl[table_name])
				{
					table_name_vs.HandlePullData(conn, encrow as JObject, true, true);
				}
			}
		}

		public void UpdateLinkedDocumentsForNewId(IEnumerable<MIVATIXLinkedDocument> ld_dependencies)
		{
			// Both item-id fields of each document are pointed at the server Id and each row is
			// rewritten.
			foreach (var ld_dep in ld_dependencies)
			{
				ld_dep.LdsItemId = Id;
				ld_dep.RelatedItemId = Id;
				MIVATIXUtility.SharedDbConnection.Update(ld_dep);
			}
		}

		public List<MIVATIXBusinessObject> GetDependentObjects()
		{
			return GetDependentObjectsForRecordId(Id);
		}

		[Ignore]
		public virtual Dictionary<string, object> AsJSON
		{
			// Each mapped property is written under its feed name; dates become UTC text and
			// booleans become "1" or "0", for example true gives "1", while other values pass
			// through unchanged. The current SyncStatus is added as "state".
			get
			{
				var vs = VStatic.For(this);
				var ds = new Dictionary<string, object>();
				var mappings = vs.FeedFieldMappings;
				foreach (var me_fme in mappings)
				{
					var me_fe = me_fme.Key;
					var fe_fme = me_fme.Value;
					var val = MIVATIXUtility.GetPropertyGeneric(this, me_fe);
					if (val is DateTime)
					{
						var dtval = (DateTime)val;
						// Dates are sent as UTC text in this fixed pattern, with English month
						// names and AM/PM whatever the device's culture.
						val = dtval.ToUniversalTime().ToString("MMM d, yyyy hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
					}
					if (val is bool)
					{
						var bval = (bool)val;
						val = bval ? "1" : "0";
					}
					ds[fe_fme] = val;
				}
				ds["state"] = SyncStatus;
				return ds;
			}
		}

		[Ignore]
		public MIVATIXTechnicianPrefHelper TechPref
		{
			get
			{
				return MIVATIXTechnicianPrefHelper.SharedHelper;
			}
		}

		[Ignore]
		public virtual string DisplayStatus
		{
			// Differs from EditStatusMyselfOnly: any non-blank SyncErrorCode, ELOCAL included,
			// shows error; HasChanges wins over "0"; and a null status with no changes shows
			// pending, where EditStatusMyselfOnly shows editing.
			get
			{
				if (SyncStatus == SyncStatusDeleted)
				{
					return EditStatusDeleted;
				}
				if (SyncStatus == SyncStatusUnhydrated)
				{
					return EditStatusUnhydrated;
				}
				if (!string.IsNullOrWhiteSpace(SyncErrorCode))
				{
					return EditStatusError;
				}
				else if (HasLocalErrors)
				{
					return EditStatusError;
				}
				else if (HasChanges)
				{
					return EditStatusEditing;
				}
				else if (SyncStatus == SyncStatusUnmodified)
				{
					return EditStatusSynchronized;
				}
				return EditStatusPendingSync;
			}
		}

		/// <summary>
		/// A never-synced record (null, blank or "1") is deleted at once and false is returned.
		/// Otherwise, or with force_soft, it is only marked "3" in memory and true is returned, so
		/// the caller must save it for the push to delete it on the server.
		/// </summary>
		public virtual bool SoftDeleteBusinessObject(bool force_soft = false)
		{
			if (string.IsNullOrWhiteSpace(SyncStatus) || SyncStatus == SyncStatusAdded)
			{
				if (!force_soft)
				{
					// local object, delete it for real
					DeleteBusinessObject();
					return false;
				}
			}
			SyncStatus = SyncStatusDeleted;
			return true;
		}

		/// <summary>
		/// The flag is set before the row is removed so that pending lists holding this instance
		/// skip it.
		/// </summary>
		public virtual void DeleteBusinessObject()
		{
			DeletedOnDevice = true;
			DbConnection.Delete(this);
		}

		/// <summary>
		/// Needs a parameterless constructor; the negative local key and device-origin flag are set
		/// before InitializeNewObject, so that hook already sees them.
		/// </summary>
		protected static MIVATIXBusinessObject CreateBusinessObjectBase(Type t)
		{
			var x = Activator.CreateInstance(t) as MIVATIXBusinessObject;
			x.Id = MIVATIXUtility.GenerateLocalKey();
			x.MarkAsDeviceOriginated();
			x.InitializeNewObject();
			return x;
		}

		public virtual void InitializeNewObject()
		{

		}

		/// <summary>
		/// Goes through the virtual CreateBusinessObject of the per-type instance, so a subclass
		/// override of creation is used.
		/// </summary>
		public static MIVATIXBusinessObject CreateBusinessObject(Type t)
		{
			var vs = VStatic.For(t);
			return vs.CreateBusinessObject();
		}

		public static T CreateBusinessObject<T>() where T : MIVATIXBusinessObject
		{
			return CreateBusinessObject(typeof(T)) as T;
		}

		public virtual MIVATIXBusinessObject CreateBusinessObject()
		{
			return CreateBusinessObjectBase(GetType());
		}

		public virtual void Touch()
		{
			// Only an unmodified record becomes modified; added, deleted and unhydrated states are
			// left as they are.
			if (SyncStatus == SyncStatusUnmodified)
			{
				SyncStatus = SyncStatusModified;
			}
		}

		/// <summary>
		/// Saves the pending related records first, then settles this record's status and error
		/// code and writes it with InsertOrReplaceById.
		/// </summary>
		public virtual void SaveBusinessObject(bool save_pending = true)
		{
			if (save_pending)
			{
				var to_save = ObjectsPendingSave;
				// The list is swapped before the loop, so records queued during nested saves go to
				// the new list and are not saved again in this pass.
				ObjectsPendingSave = new List<MIVATIXBusinessObject>();
				foreach (var pending in to_save)
				{
					if (pending.DeletedOnDevice)
					{
						continue;
					}
					// A deleted related record that was never stored is dropped, one without a
					// server Id is deleted for real, and one with a server Id is saved with "3" so
					// the delete can be pushed.
					if (pending.SyncStatus == SyncStatusDeleted)
					{
						if (!pending.IsInLocalDatabase)
						{
							continue;
						}
						if (!pending.IsInRemoteDatabase)
						{
							pending.DeleteBusinessObject();
							continue;
						}
					}
					if (!pending.DeletedOnDevice)
					{
						pending.SaveBusinessObject(true);
					}
				}
			}

			// Any negative Id gives "1"; for a positive Id a deleted status is kept and an
			// unmodified record with changes becomes "2".
			if (Id < 0)
			{
				SyncStatus = SyncStatusAdded;
			}
			else
			{
				if (SyncStatus == SyncStatusDeleted)
				{
					; // leave it alone
				}
				else if (HasChanges)
				{
					if (SyncStatus == SyncStatusUnmodified)
					{
						SyncStatus = SyncStatusModified;
					}
				}
			}

			// The error code is recalculated on every save, so a stored ESERVER is cleared when
			// there are no local errors.
			if (HasLocalErrors)
			{
				SyncErrorCode = SyncErrorCodeLocal;
			}
			else
			{
				SyncErrorCode = null;
			}

			MIVATIXUtility.SharedDbConnection.InsertOrReplaceById(this);
			HasChanges = false;
		}

		/// <summary>
		/// Settles SyncStatus for records not filled from the feed: records not stored yet become
		/// "1" or, when marked deleted, are deleted; stored records marked deleted with a negative
		/// Id are deleted; changed or "2" records become "2" with any server error cleared so the
		/// edit is retried.
		/// </summary>
		public void WillSave()
		{
			if (SyncStatus == null)
			{
				SyncStatus = SyncStatusAdded;
			}

			if (!FeedStateManaged)
			{
				if (!IsInLocalDatabase)
				{
					if (SyncStatus == SyncStatusDeleted)
					{
						DeleteBusinessObject();
					}
					else
					{
						SyncStatus = SyncStatusAdded;
					}
				}

				if (IsInLocalDatabase && SyncStatus != SyncStatusAdded)
				{
					if (SyncStatus == SyncStatusDeleted)
					{
						if (Id < 0)
						{
							DeleteBusinessObject();
						}
					}
					else if (HasChanges || SyncStatus == SyncStatusModified)
					{
						SyncStatus = "2";
						if (SyncErrorCode == SyncErrorCodeServer)
						{
							SyncErrorCode = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Refreshes from the instance path with optional query parameters; without network, or on
		/// any API error, it does nothing and reports nothing.
		/// </summary>
		public virtual async Task SoftResync(Dictionary<string, string> resync_params = null)
		{
			if (MIVATIXUtility.IsNetworkReachable())
			{
				JObject result = await MIVATIXApi.SharedInstance.ApiCallJsonAsync(InstanceApiPath, "GET", data: null, query_params: resync_params);
				if (!MIVATIXUtility.IsErrorApiResult(result))
				{
					UpdateWithEncapsulation(result);
				}
			}
		}

		/// <summary>
		/// A record with unpushed state is pushed instead of fetched, so server data does not
		/// overwrite it here. The push's own result is not used; that path goes on to
		/// PostHydrationMethod and returns true.
		/// </summary>
		public virtual async Task<bool> Resync(MIVATIXDbConnection conn = null)
		{
			if (conn == null)
			{
				conn = MIVATIXUtility.SharedDbConnection;
			}
			if (NeedsPushing)
			{
				await PushToServer();
			}
			else
			{
				JObject result = await MIVATIXApi.SharedInstance.ApiCallJsonAsync(InstanceApiPath, "GET");
				if (MIVATIXUtility.IsConnectionErrorApiResult(result))
				{
					// could not establish connection, do not do anything until we can
					return false;
				}
				if (MIVATIXUtility.IsDataErrorApiResult(result))
				{
					SyncErrorCode = SyncErrorCodeServer;
					SyncErrorMessage = result["message"]?.Value<string>();
					DbConnection.Update(this);
					return false;
				}
				// Any exception while applying the reply, such as a missing table, is recorded as
				// a server error on the row.
				try
				{
					UpdateWithEncapsulation(result);
				}
				catch (Exception)
				{
					SyncErrorCode = SyncErrorCodeServer;
					SyncErrorMessage = MIVATIXUtility.Translate("iPadSystemMessages/msgMissingInvalidData", "Missing or invalid data returned from the server");
					DbConnection.Update(this);
					return false;
				}
			}
			PostHydrationMethod();
			return true;
		}

		public virtual void PostHydrationMethod()
		{

		}

		[Ignore]
		public virtual bool NeedsPushing
		{
			get
			{
				// True for "1", "2" and "3", and also for null or any other value.
				return !(SyncStatus == SyncStatusUnhydrated || SyncStatus == SyncStatusUnmodified);
			}
		}

		/// <summary>
		/// A null key gives null without a query; a found record can be queued in
		/// ObjectsPendingSave, where Contains compares by type and Id.
		/// </summary>
		public T BelongsToLookup<T>(long? object_id, bool pending_save = false) where T : MIVATIXBusinessObject
		{
			if (object_id == null)
			{
				return null;
			}
			else
			{
				T model = DbConnection.FindById(typeof(T), object_id) as T;
				if (pending_save && model != null && !ObjectsPendingSave.Contains(model))
				{
					ObjectsPendingSave.Add(model);
				}
				return model;
			}
		}

		/// <summary>
		/// In-memory cache for BelongsToLookupCached; a hit is returned without being added to
		/// ObjectsPendingSave, and misses that return null are not cached.
		/// </summary>
		[Ignore]
		public List<MIVATIXBusinessObject> BelongsToCache { get; set; }

		public T BelongsToLookupCached<T>(long? object_id, bool pending_save = false) where T : MIVATIXBusinessObject
		{
			if (BelongsToCache == null)
			{
				BelongsToCache = new List<MIVATIXBusinessObject>();
			}
			foreach (var cached in BelongsToCache)
			{
				if (cached.Id == object_id)
				{
					var castedCached = cached as T;
					if (castedCached != null)
					{
						return castedCached;
					}
				}
			}
			var res = this.BelongsToLookup<T>(object_id, pending_save);
			if (res != null)
			{
				BelongsToCache.Add(res);
			}
			return res;
		}

		public List<T> HasManyLookup<T>(string fieldName, bool include_deleted = false, bool pending_save = true) where T : MIVATIXBusinessObject
		{
			// Unsaved children held in HMTemps for this field come first, kept only when their key
			// is an int or long equal to Id; stored rows follow and can be queued for saving;
			// deleted ones are dropped unless include_deleted.
			var objs = DbConnection.QueryForRecords(typeof(T), fieldName, Id);
			var outobjs = new List<T>();
			var temp_list = HMTempListFor(fieldName);
			foreach (var obj in temp_list)
			{
				T casted = obj as T;
				if (casted != null)
				{
					var val = MIVATIXUtility.GetPropertyGeneric(obj, fieldName);
					// Temp entries count when the foreign key, an int or a long, equals Id.
					if ((val is int || val is long) && Convert.ToInt64(val) == Id)
					{
						outobjs.Add(casted);
					}
				}
			}

			foreach (var obj in objs)
			{
				T casted = obj as T;
				if (casted != null)
				{
					if (pending_save && !ObjectsPendingSave.Contains(casted))
					{
						ObjectsPendingSave.Add(casted);
					}
					outobjs.Add(casted);
				}
			}

			if (!include_deleted)
			{
				outobjs = outobjs.Where(x => x.SyncStatus != SyncStatusDeleted).ToList();
			}

			return outobjs;
		}

		public List<X> HasAndBelongsToMany<X, Y>(string foreignKey, string externalForeignKey) where X : MIVATIXBusinessObject where Y : MIVATIXBusinessObject
		{
			// The join type Y yields the external ids, each looked up as an X; ids with no local X
			// row are skipped.
			var id_list = this.HasAndBelongsToManyIdList<Y>(foreignKey, externalForeignKey);
			var outObjs = new List<X>();
			foreach (var rowId in id_list)
			{
				var externObj = DbConnection.FindById(typeof(X), rowId) as X;
				if (externObj != null)
				{
					outObjs.Add(externObj);
				}
			}
			return outObjs;
		}

		public List<int> HasAndBelongsToManyIdList<T>(string foreignKey, string externalForeignKey) where T : MIVATIXBusinessObject
		{
			var outList = new List<int>();
			var pendingList = new List<T>();
			// Join rows already in ObjectsPendingSave come first, since they carry unsaved
			// changes; stored join rows are added only when no equal one, by type and Id, is
			// already listed.
			foreach (var ps in ObjectsPendingSave)
			{
				var casted = ps as T;
				if (casted != null)
				{
					pendingList.Add(casted);
				}
			}

			var res = DbConnection.QueryForRecords(typeof(T), foreignKey, Id);
			foreach (var concr in res)
			{
				T destcast = concr as T;
				if (destcast != null && !pendingList.Contains(destcast))
				{
					pendingList.Add(destcast);
				}
			}

			// Deleted join rows are skipped and duplicates dropped: joins with external keys 7, 7
			// and 9 give [7, 9].
			foreach (var elt in pendingList)
			{
				if (elt != null)
				{
					T tmao = elt;
					if (tmao.SyncStatus != SyncStatusDeleted)
					{
						var fk = MIVATIXUtility.GetPropertyAsString(tmao, externalForeignKey);
						if (fk != null)
						{
							var fkint = int.Parse(fk);
							if (!outList.Contains(fkint))
							{
								outList.Add(fkint);
							}
						}
					}
				}
			}
			return outList;
		}

		public string HasAndBelongsToManyIdString<T>(string foreignKey, string externalForeignKey) where T : MIVATIXBusinessObject
		{
			// Ids joined by commas, e.g. "7,9"; no joins give an empty string.
			var cs_list = this.HasAndBelongsToManyIdList<T>(foreignKey, externalForeignKey).Select(obj => obj.ToString());
			return String.Join(",", cs_list.ToArray());
		}

		/// <summary>
		/// Records unsaved children per foreign-key field name, so HasManyLookup can return them
		/// before they are stored.
		/// </summary>
		public void AddToHMTemps(string str, MIVATIXBusinessObject obj)
		{
			if (HMTemps.ContainsKey(str))
			{
				HMTemps[str].Add(obj);
			}
			else
			{
				var lst = new List<MIVATIXBusinessObject> { obj };
				HMTemps.Add(str, lst);
			}
		}

		protected List<MIVATIXBusinessObject> HMTempListFor(string str)
		{
			if (HMTemps.ContainsKey(str))
			{
				return HMTemps[str];
			}
			else
			{
				return new List<MIVATIXBusinessObject>();
			}
		}

		[Ignore]
		public virtual List<MIVATIXBusinessObject> ObjectsPendingSave { get; set; } = new List<MIVATIXBusinessObject>();

		[Ignore]
		protected Dictionary<string, List<MIVATIXBusinessObject>> HMTemps { get; set; } = new Dictionary<string, List<MIVATIXBusinessObject>>();

		/// <summary>
		/// Makes the join rows match a comma list of external ids. With "3,5" and existing joins to
		/// 3 and 8: the join to 3 is kept and undeleted, the one to 8 is soft-deleted and queued,
		/// and a new join to 5 is created, queued and held in HMTemps.
		/// </summary>
		public void SetHasAndBelongsToManyIdString<T>(string foreignKey, string externalForeignKey, string idstrlist) where T : MIVATIXBusinessObject
		{
			var list = new List<long>();
			foreach (var str in idstrlist.Split(new char[] { ',' }))
			{
				// Blank entries and "0" are dropped; other entries must parse as int.
				if (!string.IsNullOrWhiteSpace(str))
				{
					if (str != "0")
					{
						list.Add(int.Parse(str));
					}
				}
			}

			var existingList = new List<T>();
			foreach (var ps in ObjectsPendingSave)
			{
				var casted = ps as T;
				if (casted != null && !existingList.Contains(casted))
				{
					existingList.Add(casted);
				}
			}

			var items = HasManyLookup<T>(foreignKey, false, true);
			foreach (var ha2mod_item in items)
			{
				if (!existingList.Contains(ha2mod_item))
				{
					existingList.Add(ha2mod_item);
				}
			}

			var fk_list = new List<long>();
			foreach (var item_obj in existingList)
			{
				// The external key is read as a long; a value of another type, or null, reads as 0
				// and so never matches the list.
				var fkobj = MIVATIXUtility.GetPropertyGeneric(item_obj, externalForeignKey) as long?;
				long fk = fkobj ?? 0;
				if (list.Contains(fk))
				{
					// already exists, set it to non-deleted
					if (item_obj.SyncStatus == SyncStatusDeleted)
					{
						item_obj.SyncStatus = SyncStatusUnmodified;
					}
					fk_list.Add(fk);
				}
				else
				{
					// does not exist, set it to deleted
					item_obj.SoftDeleteBusinessObject(true);
					if (!ObjectsPendingSave.Contains(item_obj))
					{
						ObjectsPendingSave.Add(item_obj);
					}
				}
			}

			foreach (var external_id in list)
			{
				if (!fk_list.Contains(external_id))
				{
					// does not exist, make it
					var new_item = CreateBusinessObject<T>();
					MIVATIXUtility.SetPropertyGeneric(new_item, externalForeignKey, external_id);
					MIVATIXUtility.SetPropertyGeneric(new_item, foreignKey, Id);

					ObjectsPendingSave.Add(new_item);
					AddToHMTemps(foreignKey, new_item); // this hmp is a lie, but we don't want to push things unless we need to
				}
			}
		}

		[Ignore]
		public MIVATIXDbConnection DbConnection
		{
			get
			{
				return MIVATIXUtility.SharedDbConnection;
			}
		}

		/// <summary>
		/// Converts a feed token into the property's type: a null token, or a blank value for
		/// numbers and dates, sets null; an empty string sets null for other types.
		/// </summary>
		public virtual void SetPropertyFromJToken(string propname, JToken val)
		{
			var pi = GetType().GetRuntimeProperty(propname);
			if (val == null)
			{
				pi.SetValue(this, null);
				return;
			}
			var pitype = pi.PropertyType;
			if (pitype == typeof(int) || pitype == typeof(int?))
			{
				if (string.IsNullOrWhiteSpace(val.Value<string>()))
				{
					pi.SetValue(this, null);
					return;
				}
				var svv = val.Value<string>();
				// Integer properties also accept "True" and "False" text, stored as 1 and 0.
				if (svv == bool.TrueString)
				{
					pi.SetValue(this, 1);
					return;
				}
				if (svv == bool.FalseString)
				{
					pi.SetValue(this, 0);
					return;
				}
				try
				{
					pi.SetValue(this, val.Value<int>());
				}
				catch
				{
					throw;
				}
			}
			else if (pitype == typeof(bool) || pitype == typeof(bool?))
			{
				var str = val.Value<string>();
				// Only these spellings give true; any other text, "no" for example, gives false.
				if (str == "1" || str == "True" || str == "Y" || str == "y" || str == "true" || str == "TRUE")
				{
					pi.SetValue(this, true);
				}
				else
				{
					pi.SetValue(this, false);
				}
			}
			else if (pitype == typeof(DateTime) || pitype == typeof(DateTime?))
			{
				if (string.IsNullOrWhiteSpace(val.Value<string>()))
				{
					pi.SetValue(this, null);
					return;
				}
				var svv = val.Value<string>();
				// A "0" date means no date; other text goes to DateTime.Parse with the current
				// culture.
				if (svv == "0")
				{
					pi.SetValue(this, null);
					return;
				}
				var dtval = DateTime.Parse(svv);
				pi.SetValue(this, dtval);
			}
			else if (pitype == typeof(decimal) || pitype == typeof(decimal?))
			{
				if (string.IsNullOrWhiteSpace(val.Value<string>()))
				{
					pi.SetValue(this, null);
					return;
				}
				pi.SetValue(this, val.Value<decimal>());
			}
			else if (pitype == typeof(double) || pitype == typeof(double?))
			{
				if (string.IsNullOrWhiteSpace(val.Value<string>()))
				{
					pi.SetValue(this, null);
					return;
				}
				pi.SetValue(this, val.Value<double>());
			}
			else if (pitype == typeof(long) || pitype == typeof(long?))
			{
				if (string.IsNullOrWhiteSpace(val.Value<string>()))
				{
					pi.SetValue(this, null);
					return;
				}
				pi.SetValue(this, val.Value<long>());
			}
			else
			{
				if (val.Value<string>() == string.Empty)
				{
					pi.SetValue(this, null);
				}
				else
				{
					pi.SetValue(this, val.Value<string>());
				}
			}
		}

		public override int GetHashCode()
		{
			// Hash from the Id cast to int, in line with Equals, which compares Ids.
			return (int)this.Id;
		}

		public override bool Equals(object obj)
		{
			// Records of the same runtime type with equal Ids are equal, so List.Contains treats a
			// freshly loaded copy and an in-memory instance as the same record.
			if (obj != null && obj.GetType() == this.GetType())
			{
				var loaded = obj as MIVATIXBusinessObject;
				if (this.Id == loaded.Id)
				{
					return true;
				}
			}
			return base.Equals(obj);
		}

		[Ignore]
		public virtual bool InheritsStateFromChildren
		{
			get
			{
				return true;
			}
		}

		[Ignore]
		public virtual bool IsFullActive
		{
			get
			{
				// Uses a property named "FullActive" when the type has one: null or non-bool reads
				// as false, and a type without it counts as active.
				if (GetType().GetRuntimeProperty("FullActive") != null)
				{
					return (MIVATIXUtility.GetPropertyGeneric(this, "FullActive") as bool?) ?? false;
				}
				return true;
			}
		}

		[Ignore]
		public string ActiveFieldName
		{
			get
			{
				// The prefix plus "Active", e.g. "Ab" gives "AbActive"; null when the type has no
				// such property, and IsActive then returns true.
				var act_field = MIVATIXPrefix + "Active";
				if (GetType().GetRuntimeProperty(act_field) != null)
				{
					return act_field;
				}
				return null;
			}
		}

		[Ignore]
		public virtual bool IsActive
		{
			get
			{
				string aff = ActiveFieldName;
				if (aff != null)
				{
					return (MIVATIXUtility.GetPropertyGeneric(this, aff) as bool?) ?? false;
				}
				return true;
			}
		}

		public virtual NullSafeDict<string, object> GetFeedRepresentation()
		{
			// Raw property values keyed by feed name, without the date and bool formatting or the
			// "state" entry that AsJSON adds.
			var jobj = new NullSafeDict<string, object>();
			var fm = FeedFieldMappingsFor(GetType());
			foreach (KeyValuePair<string, string> map in fm)
			{
				var attname = map.Key;
				var feedname = map.Value;
				jobj[feedname] = MIVATIXUtility.GetPropertyGeneric(this, attname);
			}
			return jobj;
		}

		public virtual void SetValuesFromFeed(JObject feedObj)
		{
			// Every mapped property is set, the Id included; a feed field absent from the object
			// arrives as a null token and clears the property.
			var fm = FeedFieldMappingsFor(GetType());
			foreach (KeyValuePair<string, string> map in fm)
			{
				var feedname = map.Value;
				var attname = map.Key;
				JToken jt = feedObj[feedname];
				SetPropertyFromJToken(attname, jt);
			}
		}

		[Ignore]
		public virtual MIVATIXBusinessObject VirtualStatic
		{
			get
			{
				return VStatic.For(this);
			}
		}

		public IEnumerable<MIVATIXLinkedDocument> GetLocalLinkedDocuments()
		{
			// Local documents are matched on this record's Id and its linked-document window id
			// from the class attribute.
			var fr_lds = new MIVATIXFetchRequest
			{
				RecordType = typeof(MIVATIXLinkedDocument),
				Predicate = BooleanOperatorExpression.Parse("(LdsItemId == %@) and (LdsWindowId == %@)", new List<object> { Id, LinkedDocumentsWindowId })
			};
			var res = fr_lds.ExecuteRequest();
			var rls = res.OfType<MIVATIXLinkedDocument>();
			return rls;
		}

		public async Task<IEnumerable<MIVATIXLinkedDocument>> GetRemoteLinkedDocuments()
		{
			var vs = VStatic.For(typeof(MIVATIXLinkedDocument));
			// Searched by exact value (bare query); the constraint names go through
			// ConvertConstraintsToServerConstraints of the linked-document type.
			var cstr = new Dictionary<string, object> {
				{ "LdsItemId", Id },
				{ "LdsWindowId", LinkedDocumentsWindowId }
			};
			var opt = new Dictionary<string, object>
			{
				{ KeyBareQuery, true }
			};
			var rda = await vs.LiveSearch(cstr, opt);
			var tlds = rda.OfType<MIVATIXLinkedDocument>();
			return tlds;
		}

		/// <summary>
		/// Points both the document's own and its related window and item fields at this record,
		/// and sets the item type from the class attribute.
		/// </summary>
		public void SetupLinkedDocumentForObject(MIVATIXLinkedDocument ld)
		{
			if (ld == null)
			{
				return;
			}
			ld.LdsWindowId = LinkedDocumentsWindowId;
			ld.RelatedWindowId = ld.LdsWindowId;
			ld.LdsItemId = this.Id;
			ld.RelatedItemId = ld.LdsItemId;
			ld.LdsItemTypeId = this.ItemTypeId;
		}

		public async Task<IEnumerable<MIVATIXLinkedDocument>> GetLinkedDocuments()
		{
			// Remote documents come first; local ones are added only when no equal document, same
			// type and Id, is already there, so documents not yet pushed still appear.
			var lcl = this.GetLocalLinkedDocuments();
			var rmt = await GetRemoteLinkedDocuments();
			var res = new List<MIVATIXLinkedDocument>();
			res.AddRange(rmt);
			foreach (var ld in lcl)
			{
				if (!res.Contains(ld))
				{
					res.Add(ld);
				}
			}
			return res;
		}

		public virtual Dictionary<string, object> LocationFilterConstraintsForEntityType(Type destent)
		{
			// For each location field, the real column on both sides is found by
			// PrefixedFieldName; a pair is skipped when either side lacks the column or the value
			// is null or an empty string, and the key is the destination's column name.
			var destvs = VStatic.For(destent);
			var filts = new Dictionary<string, object>();
			var fldnames = new List<string>();
			fldnames.Add("fdId");
			fldnames.Add("fbId");
			fldnames.Add("ffId");
			fldnames.Add("fuId");
			fldnames.Add("unitNumber");

			fldnames.Add("roomNumber");

			foreach (var fldname in fldnames)
			{
				var srcFldPair = this.PrefixedFieldName(fldname);
				var dstFldPair = destvs.PrefixedFieldName(fldname);
				if (string.IsNullOrWhiteSpace(srcFldPair))
				{
					continue;
				}
				if (string.IsNullOrWhiteSpace(dstFldPair))
				{
					continue;
				}
				var tval = MIVATIXUtility.GetPropertyGeneric(this, srcFldPair);
				if (tval == null)
				{
					continue;
				}
				if (tval.Equals(""))
				{
					continue;
				}
				filts.Add(dstFldPair, tval);
			}
			return filts;
		}

		public void LoadLocationDataFromItem(MIVATIXBusinessObject itm, bool forced = false)
		{
			var fldnames = new List<string>(new string[] { "FdId", "FbId", "FfId", "FuId", "UnitNumber", "FuDescription", "FuRoomNumber",
				"RoomNumber", "FfCode", "FfDescription", "FbCode", "FbName", "FdCode", "FdName",
			});
			var dict = new Dictionary<string, string>(fldnames.Count);
			var nuls = new List<string>(5);
			var feobjcl = itm.FeedObjectClass; // work for both objects and its subclasses
			// Builds a map from the item's column to this record's column; fields missing on the
			// item are collected for clearing.
			foreach (var fldname in fldnames)
			{
				var atfld = PrefixedFieldName(fldname);
				if (atfld == null)
				{
					continue;
				}
				var itfld = itm.PrefixedFieldName(fldname);
				if (itfld == null)
				{
					nuls.Add(atfld);
					continue;
				}

				// For an item of feed class "MIVATIXEntity", a column resolved exactly as
				// "FuDescription" is treated as missing and cleared here.
				if (feobjcl.Equals("MIVATIXEntity") && itfld.Equals("FuDescription"))
				{
					nuls.Add(atfld);
				}
				else
				{
					dict[itfld] = atfld;
				}
			}
			// make 'em nil
			foreach (var currnt in dict.Values)
			{
				// If any target column already holds text, nothing at all is copied unless forced,
				// in which case that column is cleared first.
				if (!string.IsNullOrWhiteSpace(MIVATIXUtility.GetPropertyAsString(this, currnt)))
				{
					if (forced)
					{
						MIVATIXUtility.SetPropertyFromString(this, currnt, null);
					}
					else
					{
						return;
					}
				}
			}
			// Values are copied as strings from the item's column into the matching column here.
			foreach (var key in dict.Keys)
			{
				var targ = dict[key];
				MIVATIXUtility.SetPropertyFromString(this, targ, MIVATIXUtility.GetPropertyAsString(itm, key));
			}
			foreach (var key in nuls)
			{
				MIVATIXUtility.SetPropertyFromString(this, key, null);
			}
		}

		[Ignore]
		public virtual string ClassApiPath
		{
			get
			{
				// For category "a" and class "b" this gives "/a/b"; a missing attribute leaves its
				// segment empty.
				return "/" + FeedObjectCategory + "/" + FeedObjectClass;
			}
		}

		[Ignore]
		public virtual string InstanceApiPath
		{
			get
			{
				// Class path plus the Id, e.g. "/a/b/42"; a negative device key is used as it is.
				return string.Format("{0}/{1}", ClassApiPath, Id);
			}
		}

		[Ignore]
		public virtual Dictionary<Type, string> DependentClasses
		{
			// Maps each dependent type to its field holding this record's Id; used to find and
			// rewrite dependents after a push changes the Id.
			get
			{
				return new Dictionary<Type, string>();
			}
		}

		public List<MIVATIXBusinessObject> GetDependentObjectsForRecordId(long rec_id)
		{
			var dcls = this.DependentClasses;
			var objs = new List<MIVATIXBusinessObject>();
			foreach (var dc in dcls)
			{
				var dest_type = dc.Key;
				var dest_field = dc.Value;
				var dest_objs_old = MIVATIXUtility.SharedDbConnection.QueryForRecords(dest_type, dest_field, rec_id);
				foreach (var dob in dest_objs_old)
				{
					var casted = dob as MIVATIXBusinessObject;
					if (casted != null)
					{
						objs.Add(casted);
					}
				}
			}
			return objs;
		}

		public void UpdateDependentObjectsForNewId(long new_id, List<MIVATIXBusinessObject> deps)
		{
			var dcls = DependentClasses;
			foreach (var dep in deps)
			{
				// Each dependent's runtime type must be a key of DependentClasses, as holds for
				// objects from GetDependentObjectsForRecordId; the field gets the new Id and the
				// row is rewritten.
				var dest_field = dcls[dep.GetType()];
				MIVATIXUtility.SetPropertyGeneric(dep, dest_field, new_id);
				MIVATIXUtility.SharedDbConnection.Update(dep);
			}
		}

		public T GetClassAttribute<T>() where T : Attribute
		{
			// Read from the runtime type, so each subclass supplies its own metadata; null when
			// the attribute is absent.
			var instrospector = GetType().GetTypeInfo();
			var attrs = instrospector.GetCustomAttribute<T>();
			return attrs;
		}


		[Ignore]
		public virtual int LinkedDocumentsWindowId
		{
			get
			{
				// Zero when the class has no window id attribute.
				return GetClassAttribute<MIVATIXLinkedDocumentsWindowIdAttribute>()?.LinkedDocumentsWindowId ?? 0;
			}
		}

		[Ignore]
		public virtual Type DetailScreenType
		{
			get
			{
				return GetClassAttribute<MIVATIXDetailScreenType>()?.DetailScreenType;
			}
		}

		[Ignore]
		public virtual Type ListingScreenType
		{
			get
			{
				return GetClassAttribute<MIVATIXListingScreenType>()?.ListingScreenType;
			}
		}

		[Ignore]
		protected virtual string FeedObjectCategory
		{
			get
			{
				return GetClassAttribute<MIVATIXFeedCategory>()?.FeedCategory;
			}
		}

		[Ignore]
		protected virtual string FeedObjectClass
		{
			get
			{
				return GetClassAttribute<MIVATIXFeedClass>()?.FeedClass;
			}
		}

		[Ignore]
		public virtual string FeedTableName
		{
			get
			{
				return GetClassAttribute<MIVATIXFeedName>()?.FeedName;
			}
		}

		[Ignore]
		public virtual string PrimaryKeyFeedName
		{
			get
			{
				return GetClassAttribute<MIVATIXPrimaryKeyFeedName>()?.PrimaryKeyFeedName;
			}
		}

		[Ignore]
		public virtual long? ItemTypeId
		{
			get
			{
				return GetClassAttribute<MIVATIXItemTypeId>()?.ItemTypeId;
			}
		}

		Dictionary<string, string> GetAttributeBasedFeedFieldMappings()
		{
			// Includes only properties whose MIVATIXFeedName is available for the feed, then maps
			// "Id" to the primary key feed name; HandlePullData reads mappings["Id"], so a pulled
			// type needs that attribute. A feed attribute on Id itself would make the second Add
			// throw.
			var outhsh = new Dictionary<string, string>();
			var pis = GetType().GetRuntimeProperties();
			foreach (var pi in pis)
			{
				var ptfna = pi.GetCustomAttribute<MIVATIXFeedName>();
				if (ptfna != null)
				{
					if (ptfna.AvailableForFeed)
					{
						outhsh.Add(pi.Name, ptfna.FeedName);
					}
				}
			}
			var pkfn = PrimaryKeyFeedName;
			if (pkfn != null)
			{
				outhsh.Add("Id", pkfn);
			}
			return outhsh;
		}

		[Ignore]
		protected virtual Dictionary<string, string> FeedFieldMappings
		{
			get
			{
				// The cached dictionary is returned as it is, so every caller shares the same
				// instance.
				if (feedMapApiVersion != MIVATIXUtility.ApiVersion || myFeedFieldMappings == null)
				{
					feedMapApiVersion = MIVATIXUtility.ApiVersion;
					myFeedFieldMappings = GetAttributeBasedFeedFieldMappings();
				}
				return myFeedFieldMappings;
			}
		}

		[Ignore]
		public virtual string[] SearchOnlyFields
		{
			get
			{
				return new string[] { };
			}
		}

		[Ignore]
		public virtual string MIVATIXPrefix
		{
			get
			{
				// An empty string when the class has no prefix attribute, so prefix matching then
				// compares plain names.
				return GetClassAttribute<MIVATIXPrefix>()?.Prefix ?? "";
			}
		}

		private Dictionary<string, TableMapping.Column> dcColumns;

		public virtual Dictionary<string, TableMapping.Column> DowncasedColumns
		{
			get
			{
				// Built once per instance from the SQLite mapping: lowercase column name to
				// column; two columns that differ only in case would make Add throw.
				if (dcColumns == null)
				{
					var tm = MIVATIXUtility.SharedDbConnection.GetMapping(GetType());
					var qui = new Dictionary<string, TableMapping.Column>();
					foreach (var col in tm.Columns)
					{
						var nm = col.Name.ToLowerInvariant();
						qui.Add(nm, col);
					}
					dcColumns = qui;
				}
				return dcColumns;
			}
		}

		public virtual string PrefixedFieldName(string fldname)
		{
			// Case-insensitive, returning the column's real name; for prefix "Ab" and "FdId" it
			// tries "abfdid", then "fdid", then any column ending in "fdid", in dictionary order,
			// and gives null if none matches.
			fldname = fldname.ToLower();
			var prefld = this.MIVATIXPrefix.ToLower() + fldname;
			var dclp = this.DowncasedColumns;
			// weak method #1 - prefixname+xyz exact match
			foreach (var dci in dclp)
			{
				if (dci.Key == prefld)
				{
					return dci.Value.Name;
				}
			}
			// strong method - xyz 
			foreach (var dci in dclp)
			{
				if (dci.Key == fldname)
				{
					return dci.Value.Name;
				}
			}
			// weak method #2 - ...xyz
			foreach (var dci in dclp)
			{
				if (dci.Key.EndsWith(fldname, StringComparison.Ordinal))
				{
					return dci.Value.Name;
				}
			}
			return null;
		}

		/// <summary>
		/// Pushes records one after another; the total counts records attempted, not pushes that
		/// succeeded.
		/// </summary>
		public virtual async Task<int> PushAllToServer()
		{
			int total = 0;
			var q = MIVATIXUtility.SharedDbConnection.QueryForRecords(GetType());
			foreach (var po in q)
			{
				var tmao = po as MIVATIXBusinessObject;
				if (tmao != null)
				{
					if (tmao.NeedsPushing && tmao.IsReadyForPushing)
					{
						await tmao.PushToServer();
						total++;
					}
				}
			}
			return total;
		}

		public virtual async Task<int> PullAllFromServer()
		{
			return await PullAllFromServer(null);
		}

		public virtual async Task<int> PullAllFromServer(IDictionary<string, object> rawConstraints)
		{
			// Pages from index 0 until a page returns fewer than pagesize rows: 600 rows give
			// pages of 250, 250 and 100 and return 600, while exactly 500 rows need a third, empty
			// call.
			int fullcount = 0;
			int page = 0;
			int pagesize = PageSizeDefault;
			MIVATIXDbConnection conn = MIVATIXUtility.SharedDbConnection;
			List<MIVATIXBusinessObject> list;
			do
			{
				// Raw constraints are sent under their keys as given, and an empty search still
				// queries.
				var other_params = new Dictionary<string, object>
				{
					{ KeyRawConstraints, true },
					{ KeySearchIfEmpty, true },
					{ KeyPageSize, pagesize },
					{ KeyPageIndex, page }
				};
				list = await this.LiveSearch(conn, rawConstraints, other_params);
				fullcount += list.Count;
				page++;
			} while (list.Count >= pagesize);
			return fullcount;
		}

		public virtual async Task<List<MIVATIXBusinessObject>> LiveSearch(IDictionary<string, object> constraints, IDictionary<string, object> options)
		{
			return await this.LiveSearch(null, constraints, options);
		}

		public virtual async Task<List<MIVATIXBusinessObject>> LiveSearch(string search, IEnumerable<ITMAFieldDescription> fields, IDictionary<string, object> constraints, IDictionary<string, object> options)
		{
			return await this.LiveSearch(null, search, fields, constraints, options);
		}

		public virtual async Task<List<MIVATIXBusinessObject>> LiveSearch(MIVATIXDbConnection conn, IDictionary<string, object> constraints, IDictionary<string, object> options)
		{
			return await this.LiveSearch(conn, "", null, constraints, options);
		}

		/// <summary>
		/// Builds the server query from search text, field list, constraints and options, calls GET
		/// on the class or given path, and stores the reply through HandleFullPullData.
		/// </summary>
		public virtual async Task<List<MIVATIXBusinessObject>> LiveSearch(MIVATIXDbConnection conn, string search, IEnumerable<ITMAFieldDescription> fields, IDictionary<string, object> constraints, IDictionary<string, object> options)
		{
			conn = conn ?? MIVATIXUtility.SharedDbConnection;
			var nsd_options = NullSafeDict<string, object>.FromDictionary(options);
			var null_fields = new List<ITMAFieldDescription>();
			fields = fields ?? null_fields;

			// Searching with blank text is on unless the option is false, in which case blank text
			// returns an empty list at once.
			var wants_search = true;
			if (nsd_options.ContainsKey(KeySearchIfEmpty))
			{
				if (nsd_options[KeySearchIfEmpty].Equals(false))
				{
					wants_search = false;
				}
			}

			if (string.IsNullOrWhiteSpace(search))
			{
				if (!wants_search)
				{
					return new List<MIVATIXBusinessObject>();
				}
				// Blank text drops the field list, so only constraints and options reach the
				// server.
				fields = new ITMAFieldDescription[] { };
			}

			// Defaults: hydrated true, and constraints translated through the feed mapping unless
			// raw constraints are requested.
			var hydrated = nsd_options[KeyHydrated] as bool? ?? true;
			var raw_constraints = nsd_options[KeyRawConstraints] as bool? ?? false;
			var w_feed_map = FeedFieldMappings;
			var srv_params = new NullSafeDict<string, string>();
			var path = nsd_options[KeyAPIPath] as string;
			// A given API path defaults to exact matching, the class path to "or"/"contains"
			// matching; the bare-query option overrides either default.
			var equal_to = true;
			if (path == null)
			{
				path = ClassApiPath;
				equal_to = false;
			}
			equal_to = nsd_options[KeyBareQuery] as bool? ?? equal_to;
			if (!equal_to)
			{
				srv_params["mode"] = "or";
				srv_params["type"] = "contains";
			}
			if (nsd_options[KeyIncludeDetailForLiveSearch] != null) {
				srv_params[KeyIncludeDetailForLiveSearch] = nsd_options[KeyIncludeDetailForLiveSearch].ToString();
			}

			// Each searchable field's feed name gets the search text, so with "or" mode any field
			// containing it matches.
			foreach (var field in fields)
			{
				var tk = field.FieldName;
				if (w_feed_map.ContainsKey(tk))
				{
					var sf = w_feed_map[tk];
					if (sf != null)
					{
						srv_params[sf] = search;
					}
				}
			}
			if (constraints != null)
			{
				if (!raw_constraints)
				{
					foreach (var outKey in ConvertConstraintsToServerConstraints(constraints))
					{
						srv_params[outKey.Key] = outKey.Value;
					}
				}
				else
				{
					foreach (var cstr in constraints)
					{
						// Raw constraint values are turned to text with ToString, so a null value
						// throws.
						srv_params[cstr.Key] = cstr.Value.ToString();
					}
				}
			}

			var pageindex = nsd_options[KeyPageIndex];
			if (pageindex != null)
			{
				srv_params[KeyPageIndex] = pageindex.ToString();
			}
			// A page index without a page size sends PageSizeDefault; a page size alone is sent as
			// it is.
			if (nsd_options[KeyPageSize] == null)
			{
				if (pageindex != null)
				{
					srv_params[KeyPageSize] = PageSizeDefault.ToString();
				}
			}
			else
			{
				srv_params[KeyPageSize] = nsd_options[KeyPageSize].ToString();
			}

			// With search text, the exact-match sort fields are sent as feed names, or as given
			// when constraints are raw; fields without a mapping are dropped.
			if (!string.IsNullOrEmpty(search))
			{
				var passFields = nsd_options[KeyExactMatchSortFields] as List<string>;
				if (passFields != null && passFields.Count > 0)
				{
					srv_params[KeyExactMatchSortValue] = search;
					if (raw_constraints)
					{
						srv_params[KeyExactMatchSortFields] = String.Join<string>(",", passFields);
					}
					else
					{
						var outFields = new List<string>();
						foreach (var k in passFields)
						{
							if (w_feed_map.ContainsKey(k))
							{
								outFields.Add(w_feed_map[k]);
							}
						}
						srv_params[KeyExactMatchSortFields] = String.Join<string>(",", outFields);
					}
				}
			}

			if (nsd_options[KeyForceMainThread] != null)
			{
				throw new NotSupportedException();
			}

			if (!hydrated)
			{
				// Asks the server for unhydrated rows, which HandlePullData then stores with
				// status "4".
				srv_params.Add("unhydrated", "1");
			}
			var mainPath = path;


			var res = await MIVATIXApi.SharedInstance.ApiCallJsonAsync(mainPath, "GET", query_params: srv_params);

			// On an API error the message is shown and an empty list returned, so callers cannot
			// tell it from no results.
			if (MIVATIXUtility.ShowMessageIfApiErrorResult(res))
			{
				return new List<MIVATIXBusinessObject>();
			}

			// Rows are stored unless the option is false; HandlePullData then builds new instances
			// without a database lookup.
			var save_objects = nsd_options[KeySaveObjects] as bool? ?? true;
			var full_results = HandleFullPullData(conn, res, hydrated, save_objects);
			return full_results;
		}

		[Ignore]
		public virtual Dictionary<string, Type> AdditionalEncapsulationObjectMethods
		{
			// Property path of each child collection or object, mapped to its record type; the
			// base has none.
			get
			{
				return new Dictionary<string, Type>();
			}
		}

		[Ignore]
		public virtual List<string> PreserveEncapsulatedObjectMethods
		{
			// Child paths whose local rows UpdateWithEncapsulation must keep rather than delete;
			// the base keeps none.
			get
			{
				return new List<string>();
			}
		}

		[Ignore]
		public virtual NullSafeDict<string, Type> PullEncapsulationInformation
		{
			// Maps each feed table name to its record type, this type's own table first; a child
			// type with the same table name replaces the entry.
			get
			{
				var am = AdditionalEncapsulationObjectMethods;
				var ret = new NullSafeDict<string, Type>();
				ret[FeedTableName] = GetType();

				foreach (var am_key in am)
				{
					var vs = VStatic.For(am_key.Value);
					try
					{
						ret[vs.FeedTableName] = am_key.Value;
					}
					catch
					{
						throw;
					}
				}

				return ret;
			}
		}

		public virtual List<MIVATIXBusinessObject> HandleFullPullData(MIVATIXDbConnection conn, JObject data, bool hydrated, bool save_objects = true)
		{
			var primaryEncapsulatedFeedname = FeedTableName;
			var pef = PullEncapsulationInformation;

			var enc_root = data["NewDataSet"] as JObject;
			var retobjs = new List<MIVATIXBusinessObject>();
			// Every table in the map is stored through its own type's HandlePullData; missing
			// tables are skipped and only rows of this type's table are returned.
			foreach (var penc_key in pef)
			{
				var enc_type = penc_key.Value;
				var enc_virtual_static = VStatic.For(enc_type);
				var enc_key = penc_key.Key;
				var enc_hydrated = hydrated;
				// A subclass can force a child type's rows to be stored as unhydrated even when
				// the pull is hydrated.
				if (this.ShouldForceUnhydratedEncapsulation(enc_type))
				{
					enc_hydrated = false;
				}
				var feedCount = 0;

				if (enc_root[enc_key] != null)
				{
					foreach (var jitem in enc_root[enc_key])
					{
						feedCount++;
						var retobj = enc_virtual_static.HandlePullData(conn, jitem as JObject, enc_hydrated, save_objects);
						if (enc_key == primaryEncapsulatedFeedname)
						{
							retobjs.Add(retobj);
						}
					}
				}
			}
			return retobjs;
		}

		/// <summary>
		/// Stores one feed row: finds the existing row by the feed's primary key when saving, or
		/// builds a new instance with Activator, so no local key or InitializeNewObject is
		/// involved.
		/// </summary>
		public virtual MIVATIXBusinessObject HandlePullData(MIVATIXDbConnection conn, JObject feed_data, bool hydrated, bool save_when_finished = true)
		{
			if (conn == null)
			{
				conn = MIVATIXUtility.SharedDbConnection;
			}
			var obj_type = GetType();
			var mappings = FeedFieldMappings;
			var pk_fn = mappings["Id"];
			var ret_id = feed_data.Value<long>(pk_fn);
			MIVATIXBusinessObject model = null;
			if (save_when_finished)
			{
				model = conn.FindById(obj_type, ret_id);
			}
			bool should_insert = false;
			if (model == null)
			{
				should_insert = true;
				model = Activator.CreateInstance(obj_type) as MIVATIXBusinessObject;
			}
			// Records with status "1", "2" or "3" are returned untouched, so unpushed local
			// changes survive a pull.
			if (model.SyncStatus == SyncStatusUnmodified || model.SyncStatus == SyncStatusUnhydrated || model.SyncStatus == null)
			{
				model.UpdateWithFeedData(conn, feed_data, hydrated, save_when_finished);
			}
			else
			{
				return model;
			}
			// The status is set again after UpdateWithFeedData so the row written below has "0" or
			// "4" matching this pull.
			model.SyncStatus = hydrated ? SyncStatusUnmodified : SyncStatusUnhydrated;
			if (save_when_finished)
			{
				if (should_insert)
				{
					conn.Insert(model);
				}
				else
				{
					conn.Update(model);
				}
			}

			return model;
		}

		[Ignore]
		public virtual NullSafeDict<string, string> SearchOnlyMappings
		{
			get
			{
				return new NullSafeDict<string, string>();
			}
		}

		/// <summary>
		/// Splits each key into an operator prefix and a field name, maps the name to its server
		/// field and builds the server query.
		/// </summary>
		public virtual IDictionary<string, string> ConvertConstraintsToServerConstraints(IDictionary<string, object> constraints)
		{
			Dictionary<string, string> w_feed_map = FeedFieldMappings;
			NullSafeDict<string, string> searchOnlyFields = SearchOnlyMappings;
			var validPrefixes = MIVATIXFetchRequest.ValidConstraintPrefixes;
			var serverConstraints = MIVATIXFetchRequest.PrefixToServerConstraintMapping;
			var agreed = new List<string>();
			var outConstraints = new Dictionary<string, string>();

			foreach (var constr in constraints)
			{
				string ck = constr.Key;
				object cval = constr.Value;
				string cop = "=";
				// The first valid prefix found at the start of the key wins; a key with none uses
				// "=", whose server form comes from PrefixToServerConstraintMapping.
				foreach (var valop in validPrefixes)
				{
					if (ck.IndexOf(valop, StringComparison.Ordinal) == 0)
					{
						cop = valop;
						ck = ck.Substring(valop.Length);
						break;
					}
				}
				var transOp = serverConstraints[cop];

				string srv_val = null;
				// The name is looked up in the feed mappings, then in the search-only mappings,
				// and else used as it is.
				if (w_feed_map.ContainsKey(ck))
				{
					srv_val = w_feed_map[ck];
				}
				if (srv_val == null)
				{
					srv_val = searchOnlyFields[ck];
					if (srv_val == null)
					{
						srv_val = ck;
					}
				}
				if (cop == "#")
				{
					throw new NotSupportedException();
				}
				// The key is the server field, plus "|" and the operator when the operator's
				// server form is not blank; a repeated field keeps the last value.
				var key = String.IsNullOrWhiteSpace(transOp) ? srv_val : srv_val + "|" + transOp;
				outConstraints[key] = cval.ToString();
				agreed.Add(srv_val);
			}
			// Every server field used is also listed, comma-separated and in order, under
			// "constraints".
			if (agreed.Count > 0)
			{
				outConstraints["constraints"] = string.Join(",", agreed.ToArray());
			}
			return outConstraints;
		}

		/// <summary>
		/// Pulls from the given path with no constraints, saves each returned record again through
		/// SaveBusinessObject, and returns how many came back.
		/// </summary>
		public virtual async Task<int> PullFromServerWithAPIPath(string path, bool hydrated = true)
		{
			var myc = new Dictionary<string, object>
			{
				{ KeyAPIPath, path },
				{ KeyHydrated, hydrated }
			};
			var vc = await LiveSearch(null, myc);
			foreach (var tmao in vc)
			{
				tmao.SaveBusinessObject();
			}
			var lst = vc.Count;

			return lst;
		}

		public virtual async Task<MIVATIXBusinessObject> PullUsingId(long id)
		{
			return await this.PullUsingId(null, id);
		}

		public virtual async Task<MIVATIXBusinessObject> PullUsingId(MIVATIXDbConnection conn, long id, bool throw_on_fail = false)
		{
			// A null reply gives null; an error reply gives null, or throws when throw_on_fail;
			// otherwise the first stored row of this type is returned.
			var pth = string.Format("{0}/{1}", ClassApiPath, id);
			var data = await MIVATIXApi.SharedInstance.ApiCallJsonAsync(pth, "GET");
			if (data == null)
			{
				return null;
			}
			if (MIVATIXUtility.IsErrorApiResult(data))
			{
				if (throw_on_fail)
				{
					throw new MIVATIXException("A network error occurred");
				}
				return null;
			}
			var res = this.HandleFullPullData(conn, data, true);
			var cnt = res.Count;
			if (res.Count == 0)
			{
				return null;
			}
			return res.First();
		}

		public static async Task<T> PullUsingId<T>(long identifier) where T : class
		{
			// The record is pulled through the per-type instance, and the as cast gives null when
			// T is not the type returned.
			var v = VStatic.For(typeof(T));
			return await v.PullUsingId(identifier) as T;
		}

		public static async Task<T> FindOrPullUsingId<T>(long identifier) where T : MIVATIXBusinessObject
		{
			// A local row is returned as it is, with no check of its age; the server is asked only
			// when none exists.
			var result = MIVATIXUtility.SharedDbConnection.FindById<T>(identifier);
			if (result == null)
			{
				result = await MIVATIXBusinessObject.PullUsingId<T>(identifier);
			}
			return result;
		}

		public virtual async Task<bool> FullSyncForStatic()
		{
			// Without the network the local rows are kept as they are.
			if (!MIVATIXUtility.IsNetworkReachable())
			{
				return false;
			}
			// The push, delete and pull run inside one transaction when one could be started, and
			// it is committed only when this call began it.
			bool using_trans = MIVATIXUtility.SharedDbConnection.AttemptBeginTransaction();
			await PushAllToServer();
			// The local rows of this type are deleted between push and pull, except those that
			// still need pushing because their push failed; the pull leaves those as they are.
			FastDelete();
			await PullAllFromServer();
			if (using_trans)
			{
				MIVATIXUtility.SharedDbConnection.Commit();
			}
			return true;
		}

		public virtual void FastDelete()
		{
			// Rows go through Delete directly, not DeleteBusinessObject, so DeletedOnDevice is not
			// set on these instances.
			foreach (var synced in MIVATIXUtility.SharedDbConnection.QueryForRecords(GetType()).OfType<MIVATIXBusinessObject>().Where(o => !o.NeedsPushing))
			{
				MIVATIXUtility.SharedDbConnection.Delete(synced);
			}
		}

		[Ignore]
		public virtual int ObjectLifecycleLengthHours
		{
			get
			{
				// Default lifetime of 24 hours; a subclass returning 0 turns expiry off.
				return 24;
			}
		}

		[Ignore]
		public virtual string ObjectLifecycleTimeComparisonAttribute
		{
			get
			{
				return "DeviceLoadDate";
			}
		}

		/// <summary>
		/// Deletes unmodified ("0") rows whose age column is older than the lifetime; a blank
		/// column name or 0 hours does nothing.
		/// </summary>
		public void ClearExpiredObjects()
		{
			var dbConn = MIVATIXUtility.SharedDbConnection;
			var attrib = this.ObjectLifecycleTimeComparisonAttribute;
			var hours = this.ObjectLifecycleLengthHours;
			if (string.IsNullOrWhiteSpace(attrib))
			{
				return;
			}
			if (hours == 0)
			{
				return;
			}
			// The cutoff is a tick count, e.g. 24 hours before now, compared against the column in
			// the query; only rows with status "0" match, so unpushed records stay.
			var dve = DateTime.Now.AddHours(-hours).Ticks;
			var coll = dbConn.QueryForRecords(GetType(), string.Format("{0} < {1} and SyncStatus = '0'", attrib, dve));
			foreach (var obj in coll)
			{
				var objr = obj as MIVATIXBusinessObject;
				if (objr != null)
				{
					objr.DeleteBusinessObject();
				}
			}
		}
	}
}
