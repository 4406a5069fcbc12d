// Stand-in for the web service the app syncs with (not available here): its data, kept in one
// JSON file that is rewritten after every change and filled from the seed file on first start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
	/// <summary>
	/// One stored record: keys matched without regard to letter case, so the spellings of every
	/// class sharing a table read the same value.
	/// </summary>
	public class Row : Dictionary<string, JToken>
	{
		public Row() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public JToken Get(string key)
		{
			JToken v;
			return key != null && TryGetValue(key, out v) && v != null && v.Type != JTokenType.Null ? v : null;
		}

		public string Text(string key)
		{
			return Get(key)?.ToString();
		}

		public long? Long(string key)
		{
			long l;
			var s = Text(key);
			return s != null && long.TryParse(s, out l) ? l : null;
		}

		public bool Flag(string key)
		{
			return Server.Values.IsTrue(Get(key));
		}
	}

	/// <summary>
	/// Users, sign-in tokens, langstrings, every table's rows (under one id sequence for all
	/// tables), uploaded files and per-user read marks.
	/// </summary>
	public class Store
	{
		readonly string file;

		public long NextId = 100000;
		public long NextWoNumber = 1;
		public JArray Users = new JArray();
		public JArray Langstrings = new JArray();
		public Dictionary<string, string> Tokens = new Dictionary<string, string>();
		public HashSet<string> ReadMarks = new HashSet<string>();
		public Dictionary<string, JObject> Files = new Dictionary<string, JObject>();
		public Dictionary<string, Dictionary<long, Row>> Tables = new Dictionary<string, Dictionary<long, Row>>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<long, string> owners = new Dictionary<long, string>();
		// Tables the loaded data model does not know (its assembly is missing): kept as they are.
		readonly JObject unknownTables = new JObject();
		readonly Registry registry;

		Store(string file, Registry registry)
		{
			this.file = file;
			this.registry = registry;
		}

		/// <summary>
		/// Opens the data file, or creates it from the seed file.
		/// </summary>
		public static Store Open(string file, string seed, Registry registry)
		{
			var store = new Store(file, registry);
			var source = File.Exists(file) ? file : seed;
			if (source == null || !File.Exists(source))
			{
				throw new FileNotFoundException("No data file and no seed file", seed ?? file);
			}
			using (var r = new JsonTextReader(new StringReader(File.ReadAllText(source))) { DateParseHandling = DateParseHandling.None })
			{
				store.Read(JObject.Load(r), source != file);
			}
			if (source != file)
			{
				store.Save();
			}
			return store;
		}

		void Read(JObject doc, bool fromSeed)
		{
			Users = doc["users"] as JArray ?? new JArray();
			Langstrings = doc["langstrings"] as JArray ?? new JArray();
			Tokens = doc["tokens"]?.ToObject<Dictionary<string, string>>() ?? new Dictionary<string, string>();
			ReadMarks = new HashSet<string>(doc["readMarks"]?.ToObject<List<string>>() ?? new List<string>());
			Files = doc["files"]?.ToObject<Dictionary<string, JObject>>() ?? new Dictionary<string, JObject>();
			NextWoNumber = doc["nextWoNumber"]?.Value<long>() ?? 1;
			long maxId = 0;
			foreach (var tp in (doc["tables"] as JObject ?? new JObject()).Properties())
			{
				TableInfo ti;
				registry.Tables.TryGetValue(tp.Name, out ti);
				var pk = ti?.Pk;
				if (pk == null)
				{
					Console.WriteLine("server: table " + tp.Name + " is unknown to the data model: kept, not served");
					unknownTables[tp.Name] = tp.Value;
					continue;
				}
				foreach (JObject jo in tp.Value)
				{
					var row = new Row();
					foreach (var p in jo.Properties())
					{
						row[p.Name] = fromSeed ? Values.Inbound(p.Value, ti.KindOf(p.Name), null) : p.Value;
					}
					var id = row.Long(pk);
					if (id == null)
					{
						throw new InvalidDataException("A row of " + tp.Name + " has no " + pk);
					}
					if (owners.ContainsKey(id.Value))
					{
						Console.WriteLine("server: id " + id + " of " + tp.Name + " is also used in " + owners[id.Value]);
					}
					Put(ti.Name, id.Value, row);
					maxId = Math.Max(maxId, id.Value);
				}
			}
			NextId = Math.Max(doc["nextId"]?.Value<long>() ?? 0, Math.Max(maxId + 1, 100000));
		}

		/// <summary>
		/// Writes everything to the data file.
		/// </summary>
		public void Save()
		{
			var tables = (JObject)unknownTables.DeepClone();
			foreach (var t in Tables.Where(t => t.Value.Count > 0))
			{
				tables[t.Key] = new JArray(t.Value.Values.Select(r => new JObject(r.Select(kv => new JProperty(kv.Key, kv.Value)))));
			}
			var doc = new JObject
			{
				["nextId"] = NextId,
				["nextWoNumber"] = NextWoNumber,
				["users"] = Users,
				["langstrings"] = Langstrings,
				["tokens"] = JObject.FromObject(Tokens),
				["readMarks"] = new JArray(ReadMarks.ToArray()),
				["files"] = JObject.FromObject(Files),
				["tables"] = tables
			};
			var dir = Path.GetDirectoryName(Path.GetFullPath(file));
			Directory.CreateDirectory(dir);
			File.WriteAllText(file, doc.ToString(Formatting.None));
		}

		public long NewId()
		{
			return NextId++;
		}

		public IEnumerable<Row> Rows(string table)
		{
			Dictionary<long, Row> rows;
			return Tables.TryGetValue(table, out rows) ? rows.Values.ToList() : new List<Row>();
		}

		public Row Find(string table, long id)
		{
			Dictionary<long, Row> rows;
			Row row;
			return Tables.TryGetValue(table, out rows) && rows.TryGetValue(id, out row) ? row : null;
		}

		/// <summary>
		/// The table that holds the id, or null.
		/// </summary>
		public string OwnerOf(long id)
		{
			string t;
			return owners.TryGetValue(id, out t) ? t : null;
		}

		public Row FindAny(long id)
		{
			var t = OwnerOf(id);
			return t == null ? null : Find(t, id);
		}

		public void Put(string table, long id, Row row)
		{
			Dictionary<long, Row> rows;
			if (!Tables.TryGetValue(table, out rows))
			{
				Tables[table] = rows = new Dictionary<long, Row>();
			}
			rows[id] = row;
			owners[id] = table;
		}

		public void Delete(string table, long id)
		{
			Dictionary<long, Row> rows;
			if (Tables.TryGetValue(table, out rows) && rows.Remove(id))
			{
				owners.Remove(id);
			}
		}
	}
}
