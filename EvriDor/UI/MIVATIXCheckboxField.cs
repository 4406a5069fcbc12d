/*
 * Shows a CheckBox and a label in a horizontal row and keeps a boolean field of the container's
 * business object in step with it. DataControlInit reads the field as a bool, or else treats the
 * string "1" as checked, and sets the box with its change handler detached so loading is not taken
 * as an edit. A user tap runs PushValueChanges, which writes the value back, marks the container
 * changed, informs notification listeners and raises the control events. Whether the control is
 * enabled comes from the langstring, then from the EnableIf predicate in edit mode, and each
 * IsEnabled change restyles the box and the label. ReceiveChangeNotification lets other controls
 * make this one reload or take a new value.
 */
using System;
using Xamarin.Forms;
using EvriDor.DataModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvriDor.DataModel.Expression;

namespace EvriDor.UI
{
    public class MIVATIXCheckboxField : StackLayout, ITMADataControl, ITMAUsesLangstring, ITMANotificationListener
    {

        private ITMABusinessObjectContainer businessObjectContainer;

        public CheckBox CheckboxControl { get; set; } = new CheckBox 
        { 
            VerticalOptions = LayoutOptions.Center,
            Color = MIVATIXWidgetColorPalette.ICON_COLOR 
        };
        /// <summary>
        /// The negative left margin shifts the label 6 units toward the box, closing up the gap
        /// between them.
        /// </summary>
        public MIVATIXLabel Label { get; set; } = new MIVATIXLabel 
        { 
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(-6, 0, 0, 0),  
            FontSize = 14 
        };

        /// <summary>
        /// IsEnabled still has its default of true here, so the box starts enabled and in the
        /// normal icon color.
        /// </summary>
        public MIVATIXCheckboxField ()
		{
			CheckboxControl.CheckedChanged += MIVATIXCheckboxField_Checked;
            CheckboxControl.IsEnabled = IsEnabled;
            CheckboxControl.Color = CheckboxControl.IsEnabled ? MIVATIXWidgetColorPalette.ICON_COLOR : MIVATIXWidgetColorPalette.DISABLED_ICON_COLOR;
            this.Orientation = StackOrientation.Horizontal;
			this.Children.Add(CheckboxControl);
			this.Children.Add(Label);
        }

        public event EventHandler ControlManipulated;
        public event EventHandler ControlModified;

        public string Text { get { return Label.Text; } set { Label.Text = value; } }
        public bool ShouldSuppressAutoDisable { get; set; }
        public string TextControlName { get { return Label.ControlName; } set { Label.ControlName = value; } }
        public bool IsDataControlInitCompleted { get; set; }
        /// <summary>
        /// Set to true on the first user change and never set back to false within this class.
        /// </summary>
        public bool WasValueChangedByUser { get; set; }

        public string FieldName { get; set; }
        public bool IsRequired { get; set; }
        public string ScreenName { get; set; }
        public string ControlName { get; set; }
        public MIVATIXLangstring Langstring { get; set; }
        /// <summary>
        /// Parsed into EnableIfPredicate, which is evaluated only during DataControlInit.
        /// </summary>
        public string EnableIf
        {
            get
            {
                return EnableIfPredicate?.ToString();
            }
            set
            {
                EnableIfPredicate = BooleanOperatorExpression.Parse(value);
            }
        }
        public BooleanOperatorExpression EnableIfPredicate { get; set; }

        public ITMABusinessObjectContainer BusinessObjectContainer
        {
            get
            {
                return businessObjectContainer;
            }
            set
            {
                businessObjectContainer = value;
                // Registration runs on each assignment, so the container learns of this control
                // when it is attached.
                businessObjectContainer.RegisterDataControl(this);
            }
        }

        public void ExternalChangeValueToObject(object sender, object value)
        {

        }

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

        private void MIVATIXCheckboxField_Checked(object o, CheckedChangedEventArgs e)
		{
			// Pushes with from_manipulation true, so both ControlManipulated and ControlModified
			// are raised.
			WasValueChangedByUser = true;
			this.PushValueChanges(true);
		}
        
		private void MIVATIXCheckboxField_Toggled(object sender, ToggledEventArgs e)
		{
			WasValueChangedByUser = true;
			this.PushValueChanges(true);
		}

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
            // The base call runs first so the new IsEnabled value is in place before the box and
            // label are restyled from it.
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsEnabled")
			{
				ManageEnableDisableFeatures();
			}
		}

		public void ManageEnableDisableFeatures()
		{
            CheckboxControl.IsEnabled = IsEnabled;
			if (Label != null)
			{
				// An enabled control gets a bold label in the normal text color; a disabled one
				// gets italic text in the disabled color.
				Label.FontAttributes = IsEnabled ? FontAttributes.Bold : FontAttributes.Italic;
				Label.TextColor = IsEnabled ? MIVATIXWidgetColorPalette.LabelTextColor : MIVATIXWidgetColorPalette.DisabledTextColor;
			}
            CheckboxControl.Color = IsEnabled ? MIVATIXWidgetColorPalette.ICON_COLOR : MIVATIXWidgetColorPalette.DISABLED_ICON_COLOR;
        }

		/// <summary>
		/// Reads the box only, so it reflects what is shown even before the value is pushed to the
		/// business object.
		/// </summary>
		public bool IsChecked
		{
			get
			{
				return CheckboxControl.IsChecked;
			}
		}

		public virtual void ReloadControl()
		{
			DataControlInit();
			DataControlInitPhaseTwo();
		}

		public bool DataControlInit()
		{
            MIVATIXUtility.SetLangstringOnObject(this);
            // The langstring can hide or disable the control; the EnableIf check below runs
            // afterwards and so overrides its IsEnabled.
            if (Langstring != null)
            {
                this.IsVisible = Langstring.IsVisible;
                this.IsEnabled = Langstring.IsEnabled;
            }

            // BusinessObjectContainer must be assigned before this runs, since it is dereferenced
            // directly; any predicate result other than boolean true disables the control.
            if (EnableIfPredicate != null && BusinessObjectContainer.IsEditMode)
            {
                this.IsEnabled = EnableIfPredicate.EvaluateWithObject(BusinessObjectContainer.BusinessObject).Equals(true);
            }

            bool? cb_val = null;

			if (BusinessObjectContainer.BusinessObject != null)
			{
				// A field whose value is not a bool gives null here and falls through to the
				// string check.
				cb_val = BusinessObjectContainer.BusinessObject.GetPropertyGeneric(FieldName) as bool?;
			}

			if (cb_val == null)
			{
				string raw_val = BusinessObjectContainer?.BusinessObject?.GetPropertyAsString(FieldName);
				// Only the text "1" counts as checked: a stored "0", any other text or a missing
				// object gives false, so cb_val is never null after this step.
				cb_val = (raw_val == "1");
			}
			// The handler is detached while loading so that setting IsChecked does not write back,
			// mark the object changed or set WasValueChangedByUser.
			CheckboxControl.CheckedChanged -= MIVATIXCheckboxField_Checked;
			CheckboxControl.IsChecked = cb_val ?? false;
			CheckboxControl.CheckedChanged += MIVATIXCheckboxField_Checked;
            ManageEnableDisableFeatures();

            IsDataControlInitCompleted = true;
            return true;
		}

		public bool DataControlInitPhaseTwo()
		{
			return true;
		}

		public void DataControlUninit()
		{
            IsDataControlInitCompleted = false;
        }

		public void PushValueChanges(bool from_manipulation = false)
		{
			// With no container or business object, the write and the change mark are skipped, but
			// listeners and ControlModified still fire.
			BusinessObjectContainer?.BusinessObject?.SetPropertyGeneric(FieldName, CheckboxControl.IsChecked);
			BusinessObjectContainer?.BusinessObjectDidChange(true);
			MIVATIXUtility.ProcessNotificationListeners(this, null, NotificationListeners);
			if (from_manipulation)
			{
				ControlManipulated?.Invoke(this, EventArgs.Empty);
			}
            ControlModified?.Invoke(this, EventArgs.Empty);
		}
        
        public List<MIVATIXNotificationListenerEntry> NotificationListeners { get; set; } = new List<MIVATIXNotificationListenerEntry>();

        public virtual void ReceiveChangeNotification(object o, object notifSelectedObject, object notifSelectedValue, string notifSelectedLabel, MIVATIXNotificationListenerEntry n)
        {
            if (notifSelectedObject != null)
            {
                // Notifications with a null selected object are ignored; otherwise a reload-only
                // entry reloads and an overwrite entry sets the value.
                if (n.IsReloadOnly)
                {
                    ReloadControl();
                }
                else if (n.ShouldOverwriteValue)
                {
                    // notifSelectedValue must be non-null here; any value other than boolean true
                    // unchecks the box.
                    CheckboxControl.IsChecked = notifSelectedValue.Equals(true);
                    PushValueChanges();
                }
            }
        }
    }
}
