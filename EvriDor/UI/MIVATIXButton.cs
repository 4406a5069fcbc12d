/*
 * A Xamarin.Forms button with a fixed look that joins the data-control lifecycle used by the
 * business-object containers. Assigning BusinessObjectContainer registers the button with that
 * container. DataControlInit then looks up the button's langstring through MIVATIXUtility and,
 * when one is found, uses its text as the caption. FieldName, IsRequired, the validation
 * predicates and the two events are held to satisfy ITMADataControl, but the button itself never
 * reads or raises them.
 */
using System;
using EvriDor.DataModel;
using Xamarin.Forms;
using EvriDor.DataModel.Expression;

namespace EvriDor.UI
{
	public class MIVATIXButton: Xamarin.Forms.Button, ITMADataControl, ITMAUsesLangstring
	{
		public MIVATIXButton()
		{
			// The constructor sets the default look; XAML property setters run after construction,
			// so a page can still override any of these values.
			this.BackgroundColor = Color.FromHex("#158CD8");
			this.TextColor = Color.White;
			this.BorderWidth = 0;
			this.CornerRadius = 2;
			this.FontSize = 14;
			this.FontAttributes = FontAttributes.Bold;
			this.HeightRequest = 40;
        }

        /// <summary>
        /// Holds an arbitrary value next to the button with one-way binding; the button itself
        /// never reads it.
        /// </summary>
        public static readonly BindableProperty ExtraDataProperty = BindableProperty.Create(nameof(ExtraData), typeof(object), typeof(ButtonWithData), null, BindingMode.OneWay);
        public object ExtraData
        {
            get { return GetValue(ExtraDataProperty); }
            set { SetValue(ExtraDataProperty, value); }
        }

        private ITMABusinessObjectContainer businessObjectContainer;
        public ITMABusinessObjectContainer BusinessObjectContainer
        {
            get
            {
                return businessObjectContainer;
            }
            // Each assignment registers again; for a MIVATIXBusinessObjectView container the
            // registry is a HashSet, so repeats add nothing.
            set {
                businessObjectContainer = value;
                businessObjectContainer.RegisterDataControl(this);
            }
        }


        public bool IsDataControlInitCompleted { get; set; }
        public string ScreenName { get; set; }
        public string ControlName { get; set; }
        public string FieldName { get; set; }
        public bool IsRequired { get; set; }

        public MIVATIXLangstring Langstring { get; set; }

        public bool DataControlInit()
        {
            MIVATIXUtility.SetLangstringOnObject(this);
            // With no langstring found, the Text already set on the button is left as it is.
            if (Langstring != null)
            {
                this.Text = Langstring.Langstring;
            }

            IsDataControlInitCompleted = true;
            return true;
        }

        public virtual void ReloadControl()
        {
            // Phase two does nothing here, so a reload amounts to redoing the langstring lookup.
            DataControlInit();
            DataControlInitPhaseTwo();
        }

        public bool DataControlInitPhaseTwo()
        {
            return true;
        }

        public void DataControlUninit()
        {
            IsDataControlInitCompleted = false;
        }

        public void ExternalChangeValueToObject(object sender, object value)
        {

        }

		/// <summary>
		/// The string form is parsed into AlwaysRequireIfPredicate, and the getter returns the
		/// predicate's text form.
		/// </summary>
		public string AlwaysRequireIf
		{
			get
			{
				return AlwaysRequireIfPredicate.ToString();
			}
			set
			{
				AlwaysRequireIfPredicate = BooleanOperatorExpression.Parse(value);
			}
		}

		public BooleanOperatorExpression AlwaysRequireIfPredicate { get; set; }

		public string SkipValidationIf
		{
			get
			{
				return SkipValidationIfPredicate.ToString();
			}
			set
			{
				SkipValidationIfPredicate = BooleanOperatorExpression.Parse(value);
			}
		}

		public BooleanOperatorExpression SkipValidationIfPredicate { get; set; }

        public bool ShouldSuppressAutoDisable { get; set; }
        public event EventHandler ControlManipulated;
        public event EventHandler ControlModified;
    }
}
