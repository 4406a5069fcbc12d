/*
 * Content view that holds no value of its own; it only shows or hides itself based on a boolean
 * business-object field, a version specification and an optional predicate. DataControlInit works
 * out the visibility, and it runs again on ReloadControl and on every change notification, so the
 * view follows later edits. Assigning a container registers the view with that container.
 */
using System;
using Xamarin.Forms;
using EvriDor.DataModel;
using EvriDor.DataModel.Expression;

namespace EvriDor.UI
{
    public class MIVATIXBooleanView : ContentView, ITMADataControl, ITMAUsesLangstring, ITMANotificationListener
    {
        //this prevents uninitiated objects from having to be type checked
        ITMABusinessObjectContainer businessObjectContainer;
        string versionMatch;
        public bool IsDataControlInitCompleted { get; set; }
        public string ScreenName
        {
            get;
            set;
        }
        public string ControlName
        {
            get;
            set;
        }
        public string FieldName { get; set; }
        public bool IsRequired { get; set; }
        public MIVATIXLangstring Langstring { get; set; }
        public ITMABusinessObjectContainer BusinessObjectContainer
        {
            get
            {
                return businessObjectContainer;
            }
            set
            {
                businessObjectContainer = value;
                businessObjectContainer.RegisterDataControl(this);
            }
        }
        /// <summary>
        /// IsVersionMatched is computed once, when the specification is assigned, and it stays true
        /// while no specification is set.
        /// </summary>
        public string VersionMatch { get => versionMatch; set { versionMatch = value; IsVersionMatched = MIVATIXUtility.MatchesVersionSpecification(versionMatch); } }
        public bool HideIfTrue { get; set; }
        /// <summary>
        /// The getter returns the text the predicate was parsed from, not a rebuilt string.
        /// </summary>
        public string VisiblePredicateString { get => VisiblePredicate.OriginalParsedExpression; set => VisiblePredicate = BooleanOperatorExpression.Parse(value); }
        public BooleanOperatorExpression VisiblePredicate { get; set; }

        public string AlwaysRequireIf { get => AlwaysRequireIfPredicate.ToString(); set => AlwaysRequireIfPredicate = BooleanOperatorExpression.Parse(value); }
		public BooleanOperatorExpression AlwaysRequireIfPredicate { get; set; }
        public string SkipValidationIf { get => SkipValidationIfPredicate.ToString(); set => SkipValidationIfPredicate = BooleanOperatorExpression.Parse(value); }
		public BooleanOperatorExpression SkipValidationIfPredicate { get; set; }
        public void ExternalChangeValueToObject(object sender, object value)
        {
            // Values cannot be pushed into this view; it only reflects the business object.
            throw new NotSupportedException("ExternalChangeValueToObject not supported on labesl");
        }
        public virtual void ReloadControl()
        {
            DataControlInit();
            DataControlInitPhaseTwo();
        }
        public virtual bool DataControlInit()
        {
            // The langstring is only looked up when a control name is set.
            if (!String.IsNullOrWhiteSpace(ControlName))
            {
                MIVATIXUtility.SetLangstringOnObject(this);
            }
            bool is_visible = true;
            if(!String.IsNullOrWhiteSpace(FieldName))
            {
                MIVATIXBusinessObject bo = BusinessObjectContainer?.BusinessObject;
                // Only a boxed bool true counts: a string "true" or the number 1 fails
                // Equals(true). A missing business object or an unresolved path also gives false.
                is_visible = bo != null && MIVATIXUtility.GetPropertyPathGeneric(bo, FieldName)?.Equals(true) == true;
                // HideIfTrue inverts the field test, hiding the view only when the value is true.
                if (HideIfTrue)
                {
                    is_visible = !is_visible;
                }
            }
            bool version_matched = IsVersionMatched;
            if (!version_matched)
            {
                // A failed version match hides the view outright. Because is_visible is then
                // false, the predicate below is skipped.
                is_visible = false;
            }
            if(is_visible && VisiblePredicate != null)
            {
                // The predicate result replaces the field result and is inverted again under
                // HideIfTrue. Example with HideIfTrue set: a false field gives true, then a true
                // predicate gives true, which is inverted to hidden.
                is_visible = VisiblePredicate.EvaluateWithObject(BusinessObjectContainer?.BusinessObject).Equals(true);
                if (HideIfTrue)
                {
                    is_visible = !is_visible;
                }
            }
            this.IsVisible = is_visible;
            IsDataControlInitCompleted = true;
            return true;
        }
        public bool ShouldSuppressAutoDisable { get; set; }
        /// <summary>
        /// Visibility is settled in the first phase, so this phase does nothing.
        /// </summary>
        public virtual bool DataControlInitPhaseTwo()
        {
            return true;
        }
        public virtual void DataControlUninit()
        {
            IsDataControlInitCompleted = false;
        }
		public void ReceiveChangeNotification(object o, object selectedObject, object selectedValue, string selectedLabel, MIVATIXNotificationListenerEntry n)
        {
            // Any notified change recomputes visibility; the notification's arguments are not
            // used.
            DataControlInit();
        }
        public event EventHandler ControlManipulated;
        public event EventHandler ControlModified;
        private bool IsVersionMatched { get; set; } = true;
    }
}
