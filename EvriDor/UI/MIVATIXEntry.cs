/*
 * Shows a one-line text field bound to a single property of a business object, inside a rounded
 * frame with an optional zoom bar. DataControlInit reads the property named by FieldName into the
 * field while IsDataControlInitCompleted is false, so that load is not written back. After that,
 * each text change goes through MIVATIXEntry_TextChanged and PushValueChanges into the object, its
 * container, the notification listeners and the ControlManipulated and ControlModified events. The
 * enabled state is held in is_enabled_evridor, and ManageEnableDisableFeatures applies it to the
 * field's colours and fonts. ValidateAndUpdateLook repaints the frame border from the shared
 * validation result, and while the field has focus a toolbar offers expand, copy, scan and zoom
 * actions.
 */
using System;
using Xamarin.Forms;
using System.Timers;
using EvriDor.DataModel;
using EvriDor.DataModel.Expression;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace EvriDor.UI
{
    public class MIVATIXEntry : ContentView, ITMADataControl, ITMAUsesLangstring, ITMANotificationListener, ITMAFocusableControl, ITMAZoomableControl
    {
        /// <summary>
        /// Extra views added after the four built-in buttons each time GetFocusToolbar builds a
        /// toolbar.
        /// </summary>
        public List<View> AdditionalFocusItems { get; set; } = new List<View>();

        public ReturnType ReturnType { get; set; } = ReturnType.Next;

        /// <summary>
        /// When false, DataControlInit removes the frame and makes the bare field the Content.
        /// </summary>
        public bool ShouldShowFrame { get; set; } = true;

        /// <summary>
        /// Controls the toolbar scan button, which is also hidden while the control is disabled.
        /// </summary>
        public bool AllowScanning { get; set; } = true;

        /// <summary>
        /// Backing field for IsEnabledEvriDor; it starts true and the constructors apply it through
        /// ManageEnableDisableFeatures.
        /// </summary>
        bool is_enabled_evridor = true;

        public bool IsValid { get; set; } = true;

        public bool ShouldShowKeyboardToolbar { get; set; } = true;
        public bool ShouldShowExpand { get; set; } = true;

        private string placeholderControlName;

        /// <summary>
        /// Set only through BusinessObjectContainer, so every assignment also registers this
        /// control.
        /// </summary>
        ITMABusinessObjectContainer businessObjectContainer;

        public List<MIVATIXNotificationListenerEntry> NotificationListeners { get; set; } = new List<MIVATIXNotificationListenerEntry>();

        public IList<MIVATIXZoomField> ZoomFields { get; set; } = new List<MIVATIXZoomField>();

        /// <summary>
        /// Both constructors build the view before applying the enabled look, because
        /// ManageEnableDisableFeatures writes to InputField and InternalFrame, and those exist only
        /// after BuildView.
        /// </summary>
        public MIVATIXEntry()
        {
            BuildView ();
            ManageEnableDisableFeatures ();
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor above, because C#
        /// prefers the overload that needs no default values; either way the frame is shown.
        /// </summary>
        public MIVATIXEntry(bool shouldShowFrame = true)
        {
            this.ShouldShowFrame = shouldShowFrame;
            BuildView ();
            ManageEnableDisableFeatures();
        }

        public virtual void PerformGoAction()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        public VisualElement Next { get; set; }
        public virtual void PerformNextAction()
        {
            MIVATIXFocusableControlUtil.PerformNextActionDefault(this);
        }

        public virtual void PerformDoneAction()
        {
            MIVATIXFocusableControlUtil.PerformDoneActionDefault(this);
        }

        /// <summary>
        /// When enabled, focusing InputField fires its Focused handler from BuildView, which runs
        /// AfterFocusActions. When disabled, the field is not focused and AfterFocusActions is
        /// called directly, so the follow-up steps run in both cases. Both branches return true.
        /// </summary>
        public virtual bool FocusEvriDor()
        {
            if (this.IsEnabledEvriDor)
            {
                this.InputField.Focus();
            }
            else
            {
                MIVATIXFocusableControlUtil.AfterFocusActions(this);
                return true;
            }

            return true;
        }

        /// <summary>
        /// A focused field runs AfterUnfocusActions through its Unfocused handler; otherwise the
        /// call is made directly, so the unfocus steps run either way.
        /// </summary>
        public virtual void UnfocusEvriDor()
        {
            if (InputField.IsFocused)
            {
                InputField.Unfocus();
            }
            else
            {
                MIVATIXFocusableControlUtil.AfterUnfocusActions(this);
            }
        }

        /// <summary>
        /// Reads and writes the keyboard of EntryField, which is InputField only when that is an
        /// Entry.
        /// </summary>
        public Keyboard Keyboard
        {
            get
            {
                return EntryField.Keyboard;
            }
            set
            {
                EntryField.Keyboard = value;
            }
        }

        public event EventHandler Completed;
        
        public event EventHandler ControlManipulated;
        public event EventHandler ControlModified;

        protected Frame InternalFrame { get; set; }
        protected StackLayout InternalStackLayout { get; set; }
        protected Image ZoomBar { get; set; }

        /// <summary>
        /// Subclasses may override this to build another InputView, but they must assign
        /// InputField, because BuildView uses it right after this call. The TextChanged hook is
        /// what sends typing into PushValueChanges.
        /// </summary>
        protected virtual void CreateInputField()
        {
            var new_field = new Entry();
            new_field.TextChanged += MIVATIXEntry_TextChanged;
            new_field.FontSize = 15;
            InputField = new_field;
            InputField.VerticalOptions = LayoutOptions.CenterAndExpand;
            this.InputField.HeightRequest = MIVATIXWidgetColorPalette.WIDGET_HEIGHT;
        }

        /// <summary>
        /// Forwards to InputField.MaxLength; ExpandField copies this limit onto its Editor.
        /// </summary>
        public int MaxCharacters
        {
            get
            {
                return InputField.MaxLength;
            }
            set
            {
                this.InputField.MaxLength = value;
            }
        }

        /// <summary>
        /// Only an Entry field has a placeholder: for other input views the getter returns null and
        /// the setter does nothing. Setting it switches the font to italic, but
        /// ManageEnableDisableFeatures sets FontAttributes again from the enabled state whenever it
        /// runs.
        /// </summary>
        public string PlaceholderText
        {
            get
            {
                var as_entry = InputField as Entry;
                return as_entry != null ? as_entry.Placeholder : null;
            }
            set
            {
                var as_entry = InputField as Entry;
                if (as_entry != null)
                {
                    as_entry.FontAttributes = FontAttributes.Italic;
                    as_entry.Placeholder = value;
                }
            }
        }

        /// <summary>
        /// Stores the name and shows its translation, fetched through MIVATIXUtility.GetLangstring,
        /// as the placeholder in italic 15-point text.
        /// </summary>
        public string PlaceholderControlName
        {
            get
            {
                return placeholderControlName;
            }
            set
            {
                placeholderControlName = value;
                var translated = MIVATIXUtility.GetLangstring(Langstring.ScreenName, placeholderControlName);
                var as_entry = InputField as Entry;
                if (as_entry != null)
                {
                    as_entry.FontAttributes = FontAttributes.Italic;
                    as_entry.FontSize = 15;
                    as_entry.Placeholder = translated.Langstring;
                }
            }
        }

        /// <summary>
        /// Builds a new toolbar on every call, so button visibility reflects the state at that
        /// moment. Expand follows ShouldShowExpand, copy is always shown, scan needs AllowScanning
        /// and an enabled field, and zoom needs a zoomable field with non-blank text.
        /// AdditionalFocusItems follow the four built-in buttons in list order.
        /// </summary>
        public virtual View GetFocusToolbar()
        {
            var expand_button = new MIVATIXVectorButton
            {
                Source = MIVATIXIconSource.EXPAND_WHITE,
                IsVisible = this.ShouldShowExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 28,
                WidthRequest = 28,
                Margin = new Thickness (5, 0, 8, 0)
            };
            expand_button.Pressed += async (object o, EventArgs e) => 
            {
                await ExpandField();
            };
            var copyButton = new MIVATIXVectorButton
            {
                Source = MIVATIXIconSource.COPY_WHITE,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 28,
                WidthRequest = 28,
                Margin = new Thickness(8, 0, 8, 0)
            };
            copyButton.Pressed += (o, e) => 
            {
                // Reads Text when the button is pressed, not when the toolbar was built.
                MIVATIXUtility.PlatformHandler.CopyToClipboard(this.Text);
            };
            var scanButton = new MIVATIXVectorButton
            {
                Source = MIVATIXIconSource.BARCODE_WHITE,
                IsVisible = this.AllowScanning && this.IsEnabledEvriDor,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 28,
                WidthRequest = 28,
                Margin = new Thickness (8, 0, 8, 0)
            };
            scanButton.Pressed += ScanButton_Activated;

            var zoomButton = new Button
            {
                Text= "Zoom",
                TextColor = Color.White,
                IsVisible = this.IsZoomableField && !string.IsNullOrWhiteSpace(this.EntryField.Text),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness (0, 0, 0, 4),
                HeightRequest = 35
            };
            zoomButton.Pressed += this.ZoomButton_Activated;

            var all_enabled_controls = new List<View>()
            {
                expand_button,
                copyButton,
                scanButton,
                zoomButton
            };

            all_enabled_controls.AddRange(this.AdditionalFocusItems);

            return MIVATIXFocusableControlUtil.GenerateStandardFocusToolbar(this, all_enabled_controls);
        }
        
        /// <summary>
        /// Order matters: CreateInputField must run first because every later step uses InputField.
        /// The frame holds a horizontal stack in which the field fills the width and the hidden
        /// ZoomBar sits at the end.
        /// </summary>
        protected virtual void BuildView()
        {
            CreateInputField();
            InputField.HorizontalOptions = LayoutOptions.FillAndExpand;

            if (Device.RuntimePlatform == "iOS")
            {
                InputField.Margin = new Thickness (4, 0, 0, 0);
            }

            // FocusEvriDor and UnfocusEvriDor rely on these handlers to run the shared after-focus
            // and after-unfocus steps.
            InputField.Focused += (object s, FocusEventArgs e) => 
            {
                MIVATIXFocusableControlUtil.AfterFocusActions(this);
            };

            InputField.Unfocused += (object s, FocusEventArgs e) => 
            {
                MIVATIXFocusableControlUtil.AfterUnfocusActions(this);
            };
            
            InternalFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Padding = new Thickness(3, 3, 3, 2),
                CornerRadius = MIVATIXWidgetColorPalette.WIDGET_CORNER_RADIUS
            };

            InternalStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            this.ZoomBar = new Image
            {
                Source = MIVATIXIconSource.ZOOM_BAR,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness (0, -3, -3, -2),
                IsVisible = false
            };
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

            // A double tap anywhere on the control calls FocusEvriDor, which focuses an enabled
            // field or only runs the after-focus steps on a disabled one.
            tapGestureRecognizer.NumberOfTapsRequired = 2;
            tapGestureRecognizer.Tapped += (object o, EventArgs e) => 
            {
                this.FocusEvriDor();
            };
            this.GestureRecognizers.Add(tapGestureRecognizer);

            InternalFrame.Content = InternalStackLayout;
            Content = InternalFrame;

            InternalStackLayout.Children.Add(InputField);
            InternalStackLayout.Children.Add(ZoomBar);
        }

        /// <summary>
        /// Scans into EntryField through PerformScan, wrapped in PreventDoubleEntry. This is async
        /// void because it is an event handler, so no caller awaits it.
        /// </summary>
        protected async void ScanButton_Activated(object sender, EventArgs e)
        {
            await MIVATIXUtility.PreventDoubleEntry(async () => 
            {
                await MIVATIXUtility.PerformScan(this.EntryField);
            }, 100);
        }

        protected async void ZoomButton_Activated(object o, EventArgs e)
        {
            await MIVATIXUtility.PreventDoubleEntry(async () =>
            {
                await this.PerformZoom();
            }, 100);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            
            // Copies the platform IsEnabled into IsEnabledEvriDor, so disabling the view also
            // greys the field. Setting IsEnabledEvriDor itself does not raise this, because its
            // setter never calls OnPropertyChanged.
            if (propertyName == "IsEnabled" || propertyName == "IsEnabledEvriDor")
            {
                // Assigning through the property setter already runs ManageEnableDisableFeatures,
                // so the next line applies the same look a second time.
                this.IsEnabledEvriDor = IsEnabled;
                ManageEnableDisableFeatures();
            }
        }

        /// <summary>
        /// Goes through EntryField rather than InputField. After initialisation, an assignment that
        /// changes the value raises TextChanged and so also pushes the value to the business
        /// object.
        /// </summary>
        public virtual string Text
        {
            get
            {
                return EntryField.Text;
            }
            set
            {
                EntryField.Text = value;
            }
        }

        public InputView InputField { get; set; }

        /// <summary>
        /// Null when InputField is not an Entry.
        /// </summary>
        protected Entry EntryField
        {
            get
            {
                return InputField as Entry;
            }
        }

        /// <summary>
        /// Every assignment, even of the same value, applies the enabled look again through
        /// ManageEnableDisableFeatures. DataControlInit sets it from EnableIfPredicate and edit
        /// mode, and OnPropertyChanged copies the platform IsEnabled into it.
        /// </summary>
        public virtual bool IsEnabledEvriDor
        {
            get
            {
                return is_enabled_evridor;
            }
            set
            {
                is_enabled_evridor = value;
                ManageEnableDisableFeatures();
            }
        }

        /// <summary>
        /// Reports false when there is no Entry to ask.
        /// </summary>
        public bool IsPassword
        {
            get
            {
                if (EntryField != null)
                {
                    return EntryField.IsPassword;
                }
                return false;
            }
            set
            {
                EntryField.IsPassword = value;
            }
        }

        public int? DecimalPrecision { get; set; } = null;

        public bool IsRequired { get; set; } = false;

        /// <summary>
        /// Set to true by MIVATIXEntry_TextChanged on any change after initialisation, including
        /// text set by ExternalChangeValueToObject. Nothing in this class sets it back to false.
        /// </summary>
        public bool UserChangedValue { get; set; }

        /// <summary>
        /// When true, typed text keeps only digits and dots, and a blank field is stored as null
        /// instead of an empty string. Example: "1,234.50" becomes "1234.50".
        /// </summary>
        public bool ShouldIgnoreNonNumericCharacters { get; set; } = false;

        /// <summary>
        /// Applies a value from outside: null gives a null Text, anything else its ToString. This
        /// push does not pass the manipulation flag, so ControlManipulated fires only if the Text
        /// assignment itself ran MIVATIXEntry_TextChanged.
        /// </summary>
        public void ExternalChangeValueToObject(object sender, object value)
        {
            Text = value != null ? value.ToString() : null;
            PushValueChanges();
            ValidateAndUpdateLook();
        }

        public bool IsDataControlInitCompleted { get; set; }

        /// <summary>
        /// Guards against re-entry: rewriting Text while stripping characters raises TextChanged
        /// again, and the nested call must see this flag and return.
        /// </summary>
        bool processing_text_changed = false;

        /// <summary>
        /// Ignored until DataControlInit finishes, so loading the stored value never writes back or
        /// sets UserChangedValue. Example with ShouldIgnoreNonNumericCharacters: typing "12a.5"
        /// sets Text to "12.5", the nested event returns at once, and the outer call pushes "12.5".
        /// </summary>
        protected virtual void MIVATIXEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsDataControlInitCompleted)
            {
                return;
            }

            if (!processing_text_changed)
            {
                processing_text_changed = true;
                
                if (!string.IsNullOrWhiteSpace(Text) && ShouldIgnoreNonNumericCharacters)
                {
                    Text = Regex.Replace(Text, "[^0-9.]+", "");
                }

                this.UserChangedValue = true;
                PushValueChanges(true);
                processing_text_changed = false;
            }
        }

        /// <summary>
        /// Writes Text into the property named by FieldName, tells the container the object
        /// changed, and revalidates. If the conversion throws, the container call and the
        /// revalidation are skipped. Notification listeners and ControlModified run whether or not
        /// a FieldName is set or the write succeeded, while ControlManipulated fires only for edits
        /// coming from TextChanged.
        /// </summary>
        private void PushValueChanges(bool from_manipulation = false)
        {
            if (!string.IsNullOrWhiteSpace(FieldName))
            {
                var text_to_use = Text;
                if (ShouldIgnoreNonNumericCharacters && string.IsNullOrWhiteSpace(text_to_use))
                {
                    text_to_use = null;
                }

                try
                {
                    MIVATIXUtility.SetPropertyFromString(BusinessObjectContainer.BusinessObject, FieldName, text_to_use);
                    BusinessObjectContainer.BusinessObjectDidChange(true);
                    ValidateAndUpdateLook();
                }
                catch (Exception)
                {
                    //pass, usually this just means we haven't finished typing yet or the string is not the correct format
                }
            }

            MIVATIXUtility.ProcessNotificationListeners(this, null, NotificationListeners);

            if (from_manipulation)
            {
                ControlManipulated?.Invoke(this, EventArgs.Empty);
            }

            ControlModified?.Invoke(this, EventArgs.Empty);
        }

        public string ScreenName { get; set; }
        public string ControlName { get; set; }
        public string FieldName { get; set; }
        public MIVATIXLangstring Langstring { get; set; }

        public bool ShouldSuppressAutoDisable { get; set; } = false;

        public string EmailSubjectTemplatePrefName { get; set; }

        public string EmailBodyTemplatePrefName { get; set; }

        public bool IsReadOnlyScrollable { get; set; }

        /// <summary>
        /// Each of the three predicate strings is parsed once, when set, into its
        /// BooleanOperatorExpression; reading it back returns the parsed expression's ToString.
        /// </summary>
        public string EnableIf
        {
            get
            {
                return this.EnableIfPredicate.ToString();
            }
            set
            {
                this.EnableIfPredicate = BooleanOperatorExpression.Parse(value);
            }
        }

        public BooleanOperatorExpression EnableIfPredicate { get; set; }
        public string AlwaysRequireIf
        {
            get
            {
                return this.AlwaysRequireIfPredicate.ToString();
            }
            set
            {
                this.AlwaysRequireIfPredicate = BooleanOperatorExpression.Parse(value);
            }
        }

        public BooleanOperatorExpression AlwaysRequireIfPredicate { get; set; }

        public string SkipValidationIf
        {
            get
            {
                return this.SkipValidationIfPredicate.ToString();
            }
            set
            {
                this.SkipValidationIfPredicate = BooleanOperatorExpression.Parse(value);
            }
        }

        public BooleanOperatorExpression SkipValidationIfPredicate { get; set; }

        /// <summary>
        /// Reloads from the business object by running both init phases in order.
        /// </summary>
        public virtual void ReloadControl()
        {
            DataControlInit();
            DataControlInitPhaseTwo();
        }

        /// <summary>
        /// Needs BusinessObjectContainer to be set, because its edit mode and object are read
        /// without checks. The steps run in this order: translation and visibility, frameless
        /// layout, enabled state, value load, zoom bar, validation. In edit mode with an
        /// EnableIfPredicate, the predicate decides the enabled state; outside edit mode the
        /// control is always disabled.
        /// </summary>
        public virtual bool DataControlInit()
        {
            MIVATIXUtility.SetLangstringOnObject(this);

            if (Langstring != null && !Langstring.IsVisible)
            {
                IsVisible = false;
            }

            // Without the frame, the bare field becomes Content at a fixed height of 45, and
            // InternalFrame is still recoloured but no longer shown.
            if (!this.ShouldShowFrame)
            {
                this.InputField.HeightRequest = 45;
                this.Content = InputField;
            }
            
            if (this.EnableIfPredicate != null && this.BusinessObjectContainer.IsEditMode)
            {
                if (this.BusinessObjectContainer.BusinessObject != null)
                {
                    // Only a result equal to a boxed true enables the field; false or any
                    // non-boolean result disables it.
                    IsEnabledEvriDor = this.EnableIfPredicate.EvaluateWithObject(this.BusinessObjectContainer.BusinessObject).Equals(true);
                }
            }

            if (!this.BusinessObjectContainer.IsEditMode)
            {
                this.IsEnabledEvriDor = false;
            }
            
            // Cleared before the value is loaded, so the TextChanged raised by the Text assignment
            // below is ignored.
            IsDataControlInitCompleted = false;
            if (BusinessObjectContainer.BusinessObject != null && !string.IsNullOrWhiteSpace(FieldName))
            {
                Text = MIVATIXUtility.GetPropertyPathAsString(BusinessObjectContainer.BusinessObject, FieldName);
            }

            // Only ever switched on here; nothing in this class hides the zoom bar again.
            if (this.IsZoomableField && !string.IsNullOrWhiteSpace(this.Text))
            {
                this.ZoomBar.IsVisible = true;
            }

            ValidateAndUpdateLook();
            IsDataControlInitCompleted = true;
            return true;
        }

        /// <summary>
        /// Second init phase; this class has nothing to do here and returns true, and subclasses
        /// may override it.
        /// </summary>
        public virtual bool DataControlInitPhaseTwo()
        {
            return true;
        }

        /// <summary>
        /// After this, text changes are ignored until DataControlInit runs again.
        /// </summary>
        public virtual void DataControlUninit()
        {
            IsDataControlInitCompleted = false;
        }

        public ITMABusinessObjectContainer BusinessObjectContainer
        {
            get
            {
                return this.businessObjectContainer;
            }
            set
            {
                this.businessObjectContainer = value;
                // Every assignment registers this control with the new container.
                this.businessObjectContainer.RegisterDataControl(this);
            }
        }

        /// <summary>
        /// The value is applied unless it is blank and the listener entry does not ask for blanks.
        /// Null and the empty string count as blank; whitespace and non-string values do not.
        /// Example: with NotifyOnBlankValues false, "" skips the write. In every case both init
        /// phases run again, which reloads Text from the business object.
        /// </summary>
        public virtual void ReceiveChangeNotification(object o, object notifSelectedObject, object notifSelectedValue, string notifSelectedLabel, MIVATIXNotificationListenerEntry n)
        {
            if (n.NotifyOnBlankValues || (notifSelectedValue != null && notifSelectedValue as string != ""))
            {
                ExternalChangeValueToObject(o, notifSelectedValue);
            }

            DataControlInit();
            DataControlInitPhaseTwo();
            ValidateAndUpdateLook();
        }

        /// <summary>
        /// Only two palettes: Disabled whenever IsEnabledEvriDor is false, otherwise
        /// EnabledEnterable. Validation errors are shown separately through the border colour.
        /// </summary>
        public MIVATIXWidgetColorPalette CurrentColorPalette
        {
            get
            {
                if (!this.IsEnabledEvriDor)
                {
                    return MIVATIXWidgetColorPalette.Disabled;
                }
                return MIVATIXWidgetColorPalette.EnabledEnterable;
            }
        }

        public Page CurrentPage
        {
            get
            {
                return MIVATIXUtility.FindContainingPage(this);
            }
        }

        /// <summary>
        /// Passes the enabled state to the field and recolours the field, frame and text from
        /// CurrentColorPalette, with italic text when disabled. Each call sets every value
        /// outright, so the result depends only on the current state.
        /// </summary>
        public virtual void ManageEnableDisableFeatures()
        {
            var current_color_palette = this.CurrentColorPalette;

            InputField.IsEnabled = this.IsEnabledEvriDor;
            InputField.BackgroundColor = current_color_palette.BackgroundColor;

            InternalFrame.BackgroundColor = current_color_palette.BackgroundColor;
            // ValidateAndUpdateLook replaces this with ERROR_COLOR when validation fails, so a
            // later enable change restores the normal border until the next validation.
            InternalFrame.BorderColor = current_color_palette.BorderColor;

            var as_entry = InputField as Entry;
            if (as_entry != null)
            {
                as_entry.TextColor = this.CurrentColorPalette.TextColor;
                as_entry.FontAttributes = this.IsEnabledEvriDor ? FontAttributes.None : FontAttributes.Italic;
            }

            var as_editor = InputField as Editor;
            if (as_editor != null)
            {
                as_editor.TextColor = this.CurrentColorPalette.TextColor;
                as_editor.FontAttributes = this.IsEnabledEvriDor ? FontAttributes.None : FontAttributes.Italic;
            }
        }

        /// <summary>
        /// Delegates the check to MIVATIXUtility.PerformBasicValidations with the containing page;
        /// only the frame border shows the result.
        /// </summary>
        private void ValidateAndUpdateLook()
        {
            var current_color_palette = this.CurrentColorPalette;
            var page = this.CurrentPage;

            var is_valid = MIVATIXUtility.PerformBasicValidations(this, page);

            InternalFrame.BorderColor = (is_valid) ? current_color_palette.BorderColor : MIVATIXWidgetColorPalette.ERROR_COLOR;
        }

        /// <summary>
        /// Unfocuses the field and then pushes a page. An enabled field gets a full-width Editor
        /// taking 40% of the page height; a disabled one gets a Label showing the text.
        /// </summary>
        public async Task ExpandField ()
        {
            this.UnfocusEvriDor();

            if (this.IsEnabledEvriDor)
            {
                var expand_page = new MIVATIXContentPage();
                var expand_editor = new Editor()
                {
                };
                var expand_layout = new AbsoluteLayout();
                AbsoluteLayout.SetLayoutFlags(expand_editor, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(expand_editor, new Rectangle(0,0.1,1,0.4));
                expand_editor.MaxLength = this.MaxCharacters;
                expand_editor.Text = this.Text;
                // Every keystroke in the Editor is copied straight into Text, which reaches the
                // business object through MIVATIXEntry_TextChanged, so nothing extra happens when
                // the page closes.
                expand_editor.TextChanged += (object obj, TextChangedEventArgs e) => 
                {
                    this.Text = (obj as Editor).Text;
                };
                expand_layout.Children.Add(expand_editor);
                expand_page.Content = expand_layout;
                await Navigation.PushAsync(expand_page);
                // Focus is requested only after the push completes, once the page is shown.
                expand_editor.Focus();
            }
            else
            {
                var expand_page = new MIVATIXContentPage();
                var content = new Label();
                content.Text = this.Text;
                var scrollview = new ScrollView
                {
                    Content = content
                };
                expand_page.InteriorContent = content;
                await Navigation.PushAsync(expand_page);
            }
        }

        public string ZoomTypeName { get; set; }

        public string ZoomScreen { get; set; }

        public string ZoomMenuAccess { get; set; }

        /// <summary>
        /// Both zoom checks and the zoom itself are delegated to MIVATIXUtility, with this control
        /// as the argument.
        /// </summary>
        public bool CanPerformZoom => MIVATIXUtility.CanPerformZoom(this);

        public bool IsZoomableField => MIVATIXUtility.IsZoomableField(this);

        public async Task PerformZoom()
        {
            await MIVATIXUtility.PerformZoom(this);
        }
    }
}
