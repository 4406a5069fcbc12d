// Stand-in for the web service the app syncs with (not available here): how its stored rows are
// sent, every key of every class sharing the table present, descriptions joined from the rows
// they point at, the per-user fields, and the complete child tables of a record.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
	/// <summary>
	/// Who asks and from where: the signed-in user, its technician, the address the request came
	/// to, and the device culture.
	/// </summary>
	public class Ctx
	{
		public JObject User;
		public long Wk;
		public string Origin;
		public CultureInfo Culture = CultureInfo.GetCultureInfo("en-US");
	}

	/// <summary>
	/// Builds reply rows and envelopes from the store.
	/// </summary>
	public class Records
	{
		public const string TaskTable = "f_workOrderTask";
		public const string WoTable = "f_WorkOrder";
		public const string ScheduleTable = "f_workorderTaskSchedule";
		public const string TradeTable = "f_workorderTrade";
		public const string DocTable = "f_linkeddocs";

		public readonly Registry Reg;
		public readonly Store Store;

		public Records(Registry reg, Store store)
		{
			Reg = reg;
			Store = store;
		}

		public static bool Is(string table, string name)
		{
			return string.Equals(table, name, StringComparison.OrdinalIgnoreCase);
		}

		public static JObject Envelope(JObject dataSet)
		{
			return new JObject { ["status"] = "success", ["NewDataSet"] = dataSet ?? new JObject() };
		}

		/// <summary>
		/// The row as the app reads it: every key of the table, in the wire form of its kind.
		/// </summary>
		public JObject Emit(ClassInfo ci, Row row, Ctx ctx)
		{
			var ti = Reg.TableOf(ci);
			var near = new Lazy<List<Row>>(() => Neighbours(row));
			var o = new JObject();
			foreach (var col in ti.Columns)
			{
				var v = Computed(ti.Name, row, col.Key, ctx) ?? row.Get(col.Key);
				if (v == null)
				{
					v = near.Value.Select(n => n.Get(col.Key)).FirstOrDefault(x => x != null);
				}
				o[col.Key] = Values.Outbound(v, ti.KindOf(col.Key));
			}
			return o;
		}

		/// <summary>
		/// The rows this row points at through its "…_fk" columns, and the rows those point at.
		/// </summary>
		List<Row> Neighbours(Row row)
		{
			var found = new List<Row>();
			var seen = new HashSet<Row> { row };
			var level = new List<Row> { row };
			for (int depth = 0; depth < 2; depth++)
			{
				var next = new List<Row>();
				foreach (var r in level)
				{
					foreach (var kv in r.Where(kv => kv.Key.EndsWith("_fk", StringComparison.OrdinalIgnoreCase)
						&& kv.Key.IndexOf("itemtype", StringComparison.OrdinalIgnoreCase) < 0))
					{
						var id = r.Long(kv.Key);
						var target = id > 0 ? Store.FindAny(id.Value) : null;
						if (target != null && seen.Add(target))
						{
							next.Add(target);
						}
					}
				}
				found.AddRange(next);
				level = next;
			}
			return found;
		}

		/// <summary>
		/// Values the server works out rather than stores: the signed-in technician's task flags
		/// and schedule line, a work order's read mark and task count, a document's address.
		/// </summary>
		JToken Computed(string table, Row row, string key, Ctx ctx)
		{
			var k = key.ToLowerInvariant();
			if (Is(table, TaskTable))
			{
				var mine = MySchedule(row, ctx);
				switch (k)
				{
					case "wotask_assignedtomyself":
					case "myself":
						return new JValue(mine != null || (k != "myself" && row.Flag(key)) ? "1" : "0");
					case "ispostable":
						return new JValue(Values.IsBlank(row.Get("woTask_completionDate")) ? "1" : "0");
					case "wos_duration":
						return mine?.Get("wosDuration");
					case "wos_pk":
					case "wos_startdate":
					case "wos_ftr_fk":
					case "wos_shft_fk":
					case "wos_comment":
						return mine?.Get(key);
					case "tradepks":
						return new JValue(string.Join(",", Children(TradeTable, "woTrade_woTask_fk", row).Select(t => t.Text("woTrade_ftr_fk"))));
					case "worequestdate":
						return WorkOrderOf(row)?.Get("wo_requestDate");
					case "location":
						var wo = WorkOrderOf(row);
						return wo?.Get("fu_unitid") ?? wo?.Get("fb_name");
				}
			}
			if (Is(table, WoTable))
			{
				var id = row.Long("wo_pk");
				if (k == "woreadondevice")
				{
					return new JValue(Store.ReadMarks.Contains(ctx.Wk + ":" + id) || row.Flag(key) ? "1" : "0");
				}
				if (k == "wotaskcount")
				{
					return new JValue(Children(TaskTable, "woTask_wo_fk", row).Count());
				}
			}
			if (Is(table, DocTable) && k == "lds_document_url")
			{
				JObject file;
				if (Store.Files.TryGetValue(row.Text("lds_pk") ?? "", out file))
				{
					return new JValue(ctx.Origin + "/files/" + row.Text("lds_pk") + "/" + file.Value<string>("secret") + "/"
						+ Uri.EscapeDataString(file.Value<string>("name") ?? "file"));
				}
			}
			return null;
		}

		public IEnumerable<Row> Children(string table, string fkColumn, Row parent)
		{
			var id = parent.Get(ParentKeyFor(fkColumn, parent));
			return Store.Rows(table).Where(r => Values.Same(r.Get(fkColumn), id));
		}

		static string ParentKeyFor(string fkColumn, Row parent)
		{
			// "woTask_wo_fk" points at "wo_pk", "woTrade_woTask_fk" at "woTask_pk".
			var parts = fkColumn.Split('_');
			return parts[parts.Length - 2] + "_pk";
		}

		public Row WorkOrderOf(Row task)
		{
			var id = task.Long("woTask_wo_fk");
			return id == null ? null : Store.Find(WoTable, id.Value);
		}

		public Row MySchedule(Row task, Ctx ctx)
		{
			return Children(ScheduleTable, "wos_woTask_fk", task).FirstOrDefault(s => s.Long("wos_wk_fk") == ctx.Wk
				&& Values.IsBlank(s.Get("wos_completionDate")));
		}

		/// <summary>
		/// The rows of each child table of the class under the record, complete, keyed by class.
		/// </summary>
		public List<KeyValuePair<ChildLink, List<Row>>> Descendants(ClassInfo ci, Row row)
		{
			var rowsOf = new Dictionary<ClassInfo, List<Row>> { [ci] = new List<Row> { row } };
			var result = new List<KeyValuePair<ChildLink, List<Row>>>();
			foreach (var link in ci.Children)
			{
				List<Row> parents;
				var found = new List<Row>();
				if (link.ChildColumn != null && rowsOf.TryGetValue(link.Parent, out parents))
				{
					var candidates = Store.Rows(link.Child.Table).ToList();
					foreach (var p in parents)
					{
						if (link.ParentFilterColumn != null && !Values.Same(p.Get(link.ParentFilterColumn), new JValue(link.ParentFilterValue)))
						{
							continue;
						}
						var pv = p.Get(link.ParentColumn);
						found.AddRange(candidates.Where(c => Values.Same(c.Get(link.ChildColumn), pv) && !found.Contains(c)));
					}
				}
				List<Row> existing;
				if (rowsOf.TryGetValue(link.Child, out existing))
				{
					existing.AddRange(found.Where(f => !existing.Contains(f)));
				}
				else
				{
					rowsOf[link.Child] = found;
				}
				result.Add(new KeyValuePair<ChildLink, List<Row>>(link, found));
			}
			return result;
		}

		/// <summary>
		/// Adds the record's row and every child table (present even when empty) to the data set.
		/// Rows whose key was given anew in this request carry "originalPk".
		/// </summary>
		public void AddRecord(JObject ds, ClassInfo ci, Row row, Ctx ctx, bool withChildren, IDictionary<long, long> originals = null)
		{
			Add(ds, ci, row, ctx, originals);
			if (!withChildren)
			{
				return;
			}
			foreach (var kv in Descendants(ci, row))
			{
				if (ds[kv.Key.Child.Table] == null)
				{
					ds[kv.Key.Child.Table] = new JArray();
				}
				foreach (var r in kv.Value)
				{
					Add(ds, kv.Key.Child, r, ctx, originals);
				}
			}
		}

		void Add(JObject ds, ClassInfo ci, Row row, Ctx ctx, IDictionary<long, long> originals)
		{
			var arr = ds[ci.Table] as JArray;
			if (arr == null)
			{
				ds[ci.Table] = arr = new JArray();
			}
			var pk = Reg.TableOf(ci).Pk;
			var id = row.Long(pk);
			if (arr.Any(o => Values.Same(o[pk], new JValue(id))))
			{
				return;
			}
			var jo = Emit(ci, row, ctx);
			long orig;
			if (originals != null && id != null && originals.TryGetValue(id.Value, out orig))
			{
				jo["originalPk"] = orig;
			}
			arr.Add(jo);
		}
	}
}
