// Stand-in for the web service the app syncs with (not available here): its push of an envelope
// of new, changed and deleted rows, with new server keys for the device's negative ones.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
	/// <summary>
	/// A data error: the request can't be stored as it is (answered with HTTP 400).
	/// </summary>
	public class DataError : Exception
	{
		public int Status;

		public DataError(string message, int status = 400) : base(message)
		{
			Status = status;
		}
	}

	/// <summary>
	/// Answers POST /{category}/{class}: the first table of NewDataSet is the record, the rest
	/// its related rows; the reply is the saved record with its complete child tables.
	/// </summary>
	public class Push
	{
		static readonly HashSet<string> NotStored = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
			"state", "originalPk", "lds_document", "sig_image"
		};

		readonly Records rec;
		readonly Hooks hooks;

		public Push(Records rec, Hooks hooks)
		{
			this.rec = rec;
			this.hooks = hooks;
		}

		/// <summary>
		/// One row of the request, with the table and class it belongs to.
		/// </summary>
		public class Item
		{
			public TableInfo Table;
			public ClassInfo Class;
			public JObject Data;
			public string State;
			public long Id;
			public long? NewId;
			public Row Saved;
		}

		public JObject Run(string path, JObject body, Ctx ctx)
		{
			var ds = body?["NewDataSet"] as JObject;
			if (ds == null || !ds.Properties().Any())
			{
				throw new DataError("NewDataSet is missing or empty");
			}
			var atPath = rec.Reg.AtPath(path);
			var first = ds.Properties().First().Name;
			var primary = atPath.FirstOrDefault(c => Records.Is(c.Table, first))
				?? rec.Reg.Classes.FirstOrDefault(c => Records.Is(c.Table, first) && c.Pk != null);
			if (primary == null || primary.Pk == null)
			{
				throw new DataError("Unknown table " + first);
			}
			var items = new List<Item>();
			foreach (var tp in ds.Properties())
			{
				TableInfo ti;
				if (!rec.Reg.Tables.TryGetValue(tp.Name, out ti) || ti.Pk == null || !(tp.Value is JArray))
				{
					Console.WriteLine("server: table " + tp.Name + " of the push ignored");
					continue;
				}
				var cls = tp.Name == first ? primary : primary.Children.Select(l => l.Child).FirstOrDefault(c => Records.Is(c.Table, tp.Name))
					?? ti.Classes.First();
				foreach (var jo in tp.Value.OfType<JObject>())
				{
					items.Add(new Item { Table = ti, Class = cls, Data = jo, State = jo.Value<string>("state"), Id = KeyOf(jo, ti.Pk) });
				}
			}
			var main = items.First();
			// New keys first, for every row, so that a reference is remapped wherever it stands.
			var map = new Dictionary<long, long>();
			foreach (var it in items.Where(i => i.Id <= 0 && i.State != "3"))
			{
				if (!map.ContainsKey(it.Id))
				{
					map[it.Id] = rec.Store.NewId();
				}
				it.NewId = map[it.Id];
			}
			foreach (var it in items)
			{
				Remap(it, map);
			}
			foreach (var it in items)
			{
				Apply(it, ctx);
			}
			hooks.AfterPush(items, ctx);
			rec.Store.Save();
			var reply = new JObject();
			if (main.State == "3")
			{
				reply[primary.Table] = new JArray();
				return Records.Envelope(reply);
			}
			var originals = items.Where(i => i.NewId != null).ToDictionary(i => i.NewId.Value, i => i.Id);
			rec.AddRecord(reply, primary, main.Saved, ctx, true, originals);
			return Records.Envelope(reply);
		}

		static long KeyOf(JObject row, string pk)
		{
			var v = row.GetValue(pk, StringComparison.OrdinalIgnoreCase);
			var n = v == null ? null : Values.ParseNumber(v, null);
			return n == null ? 0 : (long)n.Value;
		}

		void Remap(Item it, Dictionary<long, long> map)
		{
			foreach (var p in it.Data.Properties().ToList())
			{
				if (p.Value.Type != JTokenType.Integer && p.Value.Type != JTokenType.String && p.Value.Type != JTokenType.Float)
				{
					continue;
				}
				long v;
				if (!long.TryParse(p.Value.ToString(), out v) || v >= 0)
				{
					continue;
				}
				long to;
				if (map.TryGetValue(v, out to))
				{
					p.Value = to;
				}
				else if (it.Table.KindOf(p.Name) == 'L' && IsKeyName(p.Name) && !p.Name.Equals(it.Table.Pk, StringComparison.OrdinalIgnoreCase))
				{
					throw new DataError("The row of " + it.Table.Name + " refers to " + p.Name + " = " + v + ", a key the server has not given yet");
				}
			}
		}

		static bool IsKeyName(string name)
		{
			var n = name.ToLowerInvariant();
			// An item type is a code (-1 is "no item"), not a record key.
			if (n.Contains("itemtype"))
			{
				return false;
			}
			return n.EndsWith("_fk") || n.EndsWith("pk") || n.EndsWith("formobile");
		}

		void Apply(Item it, Ctx ctx)
		{
			var id = it.NewId ?? it.Id;
			var existing = rec.Store.Find(it.Table.Name, id);
			if (it.State == "3")
			{
				if (existing != null)
				{
					rec.Store.Delete(it.Table.Name, id);
				}
				return;
			}
			if (!hooks.BeforeSave(it, existing, ctx))
			{
				it.Saved = existing ?? rec.Store.Find(it.Table.Name, id);
				return;
			}
			var unchanged = (it.State == "0" || it.State == null) && it.NewId == null && existing != null;
			if (unchanged)
			{
				it.Saved = existing;
				return;
			}
			var row = existing ?? new Row();
			foreach (var p in it.Data.Properties().Where(p => !NotStored.Contains(p.Name)))
			{
				row[p.Name] = Values.Inbound(p.Value, it.Table.KindOf(p.Name), ctx.Culture);
			}
			row[it.Table.Pk] = id;
			rec.Store.Put(it.Table.Name, id, row);
			it.Saved = row;
		}
	}
}
