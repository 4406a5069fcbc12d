/*
 * Extends the SQLite connection to look up business objects by field values, insert or update them
 * by Id, and run typed queries. Each key/value lookup becomes an AND of EQUALS expressions inside
 * a fetch request, and that request builds and runs the SQL on this connection. FindById,
 * FindByUniqueName and HasOtherByUniqueName all use that path and turn any exception into null or
 * false. InsertOrReplaceById relies on FindById to learn the internal key of an already stored
 * row. For types known only at run time, the generic Table and DeleteAll methods are reached
 * through reflection.
 */
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;
using EvriDor.DataModel.Expression;
using SQLite;
using EvriDor.DataModel;

namespace EvriDor.DataModel
{
	public class MIVATIXDbConnection : SQLiteConnection {
		/// <summary>
		/// Opens the database read-write, creates the file if it is missing, and uses a shared
		/// cache. The trailing true is sqlite-net's storeDateTimeAsTicks flag.
		/// </summary>
		public MIVATIXDbConnection (string path)
			: base (path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache, true)
		{
			
		}

		/// <summary>
		/// Returns true only when this call opened the transaction, so nested callers can tell
		/// whether the open transaction is theirs.
		/// </summary>
		public virtual bool AttemptBeginTransaction ()
		{
			if (IsInTransaction) {
				return false;
			}

			BeginTransaction ();

			return true;
		}

		/// <summary>
		/// The as cast gives null both when nothing matched and when the found object is not a T.
		/// </summary>
		public virtual T FindById<T> (object pk) where T : MIVATIXBusinessObject
		{
			return FindById (typeof(T), pk) as T;
		}

		/// <summary>
		/// A nonzero InternalPrimaryKey means the object is already stored, so it is updated as it
		/// is. Otherwise the object is looked up by Id, and it is either updated under the stored
		/// row's key or inserted.
		/// </summary>
		public void InsertOrReplaceById (MIVATIXBusinessObject obj)
		{
			if (obj.InternalPrimaryKey != 0) {
				// we are replacing by internal primary key, yay!
				Update (obj);
			} else {
				MIVATIXBusinessObject found = FindById (obj.GetType (), obj.Id);
				if (found != null) {
					// Update finds its row by this key, so the key must first be copied from the
					// stored record.
					obj.InternalPrimaryKey = found.InternalPrimaryKey;
					Update (obj);
				} else {
					Insert (obj);
				}
			}
		}

		/// <summary>
		/// Only the first row whose Id column matches is returned. The result is null when nothing
		/// matches or the query throws.
		/// </summary>
		public virtual MIVATIXBusinessObject FindById (Type t, object pk)
		{
			var query = "Id";

			try {
				var itms_lst = QueryForRecords (t, query, pk);

				if (itms_lst.Count == 0) {
					return null;
				}

				return itms_lst.First () as MIVATIXBusinessObject;
			} catch (Exception) {
				return null;
			}
		}

		/// <summary>
		/// Works like FindById, but matches on any column named by fieldName.
		/// </summary>
		public virtual MIVATIXBusinessObject FindByUniqueName (Type t, string fieldName, object value)
		{
			try {
				var itms_lst = QueryForRecords (t, fieldName, value);

				if (itms_lst.Count == 0) {
					return null;
				}

				return itms_lst.First () as MIVATIXBusinessObject;
			} catch (Exception) {
				return null;
			}
		}

		/// <summary>
		/// Same contract as FindByUniqueName, but only tells whether a record other than the one with
		/// the given id holds the value, so a stored record is never its own duplicate.
		/// </summary>
		public virtual bool HasOtherByUniqueName (Type t, string fieldName, object value, long id)
		{
			try {
				// If records with Id 5 and 7 both hold the value and id is 5, this returns true.
				// If only record 5 holds it, this returns false.
				return QueryForRecords (t, fieldName, value).Exists (o => (o as MIVATIXBusinessObject).Id != id);
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// A null dictionary means no filter.
		/// </summary>
		public virtual List<T> QueryForRecords<T> (Dictionary<string,object> d = null)
		{
			return QueryForRecords (typeof(T), d).Cast<T> ().ToList ();
		}

		public virtual List<object> QueryForRecords (Type t)
		{
			return QueryForRecords (t, new Dictionary<string,object> ());
		}

		/// <summary>
		/// Each pair becomes a key = value test, and all the tests are ANDed together. For example,
		/// {Id:5, Name:"x"} becomes Id = 5 AND Name = "x".
		/// </summary>
		public virtual List<object> QueryForRecords (Type t, Dictionary<string, object> query = null)
		{
			MIVATIXFetchRequest req = new MIVATIXFetchRequest();
			BooleanOperatorExpression exp = new BooleanOperatorExpression();
			exp.OperatorType = BooleanOperatorType.AND;
			if (query != null) {
				foreach (var kvp in query) {
					var and_subexp = new BooleanOperatorExpression() {
						OperatorType = BooleanOperatorType.EQUALS,
						SubExpressions = new List<Expression.Expression>() {
							ValueExpression.KeyTypeExpression(kvp.Key),
							ValueExpression.ValueTypeExpression(kvp.Value)
						}
					};
					exp.SubExpressions.Add(and_subexp);
				}
			}
			req.Predicate = exp;
			req.RecordType = t;
			return req.ExecuteRequest(this);
		}

		public virtual List<object> QueryForRecords (Type t, string key, object val)
		{
			return QueryForRecords(t, new Dictionary<string, object>() { { key, val } });
		}

		public virtual List<object> QueryForRecords (MIVATIXFetchRequest req) {
			return req.ExecuteRequest(this);
		}

		/// <summary>
		/// The clause text goes into the SQL as given, with no parameters bound. A blank clause
		/// returns every row of the table.
		/// </summary>
		public virtual List<object> QueryForRecords (Type t, string where_clause)
		{
			TableMapping mapping = GetMapping (t);

			var query = "SELECT * FROM " + mapping.TableName;

			if (!string.IsNullOrWhiteSpace (where_clause)) {
				query += " WHERE " + where_clause;
			}

			var itms_lst = CreateCommand (query).ExecuteQuery<object> (mapping);

			return itms_lst;
		}

		/// <summary>
		/// Calls the generic Table method through reflection because the type is only known at run
		/// time; the table query of a business-object type is handed back as its rows.
		/// </summary>
		public virtual IEnumerable<MIVATIXBusinessObject> GenericQuery (Type t)
		{
			var method = this.GetType().GetRuntimeMethod ("Table", new Type[] { });

			var genMethod = method.MakeGenericMethod (new Type[] { t });

			return genMethod.Invoke (this, new object[] { }) as IEnumerable<MIVATIXBusinessObject>;
		}

		/// <summary>
		/// Uses the same reflection path as GenericQuery to call the parameterless DeleteAll closed
		/// over t, which empties that type's table.
		/// </summary>
		public virtual void DeleteAllRecords (Type t)
		{
			var method = this.GetType().GetRuntimeMethod ("DeleteAll", new Type[] { });
			var genMethod = method.MakeGenericMethod (new Type[] { t });
			genMethod.Invoke (this, new object[] { });
		}
	}
}
