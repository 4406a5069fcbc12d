/*
 * Shows read-only text that comes either from a translated langstring or from a property of the
 * business object, and can open a zoom on double tap. DataControlInit translates first, then adds
 * the zoom gesture and hides the label when its langstring is not visible. Last, it loads the
 * FieldName property, which replaces any translated text. Value changes from outside are refused.
 */
using System;
using Xamarin.Forms;
using EvriDor.DataModel;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace EvriDor.UI
{
    public class MIVATIXLabel : Label, ITMAUsesLangstring, ITMADataControl, ITMAZoomableControl
    {
        ITMABusinessObjectContainer businessObjectContainer;

        public IList<MIVATIXZoomField> ZoomFields { get; set; } = new List<MIVATIXZoomField>();

        /// <summary>
        /// Narrows the vertical margins and sets the shared label colour and a 15-point font.
        /// </summary>
        public MIVATIXLabel()
        {
            this.Margin = new Thickness(0, -2, 0, -5);
            this.TextColor = MIVATIXWidgetColorPalette.LabelTextColor;
            this.FontSize = 15;
        }

        public bool IsDataControlInitCompleted { get; set; }
        public bool IsRequired { get; set; }
        public string ScreenName { get; set; }
        public string ControlName { get; set; }
        public string FieldName { get; set; }
        public MIVATIXLangstring Langstring { get; set; }

        public ITMABusinessObjectContainer BusinessObjectContainer
        {
            get
            {
                return this.businessObjectContainer;
            }    
            set
            {
                this.businessObjectContainer = value;
                // Every assignment registers this label with the new container.
                this.businessObjectContainer.RegisterDataControl(this);
            }
        }
        public bool ShouldSuppressAutoDisable { get; set; }
        public string AlwaysRequireIf
        {
            get
            {
                return this.AlwaysRequireIfPredicate.ToString();
            }
            set
            {
                this.AlwaysRequireIfPredicate = EvriDor.DataModel.Expression.BooleanOperatorExpression.Parse(value);
            }
        }
        public EvriDor.DataModel.Expression.BooleanOperatorExpression AlwaysRequireIfPredicate { get; set; }
        public string SkipValidationIf
        {
            get
            {
                return this.SkipValidationIfPredicate.ToString();
            }
            set
            {
                this.SkipValidationIfPredicate = EvriDor.DataModel.Expression.BooleanOperatorExpression.Parse(value);
            }
        }
        public EvriDor.DataModel.Expression.BooleanOperatorExpression SkipValidationIfPredicate { get; set; }

        /// <summary>
        /// Labels only display values, so a value change from outside always throws
        /// NotSupportedException.
        /// </summary>
        public void ExternalChangeValueToObject(object sender, object value)
        {
            throw new NotSupportedException("ExternalChangeValueToObject not supported on labesl");
        }

        /// <summary>
        /// Does nothing without a ControlName. When SetLangstringOnObject yields a Langstring, its
        /// text becomes Text; otherwise SetLangstringOnObject is called once more and Text is left
        /// as it was.
        /// </summary>
        public void TryTranslate ()
        {
            if (!string.IsNullOrWhiteSpace(ControlName))
            {
                MIVATIXUtility.SetLangstringOnObject(this);
                if (Langstring != null)
                {
                    Text = Langstring.Langstring;
                }
                else
                {
                    MIVATIXUtility.SetLangstringOnObject(this);
                }
            }
        }

        public virtual void ReloadControl()
        {
            this.DataControlInit();
            this.DataControlInitPhaseTwo();
        }

        public virtual bool DataControlInit()
        {
            TryTranslate();

            // The GestureRecognizers.Count check stops repeated inits from stacking zoom taps, but
            // it also skips the zoom tap if any other recognizer is already attached.
            if (this.ZoomTypeName != null && this.GestureRecognizers.Count == 0)
            {
                var tap = new TapGestureRecognizer
                {
                    Command = new Command(async obj =>
                    {
                        await this.PerformZoom();
                    }),
                    NumberOfTapsRequired = 2
                };

                this.GestureRecognizers.Add(tap);
            }

            if (Langstring != null && !Langstring.IsVisible)
            {
                IsVisible = false;
            }

            // Reads BusinessObjectContainer without a check, so a FieldName needs a container to
            // be set.
            if (!string.IsNullOrWhiteSpace(FieldName))
            {
                Text = MIVATIXUtility.GetPropertyPathAsString(BusinessObjectContainer.BusinessObject, FieldName);
            }

            this.IsDataControlInitCompleted = true;
            return true;
        }

        public virtual bool DataControlInitPhaseTwo()
        {
            return true;
        }

        /// <summary>
        /// Only clears the flag; the text and the gesture stay.
        /// </summary>
        public virtual void DataControlUninit()
        {
            this.IsDataControlInitCompleted = false;
        }

        /// <summary>
        /// Declared to meet ITMADataControl; nothing in this class raises either event.
        /// </summary>
        public event EventHandler ControlManipulated;

        public event EventHandler ControlModified;

        public string ZoomTypeName { get; set; }
        public string ZoomScreen { get; set; }
        public string ZoomMenuAccess { get; set; }

        public bool CanPerformZoom => MIVATIXUtility.CanPerformZoom(this);

        public bool IsZoomableField => MIVATIXUtility.IsZoomableField(this);

        public async Task PerformZoom()
        {
            await MIVATIXUtility.PerformZoom(this);
        }
    }
}
