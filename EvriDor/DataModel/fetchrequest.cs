/*
 * A fetch request pairs a record type with a boolean expression tree, a sort order and a limit. It
 * runs either as SQL on a local connection or as a remote live search. MakeSearchRequest builds an
 * AND of a parsed fixed predicate, equality constraints, and an OR of CONTAINS tests over the
 * search fields. ExecuteRequest turns the tree into a SELECT with @varN bound parameters and
 * expands enumerable values into one parameter per element. ExecuteRemoteRequest splits the tree
 * into AND and OR leaves: OR leaves become search fields and AND leaves become prefixed
 * constraints, using the prefix tables defined here.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using Newtonsoft.Json;
using System.Linq;
using System.Text.RegularExpressions;
using EvriDor.DataModel.Expression;
using SQLite;
using EvriDor.DataModel;
using EvriDor.UI;

namespace EvriDor.DataModel
{
	public class MIVATIXFetchRequest
	{
		/// <summary>
		/// Filled lazily by ValidConstraintPrefixes.
		/// </summary>
		private static List<string> scprefs;

		public Type RecordType { get; set; }

		public BooleanOperatorExpression Predicate { get; set; }

		public IEnumerable<MIVATIXSortDescriptor> SortDescriptors { get; set; }

		public int Limit { get; set; }

		/// <summary>
		/// constraints must not be null, because its Count is read. searchFields is only enumerated
		/// when search is not blank.
		/// </summary>
		public static MIVATIXFetchRequest MakeSearchRequest (Type t, string search, IEnumerable<string> searchFields, string additional_predicate, Dictionary<string, object> constraints, IEnumerable<MIVATIXSortDescriptor> sort_descriptors, List<MIVATIXPredicateConversion> predicate_conversions)
		{
			var req = new MIVATIXFetchRequest ();
			req.RecordType = t;
			req.Predicate = new BooleanOperatorExpression () { OperatorType = BooleanOperatorType.AND };

			if (!string.IsNullOrWhiteSpace(additional_predicate)) {
				var fixed_expr = BooleanOperatorExpression.Parse (additional_predicate, null);
				req.Predicate.SubExpressions.Add (fixed_expr);
			}
			if (constraints.Count > 0) {
				var constraint_predicate = BooleanOperatorExpression.MakeBooleanExpression (BooleanOperatorType.AND, BooleanOperatorType.EQUALS, constraints, predicate_conversions);
				req.Predicate.SubExpressions.Add(constraint_predicate);
			}

			if (!string.IsNullOrWhiteSpace(search)) {
				var search_dict = new Dictionary<string, object>();

				// Every field gets the same search text. A repeated field name makes
				// Dictionary.Add throw.
				foreach (var fld in searchFields) {
					search_dict.Add (fld, search);
				}

				var search_predicate = BooleanOperatorExpression.MakeBooleanExpression (BooleanOperatorType.OR, BooleanOperatorType.CONTAINS, search_dict, null);
				req.Predicate.SubExpressions.Add (search_predicate);
			}
			req.SortDescriptors = sort_descriptors;

			return req;
		}

		/// <summary>
		/// Walks the tree and files each leaf by its parent's operator: leaves under AND go to
		/// and_list, all others to or_list. A NOT node throws. For example, AND(a=1, OR(b%x, c%x))
		/// puts a=1 in and_list and b and c in or_list.
		/// </summary>
		private void SeparateExpressionTypes (BooleanOperatorType defaultType, BooleanOperatorExpression exp, List<BooleanOperatorExpression> and_list, List<BooleanOperatorExpression> or_list)
		{
			if (exp.IsCompoundPredicate) {
				if (exp.OperatorType == BooleanOperatorType.NOT) {
					throw new NotImplementedException ();
				}

				foreach (var subexp in exp.SubExpressions) {
					var subbopexp = subexp as BooleanOperatorExpression;
					SeparateExpressionTypes (exp.OperatorType, subbopexp, and_list, or_list);
				}
			} else {
				if (defaultType == BooleanOperatorType.AND) {
					and_list.Add (exp);
				} else {
					or_list.Add (exp);
				}
			}
		}

		public static List<string> ValidConstraintPrefixes
		{
			get
			{
				if(scprefs == null)
				{
					// Sorted longest first, so a prefix test in this order tries "%||" before "%"
					// and "<=" before "<".
					scprefs = PrefixToOperatorMapping.Keys.OrderByDescending(item => item.Length).ToList();
				}

				return scprefs;
			}
		}

		public static Dictionary<string, BooleanOperatorType> PrefixToOperatorMapping { get; } = new Dictionary<string, BooleanOperatorType> { 
			{ "%", BooleanOperatorType.CONTAINS }
			,{ "#", BooleanOperatorType.IN }
			,{ "<", BooleanOperatorType.LT }
			,{ "<=", BooleanOperatorType.LTE }
			,{ ">", BooleanOperatorType.GT }
			,{ ">=", BooleanOperatorType.GTE }
			,{ "=", BooleanOperatorType.EQUALS }
			,{ "%||", BooleanOperatorType.CONTAINS_OR }
			,{"+", BooleanOperatorType.CONDITIONALLY_PRESENT }
		};

		private static Dictionary<BooleanOperatorType, string> pref_op_dict = null;
		public static Dictionary<BooleanOperatorType, string> OperatorToPrefixMapping { 
			get {
				if (pref_op_dict == null) {
					// Every operator appears only once in PrefixToOperatorMapping, so the inverse
					// has no clashing keys.
					pref_op_dict = MIVATIXUtility.CreateInverseDictionary (PrefixToOperatorMapping);
				}

				return pref_op_dict;
			} 
		}

		/// <summary>
		/// Prefix-to-name table for server constraints. The "#" and "=" prefixes both map to an
		/// empty string.
		/// </summary>
		public static Dictionary<string, string> PrefixToServerConstraintMapping { get; } = new Dictionary<string, string> () {
			{ "%||", "containsor" },
			{ ">=", "gte" },
			{ "<=", "lte" },
			{ "<", "lt" },
			{ ">", "gt" },
			{ "+", "null" },
			{ "%", "contains" },
			{ "#", "" },
			{ "=", "" }
		};

		public virtual async Task<List<object>> ExecuteRemoteRequest (bool hydrated = false, bool save_objects = false)
		{
			// Gets the static instance for RecordType, whose LiveSearch runs the remote query.
			var instance = VStatic.For (RecordType);

			var and_exps = new List<BooleanOperatorExpression> ();
			var or_exps = new List<BooleanOperatorExpression> ();
			// OR is passed as the default, so a predicate that is a single bare leaf ends up in
			// or_exps.
			SeparateExpressionTypes (BooleanOperatorType.OR, Predicate, and_exps, or_exps);

			// extract field names from equality expressions and pass those in
			var eq_exps = or_exps;
			var fields = new List<ITMAFieldDescription> ();
			string srch = "";

			// The key may sit on either side of a leaf. Each OR leaf adds its key as a search
			// field and overwrites srch, so the last leaf's value is sent. Under MakeSearchRequest
			// all OR leaves share the same text.
			foreach (var exp in eq_exps) {
				var vie1 = exp.SubExpressions.First () as ValueExpression;
				var vie2 = exp.SubExpressions.Last () as ValueExpression;
				string fldnm = null;

				if (!string.IsNullOrWhiteSpace (vie1.KeyName)) {
					fldnm = vie1.KeyName;
					srch = vie2.Value.ToString ();
				} 
				if (!string.IsNullOrWhiteSpace (vie2.KeyName)) {
					fldnm = vie2.KeyName;
					srch = vie1.Value.ToString ();
				}

				if (!string.IsNullOrWhiteSpace (fldnm)) {
					var lf = new MIVATIXListingField {
						FieldName = fldnm
					};

					fields.Add (lf);
				}
			}

			var and_constraint_exps = new Dictionary<string, object> ();
			foreach (var exp in and_exps) {
				var vie1 = exp.SubExpressions.First () as ValueExpression;
				var vie2 = exp.SubExpressions.Last () as ValueExpression;
				string fldnm = null;
				object val = null;

				// NOTEQUALS has no prefix but is let through here so it can be turned into a "+"
				// constraint below.
				if (OperatorToPrefixMapping.ContainsKey (exp.OperatorType) || exp.OperatorType == BooleanOperatorType.NOTEQUALS) {
					string prefix;
					OperatorToPrefixMapping.TryGetValue (exp.OperatorType, out prefix);
					if (!string.IsNullOrWhiteSpace (vie1.KeyName)) {
						fldnm = vie1.KeyName;
						val = vie2.Value;
					} 
					else {
						fldnm = vie2.KeyName;
						val = vie1.Value;
					}
					// For example, CustomerId = 0 is dropped entirely rather than sent.
					if (fldnm.EndsWith ("Id", StringComparison.Ordinal) && val?.ToString () == "0") {
						// special case - don't include ID=0 constraints
						continue;
					}
					// A NOTEQUALS with a null value becomes "+field" with "1".
					if (val == null && exp.OperatorType == BooleanOperatorType.NOTEQUALS) {
						prefix = "+"; // conditionally null works for NOT NULL since you're just saying "match if null"
						val = "1";
					}
					// Any other operator with a null value gets "+field" with "0".
					if (val == null) {
						prefix = "+";
						val = "0"; // conditionally = 0 is equlivalent to IS NULL
					}
						
					// A NOTEQUALS with a non-null value has no prefix and is skipped.
					if (prefix == null) {
						continue;
					}
					// Produces keys such as ">=Amount" with value "10". The same prefix and field
					// appearing twice makes Add throw.
					and_constraint_exps.Add (prefix + fldnm, val.ToString ());
				}
			}

			// Only the first page is requested, sized to the business object default.
			var additional_args = new Dictionary<string, object> () {
				{ "pageindex", 0 },
				{ "pagesize", MIVATIXBusinessObject.PageSizeDefault },
				{ "saveObjects", save_objects },
				{ "hydrated", hydrated },
				{ "exactMatchSortColumns", ExactMatchSortFields }
			};
			var results = await instance.LiveSearch (srch, fields, and_constraint_exps, additional_args);

			return results.Cast<object>().ToList();
		}

		public List<string> ExactMatchSortFields { get; set; }

		/// <summary>
		/// A null connection falls back to the shared one.
		/// </summary>
		public virtual List<object> ExecuteRequest (MIVATIXDbConnection conn = null)
		{
			if (conn == null) {
				conn = MIVATIXUtility.SharedDbConnection;
			}

			TableMapping mapping = conn.GetMapping (RecordType);
			List<object> bind_list = new List<object> ();
			var query = "SELECT * FROM " + mapping.TableName;

			// Predicate can be empty (if the user hasn't typed any
			// text into the search box or whatever), in which case
			// all records are returned.
			if (Predicate != null && !Predicate.IsEmpty()) {
				// BuildQuery appends each value to bind_list. The @varN names bound below refer to
				// a value's position in that list.
				string pred = Predicate.BuildQuery (bind_list);
				query += " WHERE " + pred;
			}

			// Explicitly used sort order always takes precedence.
			if (SortDescriptors != null && SortDescriptors.Count () > 0) {
				// Field names are inserted into the SQL as given.
				var parts = (from sd in SortDescriptors 
					select sd.FieldName + " " + (sd.IsAscending ? "ASC" : "DESC"));
				query += " ORDER BY " + String.Join (", ", parts);
			}

			// Impose an arbitrary result limit if one was specified.
			if (Limit != 0) {
				// A Limit of 0 means no LIMIT clause.
				query += String.Format (" LIMIT {0}", this.Limit);
			}

			// need to convert arrays, since ADO doesn't have a way for binding arrays
			var array_binds = new List<KeyValuePair<string, object>> ();
			// If bind_list[2] is [4,7], then "@var2" becomes "@var2_0, @var2_1" and each element
			// is bound on its own. The \b keeps @var1 from also matching inside @var12.
			for (int i = 0; i < bind_list.Count(); i++) {
				if (IsArrayForBinding (bind_list [i])) {
					var lstarr = bind_list [i] as System.Collections.IEnumerable;
					if (lstarr != null) {
						var arrlist = new List<string> ();

						foreach (var elem in lstarr) {
							var elem_name = string.Format ("@var{0}_{1}", i, arrlist.Count);
							arrlist.Add (elem_name);
							array_binds.Add (new KeyValuePair<string, object> (elem_name, elem));
						}

						query = Regex.Replace (query, string.Format (@"@var{0}\b", i), string.Join (", ", arrlist));
					}
				}
			}
			var stmt = conn.CreateCommand(query);
			// Scalars are bound by name. Array elements are bound after the command text is final.
			for (int i = 0; i < bind_list.Count(); i++) {
				if (!IsArrayForBinding (bind_list [i])) {
					var bind_var = bind_list[i];
					stmt.Bind(string.Format("@var{0}", i), bind_var);
				}
			}
			foreach (var array_bind in array_binds) {
				stmt.Bind (array_bind.Key, array_bind.Value);
			}

			return stmt.ExecuteQuery<object> (mapping);
		}

		/// <summary>
		/// A string is enumerable but is bound as one value. A null value returns false.
		/// </summary>
		public static bool IsArrayForBinding (object o)
		{
			if (o is string) {
				return false;
			}

			if (o is System.Collections.IEnumerable) {
				return true;
			}

			return false;
		}
	}

	public class MIVATIXSortDescriptorComparer : IComparer<object>
	{
		public List<MIVATIXSortDescriptor> SortDescriptors { get; set; }

		/// <summary>
		/// Tries each descriptor in turn, and the first nonzero result decides. A null value sorts
		/// first when ascending and last when descending. When both values are null, the next
		/// descriptor is tried. Any nonzero CompareTo result is reduced to 1 or -1.
		/// </summary>
		public int Compare (object x, object y)
		{
			foreach (var sd in SortDescriptors) {
				var xval = MIVATIXUtility.GetPropertyPathGeneric (x, sd.FieldName) as IComparable;
				var yval = MIVATIXUtility.GetPropertyPathGeneric (y, sd.FieldName) as IComparable;

				if (xval == null && yval == null) {
					continue;
				} else if (xval == null) {
					return sd.IsAscending ? -1 : 1;
				} else if (yval == null) {
					return sd.IsAscending ? 1 : -1;
				}

				var cmp = xval.CompareTo(yval);
				if (cmp != 0) {
					if (cmp < 0) {
						if (sd.IsAscending) {
							return -1;
						} else {
							return 1;
						}
					} else {
						if (sd.IsAscending) {
							return 1;
						} else {
							return -1;
						}
					}
				}
			}

			return 0;
		}
	}

	/// <summary>
	/// FieldName serves both as an SQL column in ExecuteRequest and as a property path in the
	/// comparer.
	/// </summary>
	public class MIVATIXSortDescriptor
	{
		public string FieldName { get; set; }

		public bool IsAscending { get; set; }
	}
}
