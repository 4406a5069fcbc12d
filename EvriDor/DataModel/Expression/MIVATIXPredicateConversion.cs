/*
 * Plain data holder carrying three strings: a field name, a value to match, and a replacement
 * predicate.
 */
namespace EvriDor.DataModel.Expression
{
    public class MIVATIXPredicateConversion
    {
        public string FieldName { get; set; }

        public string MatchValue { get; set; }

        public string ReplacementPredicate { get; set; }
    }
}
