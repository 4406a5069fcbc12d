/*
 * Styled button that takes part in the data-control protocol only to get its text from a
 * langstring. It has no field value, and values pushed to it are ignored.
 */
using System;
using Xamarin.Forms;
using EvriDor.DataModel;
using EvriDor.DataModel.Expression;

namespace EvriDor.UI
{
    public class RPButton : Button, ITMADataControl, ITMAUsesLangstring
    {
        ITMABusinessObjectContainer businessObjectContainer;
        public RPButton()
        {
            // The background is the palette blue when IsRPGo holds, and a fixed hex blue
            // otherwise.
            this.BackgroundColor = MIVATIXUtility.IsRPGo ? MIVATIXWidgetColorPalette.RPBlue : Color.FromHex("#158CD8");
            this.TextColor = Color.White;
            this.BorderWidth = 0;
            this.CornerRadius = 2;
            this.FontSize = 16;
            this.FontAttributes = FontAttributes.Bold;
            this.HeightRequest = 40;
            // This later assignment replaces the radius of 2 set above, so the palette value is
            // the one used.
            this.CornerRadius = MIVATIXWidgetColorPalette.WIDGET_CORNER_RADIUS;
        }
        public virtual void ReloadControl()
        {
            DataControlInit();
            DataControlInitPhaseTwo();
        }
        public bool DataControlInit()
        {
            // Unlike MIVATIXBooleanView, this lookup runs even without a control name. Text
            // changes only when a langstring is found, so otherwise the text set elsewhere stays.
            MIVATIXUtility.SetLangstringOnObject(this);
            if (Langstring != null)
            {
                this.Text = Langstring.Langstring;
            }
            IsDataControlInitCompleted = true;
            return true;
        }
        public bool DataControlInitPhaseTwo()
        {
            // The button has nothing to do in the second phase.
            return true;
        }
        public void DataControlUninit()
        {
            IsDataControlInitCompleted = false;
        }
        /// <summary>
        /// Pushed values are dropped silently, whereas MIVATIXBooleanView throws.
        /// </summary>
        public void ExternalChangeValueToObject(object sender, object value)
        {
        }
        public ITMABusinessObjectContainer BusinessObjectContainer
        {
            get
            {
                return businessObjectContainer;
            }
            set
            {
                businessObjectContainer = value;
                // Assigning a container registers the button with it as a data control.
                businessObjectContainer.RegisterDataControl(this);
            }
        }
        public bool IsDataControlInitCompleted { get; set; }
        public string ScreenName { get; set; }
        public string ControlName { get; set; }
        public string FieldName { get; set; }
        public bool IsRequired { get; set; }
        public MIVATIXLangstring Langstring { get; set; }
        /// <summary>
        /// Both predicate getters call ToString on the parsed predicate rather than returning the
        /// source text.
        /// </summary>
        public string AlwaysRequireIf { get => AlwaysRequireIfPredicate.ToString(); set => AlwaysRequireIfPredicate = BooleanOperatorExpression.Parse(value); }
		public BooleanOperatorExpression AlwaysRequireIfPredicate { get; set; }
        public string SkipValidationIf { get => SkipValidationIfPredicate.ToString(); set => SkipValidationIfPredicate = BooleanOperatorExpression.Parse(value); }
		public BooleanOperatorExpression SkipValidationIfPredicate { get; set; }
        public bool ShouldSuppressAutoDisable { get; set; }
        public event EventHandler ControlManipulated;
        public event EventHandler ControlModified;
    }
}
