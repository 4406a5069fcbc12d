/*
 * Contract for a control bound to one named field of its container's business object. Its
 * lifecycle has two init phases, a completion flag and an uninit; it reloads on demand, accepts
 * values pushed from outside, and raises manipulated and modified events. Two
 * BooleanOperatorExpression predicates are exposed, one to always require the field and one to
 * skip its validation.
 */
using System;
using EvriDor.DataModel.Expression;
using Xamarin.Forms;

namespace EvriDor.UI
{
    public interface ITMADataControl : ITMAUsesLangstring
    {
        // Field name
		String FieldName { get; set; }
		Boolean IsRequired { get; set; }
        
        ITMABusinessObjectContainer BusinessObjectContainer { get; set; }

        Boolean IsDataControlInitCompleted { get; set; }
        // Requirements
        void ReloadControl();
        Boolean DataControlInit();
        Boolean DataControlInitPhaseTwo();
        void DataControlUninit();

        void ExternalChangeValueToObject(Object sender, Object value);

        event EventHandler ControlManipulated;
        event EventHandler ControlModified;

		Boolean ShouldSuppressAutoDisable { get; set; }
		
		BooleanOperatorExpression AlwaysRequireIfPredicate { get; }
		
		BooleanOperatorExpression SkipValidationIfPredicate { get; }
    }
}
