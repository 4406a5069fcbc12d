// Stand-in for the web service the app syncs with (not available here): its list and search
// query (search fields OR-ed, "field|op" constraints AND-ed, also on child tables, exact-match
// sort, paging).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
	/// <summary>
	/// One query parameter read as a search field or a constraint on a column.
	/// </summary>
	class Term
	{
		public string Field;
		public string Op;
		public string Value;
		public bool IsConstraint;
	}

	/// <summary>
	/// Answers GET /{category}/{class}?… for every class at the path, each table filtered
	/// separately.
	/// </summary>
	public static class Query
	{
		static readonly HashSet<string> Reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
			"mode", "type", "constraints", "pageindex", "pagesize", "exactMatchSortText", "exactMatchSortColumns",
			"unhydrated", "hydrated", "details", "mobileTMAGOForceLoadTasks"
		};

		/// <summary>
		/// Runs the query. filter (optional) limits the rows of a class before the query applies;
		/// order (optional) replaces the key order; pageSize applies when the request gives none.
		/// </summary>
		public static JObject List(Records rec, IEnumerable<ClassInfo> classes, List<KeyValuePair<string, string>> prms, Ctx ctx,
			Func<ClassInfo, Row, bool> filter = null, IEnumerable<string> reserved = null, Func<IEnumerable<Row>, IEnumerable<Row>> order = null)
		{
			var skip = new HashSet<string>(Reserved, StringComparer.OrdinalIgnoreCase);
			skip.UnionWith(reserved ?? new string[0]);
			var p = prms.GroupBy(kv => kv.Key, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.Last().Value, StringComparer.OrdinalIgnoreCase);
			var listed = new HashSet<string>(Values.SplitList(Get(p, "constraints")), StringComparer.OrdinalIgnoreCase);
			var orMode = (Get(p, "mode") ?? "").Equals("or", StringComparison.OrdinalIgnoreCase);
			var contains = (Get(p, "type") ?? "contains").Equals("contains", StringComparison.OrdinalIgnoreCase);
			var terms = new List<Term>();
			foreach (var kv in prms.Where(kv => !skip.Contains(kv.Key) && kv.Value != null))
			{
				var bar = kv.Key.IndexOf('|');
				var t = new Term
				{
					Field = (bar < 0 ? kv.Key : kv.Key.Substring(0, bar)).Trim(),
					Op = bar < 0 ? null : kv.Key.Substring(bar + 1).Trim().ToLowerInvariant(),
					Value = kv.Value
				};
				t.IsConstraint = t.Op != null || listed.Contains(t.Field) || !orMode;
				terms.Add(t);
			}
			var tables = classes.Where(c => c.Pk != null).GroupBy(c => c.Table, StringComparer.OrdinalIgnoreCase).Select(g => g.First()).ToList();
			// A field that no table at the path knows is ignored; one that some other table knows
			// leaves a table that does not know it empty.
			var known = terms.Where(t => tables.Any(c => Resolve(rec.Reg, c, t.Field) != null)).ToList();
			foreach (var t in terms.Except(known))
			{
				Console.WriteLine("server: unknown field " + t.Field + " ignored");
			}
			var ds = new JObject();
			var hydrated = Get(p, "unhydrated") != "1";
			var exactText = Get(p, "exactMatchSortText");
			var exactCols = Values.SplitList(Get(p, "exactMatchSortColumns"));
			foreach (var ci in tables)
			{
				if (ds[ci.Table] == null)
				{
					ds[ci.Table] = new JArray();
				}
				var resolved = known.Select(t => new KeyValuePair<Term, string[]>(t, Resolve(rec.Reg, ci, t.Field))).ToList();
				if (resolved.Any(r => r.Value == null && r.Key.IsConstraint)
					|| (resolved.Any(r => !r.Key.IsConstraint) && resolved.All(r => r.Key.IsConstraint || r.Value == null)))
				{
					continue;
				}
				var ti = rec.Reg.TableOf(ci);
				var rows = rec.Store.Rows(ci.Table).Where(r => filter == null || filter(ci, r))
					.Where(r => Satisfies(rec, ci, r, resolved, contains, ctx)).ToList();
				IEnumerable<Row> ordered = order != null ? order(rows) : rows.OrderBy(r => r.Long(ti.Pk) ?? 0);
				if (!string.IsNullOrEmpty(exactText) && exactCols.Length > 0)
				{
					ordered = ordered.OrderByDescending(r => exactCols.Any(c => string.Equals(r.Text(c), exactText, StringComparison.OrdinalIgnoreCase)));
				}
				int index, size;
				if (int.TryParse(Get(p, "pageindex"), out index) && int.TryParse(Get(p, "pagesize"), out size) && size > 0)
				{
					ordered = ordered.Skip(index * size).Take(size);
				}
				foreach (var r in ordered.ToList())
				{
					rec.AddRecord(ds, ci, r, ctx, hydrated);
				}
			}
			return Records.Envelope(ds);
		}

		static string Get(Dictionary<string, string> p, string key)
		{
			string v;
			return p.TryGetValue(key, out v) ? v : null;
		}

		/// <summary>
		/// The table and key a field names for the class: its own columns, then the columns of its
		/// child tables, then a property name of the class or of a child class.
		/// </summary>
		static string[] Resolve(Registry reg, ClassInfo ci, string field)
		{
			var candidates = new List<ClassInfo> { ci };
			candidates.AddRange(ci.Children.Select(l => l.Child));
			foreach (var c in candidates)
			{
				var col = reg.TableOf(c).Columns.FirstOrDefault(x => x.Key.Equals(field, StringComparison.OrdinalIgnoreCase));
				if (col != null)
				{
					return new[] { c.Table, col.Key };
				}
			}
			foreach (var c in candidates)
			{
				string key;
				if (c.PropertyKeys.TryGetValue(field, out key))
				{
					return new[] { c.Table, key };
				}
			}
			return null;
		}

		static bool Satisfies(Records rec, ClassInfo ci, Row row, List<KeyValuePair<Term, string[]>> resolved, bool contains, Ctx ctx)
		{
			var own = resolved.Where(r => r.Value != null && Records.Is(r.Value[0], ci.Table)).ToList();
			var other = resolved.Where(r => r.Value != null && !Records.Is(r.Value[0], ci.Table)).ToList();
			if (!own.Where(r => r.Key.IsConstraint).All(r => Matches(rec.Reg.TableOf(ci), row, r.Value[1], r.Key, contains, ctx)))
			{
				return false;
			}
			Dictionary<string, List<Row>> below = null;
			if (other.Count > 0)
			{
				below = new Dictionary<string, List<Row>>(StringComparer.OrdinalIgnoreCase);
				foreach (var kv in rec.Descendants(ci, row))
				{
					List<Row> list;
					if (!below.TryGetValue(kv.Key.Child.Table, out list))
					{
						below[kv.Key.Child.Table] = list = new List<Row>();
					}
					list.AddRange(kv.Value);
				}
			}
			foreach (var g in other.Where(r => r.Key.IsConstraint).GroupBy(r => r.Value[0], StringComparer.OrdinalIgnoreCase))
			{
				var ti = rec.Reg.Tables[g.Key];
				List<Row> children;
				if (!below.TryGetValue(g.Key, out children) || !children.Any(c => g.All(r => Matches(ti, c, r.Value[1], r.Key, contains, ctx))))
				{
					return false;
				}
			}
			var search = resolved.Where(r => r.Value != null && !r.Key.IsConstraint).ToList();
			if (search.Count == 0)
			{
				return true;
			}
			return search.Any(r => Records.Is(r.Value[0], ci.Table)
				? Matches(rec.Reg.TableOf(ci), row, r.Value[1], r.Key, contains, ctx)
				: below[r.Value[0]].Any(c => Matches(rec.Reg.Tables[r.Value[0]], c, r.Value[1], r.Key, contains, ctx)));
		}

		static bool Matches(TableInfo ti, Row row, string key, Term t, bool contains, Ctx ctx)
		{
			var kind = ti.KindOf(key);
			var v = row.Get(key);
			var text = v?.ToString() ?? "";
			var op = t.Op;
			if (!t.IsConstraint)
			{
				op = kind == 's' && contains ? "contains" : "eq";
			}
			switch (op)
			{
				case "contains":
					return text.IndexOf(t.Value, StringComparison.OrdinalIgnoreCase) >= 0;
				case "containsor":
					return t.Value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
						.Any(x => text.IndexOf(x, StringComparison.OrdinalIgnoreCase) >= 0);
				case "null":
					return Values.IsTrue(new JValue(t.Value)) != Values.IsBlank(v);
				case "gt":
					return Values.Compare(v, t.Value, kind, ctx.Culture) > 0;
				case "gte":
					return Values.Compare(v, t.Value, kind, ctx.Culture) >= 0;
				case "lt":
					return Values.Compare(v, t.Value, kind, ctx.Culture) < 0;
				case "lte":
					return Values.Compare(v, t.Value, kind, ctx.Culture) <= 0;
				default:
					if (t.Value.Length == 0)
					{
						return Values.IsBlank(v);
					}
					return kind == 'b' ? Values.IsTrue(v) == Values.IsTrue(new JValue(t.Value)) : Values.Compare(v, t.Value, kind, ctx.Culture) == 0;
			}
		}
	}
}
