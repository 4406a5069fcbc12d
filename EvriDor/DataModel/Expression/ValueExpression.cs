/*
 * Leaf node of the predicate tree. ValueType selects whether it holds a key (a property path or
 * column name), a literal value, or a raw binding string. In SQL rendering a key is written as it
 * is, a value is appended to the shared bindings list and replaced by a numbered @var placeholder,
 * and a binding string is written verbatim. In evaluation a key is resolved against the object
 * through MIVATIXUtility.GetPropertyPathGeneric, and a value is returned directly.
 */
using System;
using System.Collections.Generic;

namespace EvriDor.DataModel.Expression
{
    /// <summary>
    /// NONE is the ValueType of a ValueExpression created without one of the two factories.
    /// </summary>
    public enum ExpressionValueType
    {
        NONE, 
        KEY,
        VALUE,
        BINDING
    }
	public class ValueExpression : Expression
	{
		//
		// Properties
		//
		public override bool IsNull
		{
			get
			{
				// A key with a blank name, or a value holding null, counts as null, which makes
				// EQUALS and NOTEQUALS render IS NULL or IS NOT NULL. BINDING and NONE nodes never
				// count as null.
				if (this.ValueType == ExpressionValueType.KEY && String.IsNullOrWhiteSpace(this.KeyName)) {
					return true;
				}
				if (this.ValueType == ExpressionValueType.VALUE && this.Value == null) {
					return true;
				}
				return false;
			}
		}

        public ExpressionValueType ValueType { get; set; }
        public String KeyName { get; set; }
		public Object Value { get; set; }
        public String BindingString { get; set; }
		//
		// Static Methods
		//
		public static ValueExpression KeyTypeExpression(String k)
		{
		    // This factory and ValueTypeExpression are the two ways the parser and
		    // MakeBooleanExpression create leaves.
		    return new ValueExpression() {
		        ValueType = ExpressionValueType.KEY,
		        KeyName = k
		    };
		}

		public static ValueExpression ValueTypeExpression(Object v)
		{
		    return new ValueExpression() {
		        ValueType = ExpressionValueType.VALUE,
		        Value = v
		    };
		}

		public override string BuildQuery(List<object> bindings)
		{
			switch (this.ValueType) {
				case ExpressionValueType.KEY:
					return this.KeyName;
				
				case ExpressionValueType.VALUE:
				{
					// The placeholder number is the bindings count before the add, so across one
					// query the first value rendered is @var0, the second @var1, and so on.
					var binding_var_name = "@var" + bindings.Count.ToString();
					bindings.Add(this.Value);
					return binding_var_name;
				}
				
                case ExpressionValueType.BINDING:
                    return BindingString;

				case ExpressionValueType.NONE:
					return "NoValueSet";
					
			}
			return "ERROR - Bad PredicateValueType";
		}

		public override object EvaluateWithObject(object obj, List<object> bindings, ref int bindings_offset)
		{
			switch (this.ValueType) {
				case ExpressionValueType.KEY:
                    // Reads the named property path from the object being evaluated.
                    return MIVATIXUtility.GetPropertyPathGeneric(obj, this.KeyName);

				case ExpressionValueType.VALUE:
					return this.Value;
				
                case ExpressionValueType.BINDING:
                    // A binding string is returned as plain text, not looked up.
                    return BindingString;
                
				case ExpressionValueType.NONE:
					return null;
			}
			throw new NotImplementedException("Not sure why we are here");
		}
	}
}
