using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;

namespace EvriDor.DataModel
{
	/// <summary>
	/// The signed-in user's configuration of each listing: its columns and its advanced options,
	/// kept as one JSON text per user and synced with the static data.
	/// </summary>
	[MIVATIXFeedCategory("AdministrationBusinessObjects")]
	[MIVATIXFeedClass("MobileUserConfig")]
	[MIVATIXFeedName("f_mobileUserConfig")]
	[MIVATIXPrimaryKeyFeedName("muc_pk")]
	public class MIVATIXMobileUserConfig : MIVATIXBusinessObject
	{
		const string KeyTables = "tables";
		const string KeyAdvancedOptions = "advancedOptions";

		static MIVATIXMobileUserConfig sharedConfig;

		/// <summary>
		/// The stored configuration, or a new empty one when none is stored.
		/// </summary>
		public static MIVATIXMobileUserConfig SharedConfig
		{
			get
			{
				if (sharedConfig == null)
				{
					sharedConfig = MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXMobileUserConfig>().FirstOrDefault()
						?? new MIVATIXMobileUserConfig { Id = MIVATIXUtility.GenerateLocalKey(), MucWkId = MIVATIXUtility.WkId };
				}
				return sharedConfig;
			}
		}

		/// <summary>
		/// The configuration is read again after a pull from the server.
		/// </summary>
		public async override Task<int> PullAllFromServer()
		{
			var retval = await base.PullAllFromServer();
			sharedConfig = null;
			return retval;
		}

		[MIVATIXFeedName("muc_wk_fk")]
		public long? MucWkId { get; set; }

		[MIVATIXFeedName("muc_configuration")]
		public string MucConfiguration { get; set; }

		IDictionary<string, object> Section(string key)
		{
			var all = string.IsNullOrWhiteSpace(MucConfiguration) ? null : MIVATIXUtility.DeserializeGenericJson(MucConfiguration);
			return (all != null && all.ContainsKey(key) ? all[key] as IDictionary<string, object> : null) ?? new Dictionary<string, object>();
		}

		void SetSectionEntry(string key, string configName, object value)
		{
			var all = new Dictionary<string, object> {
				[KeyTables] = Section(KeyTables),
				[KeyAdvancedOptions] = Section(KeyAdvancedOptions)
			};
			((IDictionary<string, object>)all[key])[configName ?? ""] = value;
			MucConfiguration = JsonConvert.SerializeObject(all);
			HasChanges = true;
		}

		public IEnumerable<object> GetTableConfiguration(string configName)
		{
			var tables = Section(KeyTables);
			return (tables.ContainsKey(configName ?? "") ? tables[configName ?? ""] as IEnumerable<object> : null) ?? new List<object>();
		}

		public void SetTableConfiguration(string configName, List<object> fields)
		{
			SetSectionEntry(KeyTables, configName, fields);
		}

		public IEnumerable<KeyValuePair<string, object>> GetTableAdvancedOptionsConfiguration(string configName)
		{
			var options = Section(KeyAdvancedOptions);
			return (options.ContainsKey(configName ?? "") ? options[configName ?? ""] as IDictionary<string, object> : null) ?? new Dictionary<string, object>();
		}

		public void SetTableAdvancedOptionsConfiguration(string configName, Dictionary<string, object> values)
		{
			SetSectionEntry(KeyAdvancedOptions, configName, values);
		}

		/// <summary>
		/// Forgets every listing's configuration, here and on the server.
		/// </summary>
		public void ClearMobileUserConfiguration()
		{
			MucConfiguration = null;
			HasChanges = true;
			SaveBusinessObject(true);
		}
	}
}
