/*
 * Base class for nodes of the predicate tree, and home of the loose comparison rules the in-memory
 * evaluator uses. Subclasses supply IsNull, SQL rendering through BuildQuery, and evaluation
 * through the three-argument EvaluateWithObject; the two-argument overload supplies a bindings
 * list and a zero offset. The static helpers decide truthiness, equality between numbers and
 * bools, and decimal conversion for ordering comparisons.
 */
using System;
using System.Collections.Generic;

namespace EvriDor.DataModel.Expression
{
	public abstract class Expression
	{
		//
		// Fields
		//
		public abstract bool IsNull { get; }

		/// <summary>
		/// Source text of a parsed tree, set on its root by the parser.
		/// </summary>
		public String OriginalParsedExpression { get; set; }

		//
		// Static Methods
		//
		public static bool IsFalsy(Object o)
		{
			return !Expression.IsTruthy(o);
		}

		/// <summary>
		/// A number and a bool compare by truthiness in either order, so IsEqual(0m, false) and
		/// IsEqual(2, true) are both true, and two nulls are equal. Otherwise object.Equals
		/// decides, so differently boxed numbers such as 1 (int) and 1m (decimal) are not equal.
		/// </summary>
		public static bool IsEqual(Object o1, Object o2)
		{
			if (Expression.IsNumeric(o1) && o2 is bool) {
			    bool o2_bool = (bool)o2;
				return Expression.IsTruthy(o1) == o2_bool;
			}
			if (Expression.IsNumeric(o2) && o1 is bool) {
			    bool o1_bool = (bool)o1;
				return Expression.IsTruthy(o2) == o1_bool;
			}
			if (o1 == null) {
				if (o2 == null) {
					return true;
				}
				return false;
			}
			return o1.Equals(o2);
		}

		/// <summary>
		/// True for null, or for a numeric value whose MakeDecimal result is zero.
		/// </summary>
		public static bool IsNullOrZero(Object value)
		{
			if (value == null) {
				return true;
			}
			if (Expression.IsNumeric(value) && Expression.MakeDecimal(value) == decimal.Zero)
			{
				return true;
			}
			return false;
		}

		public static bool IsNumeric(Object value)
		{
			// Covers the built-in integral and floating-point types plus decimal; char and bool
			// are not numeric.
			return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is float || value is double || value is decimal;
		}

		/// <summary>
		/// Converts the types listed below to decimal and returns zero for anything else, including
		/// null and strings. Casting a float or double that is NaN or outside the decimal range
		/// throws OverflowException.
		/// </summary>
		public static decimal MakeDecimal(Object o)
		{
			if (o is int) {
				return (int)o;
			}
			if (o is uint) {
				return (uint)o;
			}
			if (o is float) {
				return (decimal)(float)o;
			}
			if (o is double) {
				return (decimal)(double)o;
			}
			if (o is long) {
				return (long)o;
			}
			if (o is ulong) {
				return (ulong)o;
			}
			if (o is byte) {
				return (byte)o;
			}
			if (o is decimal) {
				return (decimal)o;
			}
			return decimal.Zero;
		}

		/// <summary>
		/// Null, false, blank strings and numeric zero are falsy. Every other value is truthy,
		/// including strings such as "false" or "0".
		/// </summary>
		public static bool IsTruthy(Object o)
		{
		    string o_str;
		    
			if (o == null)
			{
				return false;
			}
			// o.Equals(true) holds only for a boxed bool true, so numbers fall through to the
			// numeric check below.
			if (o.Equals(true))
			{
				return true;
			}
			if (o.Equals(false))
			{
				return false;
			}
			o_str = (o as string);
			if (o_str != null)
			{
				if (string.IsNullOrWhiteSpace(o_str))
				{
					return false;
				}
				return true;
			}
			else
			{
				if (Expression.IsNumeric(o))
				{
					// Any numeric zero, whatever its type, counts as falsy.
					if (Convert.ToDouble(o) == 0.0)
					{
						return false;
					}
					return true;
				}
				return true;
			}
		}

		//
		// Methods
		//
		public abstract string BuildQuery(List<object> bindings);
		/// <summary>
		/// Entry point for evaluation: it starts from a new bindings list when none is given and
		/// from a binding offset of 0.
		/// </summary>
		public object EvaluateWithObject(Object obj, List<object> bindings = null)
		{
		    if (bindings == null) {
		        bindings = new List<object>();
		    }
			int num = 0;
			return this.EvaluateWithObject(obj, bindings, ref num);
		}

		public abstract object EvaluateWithObject(Object obj, List<object> bindings, ref int bindings_offset);
	}
}
