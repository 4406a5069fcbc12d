/*
 * Edits an optional date, with an optional time of day, and writes it to a named field of the
 * business object held by its container. LoadDateView builds a framed row of a no-date label, a
 * DatePicker, a TimePicker, two separators and a calendar button. The SelectedDateTime setter is
 * the one place that stores the value; it also copies the value into the pickers and toggles what
 * is shown. User actions (picking a date, changing the time, pressing the calendar button) end in
 * PushValueChanges, which writes the value back, notifies the container, revalidates and raises
 * the events. DataControlInit loads the first value, and the TimeFieldActive flag keeps picker
 * events caused by code from being read back as user edits.
 */
using System;
using EvriDor.DataModel;
using EvriDor.DataModel.Expression;
using Xamarin.Forms;

namespace EvriDor.UI
{
    /// <summary>
    /// Implements ITMADataControl so a container can register it and drive init and uninit;
    /// IsEnabled changes repaint it through the handler wired in the constructor.
    /// </summary>
    public class MIVATIXDatePicker : StackLayout, ITMADataControl, ITMAUsesLangstring
    {
        /// <summary>
        /// Backing store for SelectedDateTime; null means no date is set, which hides the date
        /// picker and shows the no-date label.
        /// </summary>
        private DateTime? selectedDateTime = null;
        /// <summary>
        /// Assigned only through BusinessObjectContainer, whose setter also registers this control
        /// with the container.
        /// </summary>
        private ITMABusinessObjectContainer businessObjectContainer = null;

        public bool IsValid { get; set; } = true;
        /// <summary>
        /// Handed to MIVATIXUtility.ProcessNotificationListeners on every PushValueChanges, whether
        /// or not FieldName is set.
        /// </summary>
        public System.Collections.Generic.List<MIVATIXNotificationListenerEntry> NotificationListeners { get; set; } =
            new System.Collections.Generic.List<MIVATIXNotificationListenerEntry>();

        /// <summary>
        /// Raised only when PushValueChanges is called with from_manipulation true (user edits and
        /// ClearDate), and always before ControlModified.
        /// </summary>
        public event EventHandler ControlManipulated;
        /// <summary>
        /// Raised on every PushValueChanges, including the plain push from the calendar button.
        /// </summary>
        public event EventHandler ControlModified;

        public MIVATIXDatePicker()
        {
            this.Orientation = StackOrientation.Horizontal;

            // The child views must exist before ResetupDateView styles them, so building comes
            // first.
            LoadDateView();
            ResetupDateView();

            // Colours, separators and the calendar button all depend on IsEnabled, so they are
            // re-applied whenever it changes.
            this.PropertyChanged += (sender3, evt) =>
            {
                if (evt.PropertyName == "IsEnabled")
                {
                    ResetupDateView();
                }
            };
        }

        /// <summary>
        /// Clearing through the setter also hides the pickers via SetDateVisibility; the null is
        /// then written to the bound field as a manipulation.
        /// </summary>
        public void ClearDate()
        {
            SelectedDateTime = null;
            PushValueChanges(true);
        }

        /// <summary>
        /// Round-trips the pickers through the setter; GetResultValueAsLocal returns null while the
        /// date picker is hidden, so a hidden picker clears the value.
        /// </summary>
        void ReadDateFromFields()
        {
            SelectedDateTime = GetResultValueAsLocal();
        }

        /// <summary>
        /// Shared by the time handler, the date handler and the calendar button: marks the change
        /// as the user's, re-reads the pickers into SelectedDateTime and pushes the result out as a
        /// manipulation.
        /// </summary>
        void PerformPostTimeSelectionActions()
        {
            UserChangedValue = true;
            ReadDateFromFields();
            PushValueChanges(true);
        }

        /// <summary>
        /// TimeFieldActive is false while the SelectedDateTime setter assigns DateField.Date, so a
        /// date set by code skips re-reading the pickers; once init is complete it still pushes the
        /// stored value.
        /// </summary>
        void DateField_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (TimeFieldActive)
            {
                PerformPostTimeSelectionActions();
            }
            else if (IsDataControlInitCompleted)
            {
                PushValueChanges(true);
            }
        }

        public MIVATIXWidgetColorPalette CurrentColorPalette
        {
            get { return !IsEnabled ? MIVATIXWidgetColorPalette.Disabled : MIVATIXWidgetColorPalette.EnabledNonEnterable; }
        }

        public Page CurrentPage
        {
            get
            {
                // Used by ValidateAndUpdateLook to pass the hosting page to the validation helper.
                return MIVATIXUtility.FindContainingPage(this);
            }
        }
        /// <summary>
        /// Re-applies palette colours and visibility from the current IsEnabled and
        /// SelectedDateTime; runs at construction, on each IsEnabled change and at the end of
        /// DataControlInit. The calendar icon offers "add" with no date and "remove" with one.
        /// </summary>
        void ResetupDateView()
        {
            var palette = CurrentColorPalette;
            InternalFrame.BorderColor = palette.BorderColor;
            InternalFrame.BackgroundColor = palette.BackgroundColor;
            InternalSeparator1.BackgroundColor = palette.SeparatorColor;
            InternalSeparator2.BackgroundColor = palette.SeparatorColor;
            CalendarButton.Source = SelectedDateTime.HasValue ? MIVATIXIconSource.CALENDAR_REMOVE_FILLED : MIVATIXIconSource.CALENDAR_ADD_FILLED;
            TimeField.BackgroundColor = palette.BackgroundColor;
            TimeField.TextColor = palette.TextColor;
            DateField.BackgroundColor = palette.BackgroundColor;
            DateField.TextColor = palette.TextColor;
            NoDateLabel.IsVisible = !SelectedDateTime.HasValue;

            InternalSeparator1.IsVisible = IsEnabled;

            CalendarButton.IsVisible = IsEnabled;

            // The label is padded only while visible, to offset the calendar button's width.
            if (NoDateLabel.IsVisible)
            {
                CenterNoDateLabel();
            }
            // The second separator sits between the time picker and the button, so it shows only
            // when a date is shown and the button is visible.
            InternalSeparator2.IsVisible = !NoDateLabel.IsVisible && IsEnabled;
        }

        void LoadDateView()
        {
            // Inner row with zero spacing, so gaps between parts come only from the separators'
            // margins.
            var stackLayout = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = MIVATIXWidgetColorPalette.WIDGET_HEIGHT };
            InternalStackLayout = stackLayout;

            var frame = new Frame()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Padding = MIVATIXWidgetColorPalette.WIDGET_INTERNAL_PADDING,
                CornerRadius = MIVATIXWidgetColorPalette.WIDGET_CORNER_RADIUS,
                HeightRequest = MIVATIXWidgetColorPalette.WIDGET_HEIGHT
            };
            InternalFrame = frame;

            InternalSeparator1 = new BoxView()
            {
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(6, 3)
            };
            InternalSeparator2 = new BoxView()
            {
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(6, 3)
            };
            // The frame wraps the inner row, and only the frame is added to this control's own
            // children.
            frame.Content = InternalStackLayout;

            Children.Add(frame);

            // Shown in place of the pickers when no date is set; the text comes from the
            // translation table, with the English text as fallback.
            var noDateLabel = new Label()
            {
                Text =
                    MIVATIXUtility.Translate("iPadSystemMessages/msgNoDateSet", "No Date Set"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 15,
                TextColor = MIVATIXWidgetColorPalette.LabelTextColor
            };
            NoDateLabel = noDateLabel;
            InternalStackLayout.Children.Add(noDateLabel);

            var dateField = new DatePicker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 15
            };
            DateField = dateField;
            InternalStackLayout.Children.Add(dateField);

            // Subscribed once here; the handler uses TimeFieldActive and
            // IsDataControlInitCompleted to tell user edits from changes made by code.
            DateField.DateSelected += DateField_DateSelected;

            InternalStackLayout.Children.Add(InternalSeparator1);

            var timeField = new TimePicker
            {
                HorizontalOptions = dateField.HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 15
            };
            TimeField = timeField;
            InternalStackLayout.Children.Add(TimeField);

            // PropertyChanged fires for every property, so the handler filters for the Time
            // property.
            TimeField.PropertyChanged += TimeField_PropertyChanged;

            InternalStackLayout.Children.Add(InternalSeparator2);

            // Calendar button, a 32-unit square (ButtonWidth) with margins 4 left and 8 right;
            // CenterNoDateLabel reuses these numbers for the label padding.
            var topButtonBar = new MIVATIXVectorButton();
            topButtonBar.HeightRequest = ButtonWidth;
            topButtonBar.WidthRequest = ButtonWidth;
            topButtonBar.Margin = new Thickness(4, 0, 8, 0);
            topButtonBar.VerticalOptions = LayoutOptions.Center;
            topButtonBar.HorizontalOptions = LayoutOptions.Center;
            topButtonBar.Clicked += ChooseOrClearDate_Clicked;
            CalendarButton = topButtonBar;

            InternalStackLayout.Children.Add(CalendarButton);
        }

        /// <summary>
        /// Toggles the value: with no date it picks now, or midnight today via StartOfDay when
        /// IncludeTime is false; with a date it clears it. The value is pushed once as a plain
        /// modification, then again through PerformPostTimeSelectionActions, which re-reads it from
        /// the pickers and raises ControlManipulated.
        /// </summary>
        void ChooseOrClearDate_Clicked(object sender, EventArgs e)
        {
            if (SelectedDateTime == null)
            {
                if (IncludeTime)
                {
                    SelectedDateTime = DateTime.Now;
                }
                else
                {
                    SelectedDateTime = DateTime.Now.StartOfDay();
                }
            }
            else
            {
                SelectedDateTime = null;
            }

            PushValueChanges();
            PerformPostTimeSelectionActions();
        }

        /// <summary>
        /// Called by the SelectedDateTime setter after each assignment. The time picker's
        /// visibility changes here only when IncludeTime is set; otherwise it stays as
        /// DataControlInit left it.
        /// </summary>
        public void SetDateVisibility()
        {
            if (SelectedDateTime == null)
            {
                DateField.IsVisible = false;
                if (IncludeTime)
                {
                    TimeField.IsVisible = false;
                }
                
                if (IsEnabled)
                {
                    CalendarButton.Source = MIVATIXIconSource.CALENDAR_ADD_FILLED;
                }
                else
                {
                    if (NoDateContentView == null)
                    {
                        // IndexOf returns -1 if the label is not a direct child of the row;
                        // Math.Max below then inserts at the front.
                        var labelIndex = InternalStackLayout.Children.IndexOf(NoDateLabel);
                        InternalStackLayout.Children.Remove(NoDateLabel);
                        NoDateContentView = new ContentView();
                        NoDateContentView.Content = NoDateLabel;
                        NoDateContentView.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        // Added once, in the label's place; NoDateLabel is reparented into it when
                        // first created.
                        InternalStackLayout.Children.Insert(Math.Max(labelIndex, 0), NoDateContentView);
                    }

                    CalendarButton.Source = MIVATIXIconSource.CALENDAR_ADD_FILLED;
                }
            }
            else
            {
                DateField.IsVisible = true;
                if (IncludeTime)
                {
                    TimeField.IsVisible = true;
                }

                CalendarButton.Source = MIVATIXIconSource.CALENDAR_REMOVE_FILLED;
                // The null branch never shows the label again; ResetupDateView and
                // ValidateAndUpdateLook set its visibility from SelectedDateTime.
                NoDateLabel.IsVisible = false;
            }
        }

        int ButtonWidth
        {
            get { return 32; }
        }

        /// <summary>
        /// Created lazily by SetDateVisibility; it stays null until the control has shown no date
        /// while disabled.
        /// </summary>
        protected ContentView NoDateContentView { get; set; }

        Label NoDateLabel { get; set; }

        MIVATIXVectorButton CalendarButton { get; set; }

        protected Frame InternalFrame { get; set; }

        protected StackLayout InternalStackLayout { get; set; }

        protected BoxView InternalSeparator1 { get; set; }

        protected BoxView InternalSeparator2 { get; set; }

        public DateTime? SelectedDateTime
        {
            get
            {
                return selectedDateTime;
            }

            // Each assignment clears TimeFieldActive while the pickers are written, so their
            // change events are not taken as user input. With DisableFutureDates, a value later
            // than now is replaced by the current value, so picking tomorrow keeps the old date,
            // or null. A null value leaves the pickers holding their last date; only visibility
            // changes.
            set
            {
                TimeFieldActive = false;
                if (DisableFutureDates && value != null && value > DateTime.Now)
                {
                    value = selectedDateTime;
                }
                selectedDateTime = value;

                if (selectedDateTime != null)
                {
                    var dateTimeValue = selectedDateTime.GetValueOrDefault();
                    DateField.Date = dateTimeValue;
                    if (IncludeTime)
                    {
                        TimeField.Time = dateTimeValue.TimeOfDay;
                    }
                }

                SetDateVisibility();
                // Set true after every assignment, so picker events count as user edits again even
                // while DataControlInit is still running.
                TimeFieldActive = true;
            }
        }

        public bool IncludeTime { get; set; }

        public bool DisableFutureDates { get; set; }

        public bool IsRequired { get; set; }

        /// <summary>
        /// Set true by PerformPostTimeSelectionActions; nothing in this class resets it.
        /// </summary>
        public bool UserChangedValue { get; set; }

        DatePicker DateField { get; set; }
        TimePicker TimeField { get; set; }

        /// <summary>
        /// Gate for picker events: false while code writes values (setter, start of
        /// DataControlInit, after uninit), true after an assignment finishes or
        /// DataControlInitPhaseTwo runs.
        /// </summary>
        bool TimeFieldActive { get; set; }

        /// <summary>
        /// Set at the end of DataControlInit and cleared by DataControlUninit;
        /// DateField_DateSelected pushes date changes made by code only while it is true.
        /// </summary>
        public bool IsDataControlInitCompleted { get; set; } = false;

        public ITMABusinessObjectContainer BusinessObjectContainer
        {
            get { return businessObjectContainer; }
            // Requires a non-null container, since RegisterDataControl is called on it at once.
            set
            {
                businessObjectContainer = value;
                businessObjectContainer.RegisterDataControl(this);
            }
        }

        public string ScreenName { get; set; }

        /// <summary>
        /// String form of EnableIfPredicate; the getter throws if no predicate has been set, as do
        /// the other two string forms below.
        /// </summary>
        public string EnableIf
        {
            get { return EnableIfPredicate.ToString(); }
            set { EnableIfPredicate = BooleanOperatorExpression.Parse(value); }
        }

        public BooleanOperatorExpression EnableIfPredicate { get; set; }

        public string AlwaysRequireIf
        {
            get { return AlwaysRequireIfPredicate.ToString(); }
            set { AlwaysRequireIfPredicate = BooleanOperatorExpression.Parse(value); }
        }

        public BooleanOperatorExpression AlwaysRequireIfPredicate { get; set; }

        public string SkipValidationIf
        {
            get { return SkipValidationIfPredicate.ToString(); }
            set { SkipValidationIfPredicate = BooleanOperatorExpression.Parse(value); }
        }

        public BooleanOperatorExpression SkipValidationIfPredicate { get; set; }

        public string ControlName { get; set; }

        public string FieldName { get; set; }

        public MIVATIXLangstring Langstring { get; set; } = null;

        public bool ShouldSuppressAutoDisable { get; set; } = false;

        /// <summary>
        /// Accepts null (clears), a DateTime, or a string read by DateTime.TryParse under the
        /// current culture; unreadable strings and other types leave the value unchanged. Nothing
        /// is pushed to the business object, unlike a user edit.
        /// </summary>
        public void ExternalChangeValueToObject(object sender, object value)
        {
            if (value == null)
            {
                SelectedDateTime = null;
            }
            else if (value is DateTime)
            {
                DateTime dt = (DateTime)value;
                SelectedDateTime = dt;
            }
            else
            {
                string strva = value as string;
                DateTime dt;
                if (strva != null)
                {
                    if (DateTime.TryParse(strva, out dt))
                    {
                        SelectedDateTime = dt;
                    }
                }
            }
        }

        /// <summary>
        /// Runs both init phases back to back, leaving TimeFieldActive true.
        /// </summary>
        public virtual void ReloadControl()
        {
            DataControlInit();
            DataControlInitPhaseTwo();
        }

        /// <summary>
        /// Loads the control from its container: applies langstring visibility and the required
        /// flag, evaluates EnableIf in edit mode, reads FieldName as a string or DateTime, and
        /// disables the control outside edit mode. BusinessObjectContainer must be set first,
        /// because IsEditMode is read through it.
        /// </summary>
        public virtual bool DataControlInit()
        {
            TimeFieldActive = false;
            TimeField.IsVisible = IncludeTime;

            MIVATIXUtility.SetLangstringOnObject(this);

            // A missing langstring counts as visible; this only ever hides the control and never
            // shows it again.
            if (!(Langstring?.IsVisible ?? true))
            {
                this.IsVisible = false;
            }

            if (Langstring != null && Langstring.IsRequired)
            {
                IsRequired = true;
            }

            if (EnableIfPredicate != null && BusinessObjectContainer.IsEditMode)
                IsEnabled = EnableIfPredicate.EvaluateWithObject(BusinessObjectContainer.BusinessObject)
                    .Equals(true);
            
            // Any stored value that is neither a non-blank string nor a DateTime becomes null
            // through the as-cast below, so a blank string like "  " clears the date.
            var dtVal = BusinessObjectContainer?.BusinessObject?.GetPropertyGeneric(FieldName);
            var strVal = dtVal as string;

            if (strVal != null && !string.IsNullOrWhiteSpace(strVal))
            {
                if (!string.IsNullOrWhiteSpace(strVal))
                {
                    // DateTime.Parse throws on a non-blank string it cannot read, unlike the
                    // TryParse in ExternalChangeValueToObject.
                    SelectedDateTime = DateTime.Parse(strVal);
                }
            }
            else
            {
                SelectedDateTime = dtVal as DateTime?;
            }

            if (EnableIfPredicate != null && BusinessObjectContainer.IsEditMode)
            {
                IsEnabled = EnableIfPredicate.EvaluateWithObject(BusinessObjectContainer.BusinessObject)
                    .Equals(true);
            }
            if (!BusinessObjectContainer.IsEditMode)
            {
                IsEnabled = false;
            }
            // Look and validation are refreshed before the completion flag is set, so date events
            // raised during init are not pushed to the business object.
            ResetupDateView();
            ValidateAndUpdateLook();
            IsDataControlInitCompleted = true;
            return true;
        }

        public virtual bool DataControlInitPhaseTwo()
        {
            TimeFieldActive = true;
            return true;
        }

        public virtual void DataControlUninit()
        {
            IsDataControlInitCompleted = false;
            TimeFieldActive = false;
        }

        /// <summary>
        /// Builds the value from the pickers: null while the date picker is hidden, otherwise the
        /// picked day with the time picker's hours, minutes and seconds as local time, or the start
        /// of that day when IncludeTime is false. A picked time of 14:30:05.7 gives 14:30:05 on
        /// that day; any sub-second part is dropped.
        /// </summary>
        public DateTime? GetResultValueAsLocal()
        {
            if (!DateField.IsVisible)
            {
                return null;
            }

            if (IncludeTime)
            {
                TimeSpan ts = TimeField.Time;
                return new DateTime(DateField.Date.Year, DateField.Date.Month, DateField.Date.Day, ts.Hours, ts.Minutes,
                    ts.Seconds, DateTimeKind.Local);
            }
            else
            {
                return DateField.Date.StartOfDay();
            }
        }

        /// <summary>
        /// Writes SelectedDateTime to FieldName on the business object, tells the container and
        /// revalidates; with a blank FieldName only the listeners and events run. Listeners run
        /// first, then ControlManipulated, then ControlModified.
        /// </summary>
        void PushValueChanges(bool from_manipulation = false)
        {
            if (!String.IsNullOrWhiteSpace(FieldName))
            {
                BusinessObjectContainer?.BusinessObject?.SetPropertyGeneric(FieldName, SelectedDateTime);
                BusinessObjectContainer?.BusinessObjectDidChange();
                ValidateAndUpdateLook();
            }
            MIVATIXUtility.ProcessNotificationListeners(this, null, NotificationListeners);

            // Call manipulation event handlers first
            if (from_manipulation)
                ControlManipulated?.Invoke(this, EventArgs.Empty);

            ControlModified?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Colours the frame border with the error colour when
        /// MIVATIXUtility.PerformBasicValidations returns false, and resets separator and label
        /// visibility from SelectedDateTime; without IncludeTime the second separator is always
        /// hidden.
        /// </summary>
        void ValidateAndUpdateLook()
        {
            var page = CurrentPage;
            var resault = MIVATIXUtility.PerformBasicValidations(this, page);
            InternalFrame.BorderColor = resault ? CurrentColorPalette.BorderColor : MIVATIXWidgetColorPalette.ERROR_COLOR;
            InternalSeparator1.IsVisible = SelectedDateTime != null;
            NoDateLabel.IsVisible = SelectedDateTime == null;
            if (!IncludeTime)
            {
                InternalSeparator2.IsVisible = false;
            }
            else
            {
                InternalSeparator2.IsVisible = !NoDateLabel.IsVisible && IsEnabled;
            }
        }

        /// <summary>
        /// Left-pads the label by the button's full footprint, 32 + 4 + 8 = 44, so it centres over
        /// the whole row and not only the space left of the button; when disabled the button is
        /// hidden and no padding is used.
        /// </summary>
        void CenterNoDateLabel()
        {
            double leftpadding = ButtonWidth + CalendarButton.Margin.Left + CalendarButton.Margin.Right;
            NoDateLabel.Padding = IsEnabled ? new Thickness(leftpadding, 0, 0, 0) : 0;
        }

        /// <summary>
        /// Ignores changes to properties other than Time, and every change while TimeFieldActive is
        /// false.
        /// </summary>
        void TimeField_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (TimeFieldActive)
            {
                if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
                    PerformPostTimeSelectionActions();
            }
        }
    }
}
