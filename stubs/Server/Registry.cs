// Stand-in for the web service the app syncs with (not available here): its schema, read at run
// time from the data model's own attributes in the EvriDor and PelroDex assemblies, so that no
// table, key or path is written out here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EvriDor;
using EvriDor.DataModel;

namespace Server
{
	/// <summary>
	/// One JSON key of a table: its exact spelling and the kind of value it carries
	/// (s string, b bool, i int, L long id, n number, d date-time).
	/// </summary>
	public class Field
	{
		public string Key;
		public char Kind;
	}

	/// <summary>
	/// A child table sent next to a parent row: child rows whose ChildColumn equals the parent
	/// row's ParentColumn (and, when set, whose parent has ParentFilterColumn = ParentFilterValue).
	/// Null columns mean no relation is known, and the table is sent empty.
	/// </summary>
	public class ChildLink
	{
		public ClassInfo Parent;
		public ClassInfo Child;
		public string ChildColumn;
		public string ParentColumn;
		public string ParentFilterColumn;
		public string ParentFilterValue;
	}

	/// <summary>
	/// One business-object class of the app: its path, table, primary key, keys and child tables.
	/// </summary>
	public class ClassInfo
	{
		public Type Type;
		public string Name;
		public string Path;
		public string Table;
		public string Pk;
		public bool IsStatic;
		public List<Field> Fields = new List<Field>();
		public Dictionary<string, string> PropertyKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public List<ChildLink> Children = new List<ChildLink>();

		public override string ToString()
		{
			return Name + " " + Path + " " + Table;
		}
	}

	/// <summary>
	/// A table and the union of the keys of every class that uses it, with each spelling.
	/// </summary>
	public class TableInfo
	{
		public string Name;
		public string Pk;
		public List<Field> Columns = new List<Field>();
		public Dictionary<string, char> Kinds = new Dictionary<string, char>(StringComparer.OrdinalIgnoreCase);
		public List<ClassInfo> Classes = new List<ClassInfo>();

		public bool Has(string key)
		{
			return key != null && Kinds.ContainsKey(key);
		}

		public char KindOf(string key)
		{
			char k;
			return key != null && Kinds.TryGetValue(key, out k) ? k : 's';
		}
	}

	/// <summary>
	/// Every class, path and table of the data model, at one server version.
	/// </summary>
	public class Registry
	{
		// Relations that do not follow the "<prefix>_fk points at <prefix>_pk" naming: the child
		// table, the child column, the parent column, and an optional condition on the parent.
		static readonly string[][] SpecialLinks = {
			new[] { "f_riFormRatingLink", "ratf_ifm_fk", "rinp_ifm_fk" },
			new[] { "f_riFormPointExceptionLink", "ptsf_ifm_fk", "rinp_ifm_fk" },
			new[] { "f_CDInspectionFormRatingLink", "ratf_ifm_fk", "rinp_ifm_fk" },
			new[] { "f_mwi", "areaPK", "iph_fu_fk" },
			new[] { "f_signature", "sig_item_fk", "sig_item_fk" },
			new[] { "f_groupItem", "pgl_grp_fk", "wo_tag_fk", "wo_itemType_fk", "3" },
		};

		static readonly object versionGate = new object();

		public string Version { get; private set; }
		public List<ClassInfo> Classes = new List<ClassInfo>();
		public Dictionary<string, List<ClassInfo>> ByPath = new Dictionary<string, List<ClassInfo>>(StringComparer.OrdinalIgnoreCase);
		public Dictionary<string, TableInfo> Tables = new Dictionary<string, TableInfo>(StringComparer.OrdinalIgnoreCase);

		public bool IsRefresh
		{
			get
			{
				return CompareVersions(Version, "7.0.0") >= 0;
			}
		}

		/// <summary>
		/// Reads the classes of the assemblies named EvriDor and PelroDex.
		/// </summary>
		public static Registry Load(string version)
		{
			var reg = new Registry { Version = version };
			var types = new List<Type>();
			foreach (var name in new[] { "EvriDor", "PelroDex" })
			{
				types.AddRange(Assembly.Load(new AssemblyName(name)).GetTypes());
			}
			var bo = typeof(MIVATIXBusinessObject);
			lock (versionGate)
			{
				// The app's own getters (child lists, the linked-document path) read the client's
				// version; it is set to the server's while they are read, then put back.
				var saved = MIVATIXUtility.ApiVersion;
				MIVATIXUtility.ApiVersion = version;
				try
				{
					var instances = new Dictionary<Type, MIVATIXBusinessObject>();
					foreach (var t in types.Where(t => bo.IsAssignableFrom(t) && !t.IsAbstract && t != bo))
					{
						var ci = reg.ReadClass(t, instances);
						if (ci != null)
						{
							reg.Classes.Add(ci);
						}
					}
					foreach (var ci in reg.Classes)
					{
						reg.ReadChildren(ci, instances);
					}
				}
				finally
				{
					MIVATIXUtility.ApiVersion = saved;
				}
			}
			return reg;
		}

		static MIVATIXBusinessObject Instance(Type t, Dictionary<Type, MIVATIXBusinessObject> cache)
		{
			MIVATIXBusinessObject obj;
			if (!cache.TryGetValue(t, out obj))
			{
				try
				{
					obj = (MIVATIXBusinessObject)Activator.CreateInstance(t);
				}
				catch (Exception)
				{
					obj = null;
				}
				cache[t] = obj;
			}
			return obj;
		}

		ClassInfo ReadClass(Type t, Dictionary<Type, MIVATIXBusinessObject> cache)
		{
			var table = t.GetCustomAttribute<MIVATIXFeedName>()?.FeedName;
			if (table == null)
			{
				return null;
			}
			if (t.GetCustomAttribute<MIVATIXRefreshClass>() != null && !IsRefresh)
			{
				return null;
			}
			var ci = new ClassInfo
			{
				Type = t,
				Name = t.Name,
				Table = table,
				Pk = t.GetCustomAttribute<MIVATIXPrimaryKeyFeedName>()?.PrimaryKeyFeedName,
				IsStatic = t.GetCustomAttribute<MIVATIXStaticModelAttribute>() != null
			};
			var cat = t.GetCustomAttribute<MIVATIXFeedCategory>()?.FeedCategory;
			var cls = t.GetCustomAttribute<MIVATIXFeedClass>()?.FeedClass;
			string path = null;
			try
			{
				path = Instance(t, cache)?.ClassApiPath;
			}
			catch (Exception)
			{
				path = null;
			}
			if (path == null || path.Contains("//") || path.EndsWith("/"))
			{
				path = cat != null && cls != null ? "/" + cat + "/" + cls : null;
			}
			ci.Path = path;
			if (ci.Pk != null)
			{
				ci.Fields.Add(new Field { Key = ci.Pk, Kind = 'L' });
				ci.PropertyKeys["Id"] = ci.Pk;
			}
			foreach (var pi in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var fa = pi.GetCustomAttribute<MIVATIXFeedName>();
				if (fa == null || fa.FeedName == null || !Matches(fa.Version))
				{
					continue;
				}
				if (!ci.Fields.Any(f => f.Key == fa.FeedName))
				{
					ci.Fields.Add(new Field { Key = fa.FeedName, Kind = KindOf(pi.PropertyType) });
				}
				ci.PropertyKeys[pi.Name] = fa.FeedName;
			}
			TableInfo ti;
			if (!Tables.TryGetValue(table, out ti))
			{
				ti = new TableInfo { Name = table, Pk = ci.Pk };
				Tables[table] = ti;
			}
			ti.Pk = ti.Pk ?? ci.Pk;
			ti.Classes.Add(ci);
			foreach (var f in ci.Fields)
			{
				if (!ti.Columns.Any(c => c.Key == f.Key))
				{
					ti.Columns.Add(f);
				}
				// Where classes disagree, a typed kind wins over plain text.
				char known;
				if (!ti.Kinds.TryGetValue(f.Key, out known) || known == 's')
				{
					ti.Kinds[f.Key] = f.Kind;
				}
			}
			if (path != null)
			{
				List<ClassInfo> list;
				if (!ByPath.TryGetValue(path, out list))
				{
					ByPath[path] = list = new List<ClassInfo>();
				}
				list.Add(ci);
			}
			return ci;
		}

		static char KindOf(Type t)
		{
			t = Nullable.GetUnderlyingType(t) ?? t;
			if (t == typeof(bool))
			{
				return 'b';
			}
			if (t == typeof(int) || t == typeof(short))
			{
				return 'i';
			}
			if (t == typeof(long))
			{
				return 'L';
			}
			if (t == typeof(decimal) || t == typeof(double) || t == typeof(float))
			{
				return 'n';
			}
			return t == typeof(DateTime) ? 'd' : 's';
		}

		void ReadChildren(ClassInfo ci, Dictionary<Type, MIVATIXBusinessObject> cache)
		{
			Dictionary<string, Type> methods = null;
			try
			{
				methods = Instance(ci.Type, cache)?.AdditionalEncapsulationObjectMethods;
			}
			catch (Exception e)
			{
				Console.WriteLine("server: child tables of " + ci.Name + " unknown: " + e.Message);
			}
			if (methods == null)
			{
				return;
			}
			var byKey = new Dictionary<string, ClassInfo>();
			foreach (var m in methods)
			{
				var child = Classes.FirstOrDefault(c => c.Type == m.Value);
				if (child == null)
				{
					continue;
				}
				byKey[m.Key] = child;
				var dot = m.Key.LastIndexOf('.');
				ClassInfo parent = ci;
				if (dot > 0 && byKey.ContainsKey(m.Key.Substring(0, dot)))
				{
					parent = byKey[m.Key.Substring(0, dot)];
				}
				ci.Children.Add(FindLink(parent, child));
			}
		}

		ChildLink FindLink(ClassInfo parent, ClassInfo child)
		{
			var link = new ChildLink { Parent = parent, Child = child };
			var pt = Tables[parent.Table];
			var ct = Tables[child.Table];
			foreach (var s in SpecialLinks.Where(s => s[0].Equals(child.Table, StringComparison.OrdinalIgnoreCase)))
			{
				if (ct.Has(s[1]) && pt.Has(s[2]))
				{
					link.ChildColumn = s[1];
					link.ParentColumn = s[2];
					link.ParentFilterColumn = s.Length > 3 && pt.Has(s[3]) ? s[3] : null;
					link.ParentFilterValue = s.Length > 4 ? s[4] : null;
					return link;
				}
			}
			var fk = ForeignKeyTo(ct, parent.Pk);
			if (fk != null)
			{
				link.ChildColumn = fk;
				link.ParentColumn = parent.Pk;
				return link;
			}
			fk = ForeignKeyTo(pt, child.Pk);
			if (fk != null)
			{
				link.ChildColumn = child.Pk;
				link.ParentColumn = fk;
			}
			return link;
		}

		/// <summary>
		/// The column of the table that points at a key named "x_pk": "x_fk" or "…_x_fk".
		/// </summary>
		static string ForeignKeyTo(TableInfo table, string pk)
		{
			if (pk == null || !pk.EndsWith("_pk", StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}
			var prefix = pk.Substring(0, pk.Length - 3).ToLowerInvariant();
			return table.Columns.Select(c => c.Key).FirstOrDefault(k =>
				k.ToLowerInvariant() == prefix + "_fk" || k.ToLowerInvariant().EndsWith("_" + prefix + "_fk"));
		}

		public TableInfo TableOf(ClassInfo ci)
		{
			return Tables[ci.Table];
		}

		public List<ClassInfo> AtPath(string path)
		{
			List<ClassInfo> list;
			return ByPath.TryGetValue(path, out list) ? list : new List<ClassInfo>();
		}

		public ClassInfo ByName(string name)
		{
			return Classes.FirstOrDefault(c => c.Name == name);
		}

		/// <summary>
		/// The app's version filter on a key: a comma list of "&lt;=x", "&gt;=x", "&lt;x", "&gt;x",
		/// "a-b" or an exact version; null or empty matches, and so does the app's assembly name.
		/// </summary>
		public bool Matches(string spec)
		{
			if (string.IsNullOrEmpty(spec) || spec == "PelroDex")
			{
				return true;
			}
			foreach (var one in spec.Split(','))
			{
				var s = one.Trim();
				bool ok;
				if (s.StartsWith("<="))
				{
					ok = CompareVersions(Version, s.Substring(2)) <= 0;
				}
				else if (s.StartsWith(">="))
				{
					ok = CompareVersions(Version, s.Substring(2)) >= 0;
				}
				else if (s.StartsWith("<"))
				{
					ok = CompareVersions(Version, s.Substring(1)) < 0;
				}
				else if (s.StartsWith(">"))
				{
					ok = CompareVersions(Version, s.Substring(1)) > 0;
				}
				else if (s.Contains("-"))
				{
					var ab = s.Split('-');
					ok = CompareVersions(Version, ab[0]) >= 0 && CompareVersions(Version, ab[1]) <= 0;
				}
				else
				{
					ok = CompareVersions(Version, s) == 0;
				}
				if (ok)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Compares dotted versions part by part; a missing part counts as 0.
		/// </summary>
		public static int CompareVersions(string a, string b)
		{
			var x = (a ?? "0").Trim().Split('.');
			var y = (b ?? "0").Trim().Split('.');
			for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
			{
				int p = i < x.Length ? int.Parse(x[i]) : 0;
				int q = i < y.Length ? int.Parse(y[i]) : 0;
				if (p != q)
				{
					return p < q ? -1 : 1;
				}
			}
			return 0;
		}
	}
}
