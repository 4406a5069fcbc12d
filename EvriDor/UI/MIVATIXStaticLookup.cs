using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor.DataModel.Expression;

namespace EvriDor.UI
{
    /// <summary>
    /// A static lookup is designed to represent a field containing a fixed set of possibilities
    /// That is different from most other widgets used for lookup in that the lookup options are
    /// 100% predetermined as opposed to coming from the database at runtime.  Such lookups could
    /// include a drop-down or picker box where the user selects an item
    /// 
    /// MIVATIXLookupEntry represents one entry in the static lookup.  Within it contains the
    /// actual value to put into the database, the display string, as well as a notes string.
    /// </summary>
    public class MIVATIXLookupEntry
    {
        public MIVATIXLookupEntry() { }

        //The actual raw value of the option, which is stored to database
        public object Value { get; set; }
        //The English display label, used for Langstring Find-or-Create
        public string Label { get; set; }
        //Internal use only - best version of Label for display
        public string DisplayLabel { get; set; }
        //Notes about this legacy value or similar
        public string Notes { get; set; }

        public string ScreenName { get; set; }
        public string ControlName { get; set; }

        //Indicates a child control which is to appear only if this option is selected
        public Xamarin.Forms.VisualElement ChildControl { get; set; }
        //Indicates a child control which is to appear only if this option is NOT selected
        public Xamarin.Forms.VisualElement HideChildControl { get; set; }

        public string AccessScreenName { get; set; }
        public string AccessUserDefaultsKey { get; set; }

        /// <summary>
        /// If DependentFieldName is non-null then intelligently based on whether this entry is selected,
        /// it will either show or hide the form field associated with that field name
        /// </summary>
        public string DependentFieldName { get; set; }

        public string BestDisplayLabel
        {
            get
            {
                // Falls back to the untranslated Label when no translation has been applied or the
                // translation came back blank.
                string dl = DisplayLabel;
                if (string.IsNullOrWhiteSpace(dl))
                {
                    dl = Label;
                }
                return dl;
            }
        }

        public MIVATIXStaticLookup ParentStaticLookup { get; set; }

        //Updates any translation strings
        public void TranslateControl()
        {
            // Overwrites DisplayLabel on every call; Label stays the source key for the lookup.
            DisplayLabel = MIVATIXUtility.Translate(ScreenName, ControlName, Label);
        }

        public void ShowHideChildrenIfSelected(bool selected)
        {
            // Both controls are optional, and an entry may have one, both or neither.
            if (ChildControl != null)
            {
                ChildControl.IsVisible = selected;
            }

            if (HideChildControl != null)
            {
                HideChildControl.IsVisible = !selected;
            }
        }
    }

    /// <summary>
    /// A MIVATIX widget made to resemble a lookup field but that provides a fixed
    /// set of options to the user.
    /// </summary>
    public class MIVATIXStaticLookup : MIVATIXStackLayout, ITMADataControl, ITMAUsesLangstring, ITMANotificationListener
    {
        public MIVATIXLookupEntry SelectedObject { get; set; }

        public event EventHandler ControlManipulated;
        public event EventHandler ControlModified;

        public VisualElement WorkAroundUseForNavigation { get; set; }
        public INavigation MyNavigation
        {
            // A control not yet attached to a page may have no usable Navigation, so a separate
            // element can supply it.
            get { return WorkAroundUseForNavigation?.Navigation ?? this.Navigation; }
        }

        /// <summary>
        /// If non-null, this field name will automatically be set to the 
        /// Label of the selectedObject whenever the selection changes
        /// </summary>
        public string LabelFieldName { get; set; }

        private ITMABusinessObjectContainer businessObjectContainer;

        public Entry EntryField { get; set; }
        public Label ResultsLabel { get; set; }
        public MIVATIXVectorButton DropDownButton { get; set; }

        protected Frame InternalFrame { get; set; }
        protected StackLayout InternalStackLayout { get; set; }
        protected BoxView InternalSeparator { get; set; }
        protected StackLayout ButtonStackLayout { get; set; }


        public List<MIVATIXLookupEntry> Entries { get; set; } = new List<MIVATIXLookupEntry>();

        public bool DisableDeselection { get; set; }

        public int SelectIndex { get; set; }

        /// <summary>
        /// If SelectedObject is null use SelectIndex to grab the item to display instead
        /// Do not actually modify the filed in question though
        /// </summary>
        public bool UseSelectIndexIfNull { get; set; }

        public bool IsListViewLookup { get; set; }

        public VisualElement DependentControl { get { return SelectedObject?.ChildControl; } }

        public List<MIVATIXNotificationListenerEntry> NotificationListeners { get; set; } = new List<MIVATIXNotificationListenerEntry>();

        public MIVATIXStaticLookup() : base()
        {
            Orientation = StackOrientation.Horizontal;

            // Colours and the drop-down state follow IsEnabled through this handler rather than
            // being set once here.
            PropertyChanged += MIVATIXStaticLookup_PropertyChanged;

            EntryField = new Entry();
            EntryField.Margin = new Thickness(0);
            // The entry only shows the selection; choosing a value always goes through the list
            // page.
            EntryField.IsEnabled = false;
            EntryField.FontSize = 15;
            EntryField.HorizontalOptions = LayoutOptions.FillAndExpand;

            // Only one of ResultsLabel and EntryField is placed in the layout, and ResultsLabel
            // exists only in this mode, so later code must test the same flag before touching it.
            if (MIVATIXUtility.IsRPGo)
            {
                ResultsLabel = new Label();
                ResultsLabel.Padding = new Thickness(4, 0, 4, 0);
                ResultsLabel.FontSize = 15;
                ResultsLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                ResultsLabel.VerticalTextAlignment = TextAlignment.Center;
                ResultsLabel.MaxLines = 2;
                ResultsLabel.LineBreakMode = LineBreakMode.TailTruncation;
            }

            DropDownButton = new MIVATIXVectorButton();
            DropDownButton.WidthRequest = 10;
            DropDownButton.HeightRequest = 14;
            DropDownButton.HorizontalOptions = LayoutOptions.Center;
            DropDownButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            DropDownButton.Padding = new Thickness(4, 4, 4, 0);
            DropDownButton.Source = MIVATIXIconSource.CHEVRON_RIGHT;
            DropDownButton.Clicked += DropDownButton_Clicked;

            InternalFrame = new Frame()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Padding = MIVATIXWidgetColorPalette.WIDGET_INTERNAL_PADDING,
                CornerRadius = MIVATIXWidgetColorPalette.WIDGET_CORNER_RADIUS,
                HeightRequest = MIVATIXWidgetColorPalette.WIDGET_HEIGHT
            };

            InternalSeparator = new BoxView()
            {
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 3),
            };

            InternalStackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = MIVATIXWidgetColorPalette.WIDGET_HEIGHT,
                Spacing = 0
            };

            ButtonStackLayout = new StackLayout()
            {
                WidthRequest = 50,
                HeightRequest = MIVATIXWidgetColorPalette.WIDGET_HEIGHT,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer()
            {
                NumberOfTapsRequired = 1
            };
            // One recognizer serves both the text area and the button area, so tapping anywhere on
            // the field opens the list.
            tapGestureRecognizer.Tapped += DropDownButton_Clicked;
            InternalStackLayout.GestureRecognizers.Add(tapGestureRecognizer);
            ButtonStackLayout.GestureRecognizers.Add(tapGestureRecognizer);

            InternalFrame.Content = InternalStackLayout;

            ButtonStackLayout.Children.Add(DropDownButton);

            if (MIVATIXUtility.IsRPGo)
            {
                InternalStackLayout.Children.Add(ResultsLabel);
            }
            else
            {
                InternalStackLayout.Children.Add(EntryField);    
            }
            InternalStackLayout.Children.Add(InternalSeparator);
            InternalStackLayout.Children.Add(ButtonStackLayout);



            Children.Add(InternalFrame);
        }

        public Color? PushedBackgroundColor { get; set; } = Color.WhiteSmoke;

        public bool ShowUnselectedLabelOnStartup { get; set; } = true;

        private void MIVATIXStaticLookup_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsEnabled")
            {
                ManageEnableDisableFeatures();
            }
        }

        /// <summary>
        /// I'm a listener, and someone is asking me to reload the value of the control
        /// </summary>
        public override void ReceiveChangeNotification(object o, object selectedObject, object selectedValue, string selectedLabel, MIVATIXNotificationListenerEntry n)
        {
            // A reload-only notification skips matching and just rereads the field from the
            // business object.
            if (!n.IsReloadOnly)
            {
                //Try to find an entry based on value
                foreach (MIVATIXLookupEntry ent in Entries)
                {
                    // Equals instead of == so boxed values of the same number still match.
                    if (Equals(ent.Value, selectedValue))
                    {
                        SelectFeedObject(ent);
                        // Stops at the first match; later entries with an equal value are never
                        // selected.
                        return;
                    }
                }
            }
            
            // Reached when no entry matches as well, so the control then shows whatever the
            // business object holds.
            ReloadControl();
        }

        public void ExternalChangeValueToObject(object sender, object o)
        {
            foreach (MIVATIXLookupEntry ent in Entries)
            {
                // Every matching entry is selected and pushed in turn, so duplicate values push
                // more than once and the last one wins.
                if (Equals(ent.Value, o))
                {
                    SelectedObject = ent;
                    PushValueChanges();
                }
            }
        }

        /// <summary>
        /// Receive or respond to an external call to select a particular object
        /// Set full_effect = false to avoid immediate firing of control update, outside push,
        /// and changed events.
        /// </summary>
        public void SelectFeedObject(MIVATIXLookupEntry ent, bool full_effect = true)
        {
            SelectedObject = ent;
            // The list page passes false, pops itself, and only then calls AfterSelectionActions
            // so the updates run once the field's page is showing again.
            if (full_effect)
            {
                AfterSelectionActions();
            }
        }

        public void AfterSelectionActions()
        {
            PushValueChanges(true);
        }

        private void DropDownButton_Clicked(object sender, EventArgs e)
        {
            // The wrapper suppresses a second activation within 100 ms, so a double tap does not
            // push two list pages.
            MIVATIXUtility.PreventDoubleEntry(async () => {
                Color oldcolor = ButtonStackLayout.BackgroundColor;

                ButtonStackLayout.BackgroundColor = MIVATIXWidgetColorPalette.PUSHED_BACKGROUND_COLOR;


                // Briefly shows a pressed colour and restores the previous one after 75 ms.
                MIVATIXUtility.RunOnMainThreadAfterDelay(75, () => {
                    ButtonStackLayout.BackgroundColor = oldcolor;
                });

                await ActivateDropDown();
            }, 100);
        }

        protected async Task ActivateDropDown()
        {
            await MyNavigation.PushAsync(new MIVATIXStaticLookupListPage()
            {
                LookupField = this
            });
        }

        #region Scriptable
        public string EnableIf
        {
            get { return EnableIfPredicate.ToString(); }
            set { EnableIfPredicate = BooleanOperatorExpression.Parse(value, null); }
        }

        public BooleanOperatorExpression EnableIfPredicate { get; set; }

        public string AlwaysRequireIf
        {
            get { return AlwaysRequireIfPredicate.ToString(); }
            set { AlwaysRequireIfPredicate = BooleanOperatorExpression.Parse(value, null); }
        }

        public BooleanOperatorExpression AlwaysRequireIfPredicate { get; set; }

        public string SkipValidationIf
        {
            get { return SkipValidationIfPredicate.ToString(); }
            set { SkipValidationIfPredicate = BooleanOperatorExpression.Parse(value, null); }
        }

        public BooleanOperatorExpression SkipValidationIfPredicate { get; set; }
        #endregion

        #region MIVATIXDataControl
        public ITMABusinessObjectContainer BusinessObjectContainer
        {
            get { return businessObjectContainer; }
            set
            {
                businessObjectContainer = value;
                // Registration happens on every assignment, so assigning the same container twice
                // registers this control twice; assigning null throws here.
                businessObjectContainer.RegisterDataControl(this);
            }
        }

        public List<MIVATIXLookupEntry> GetAvailableLookupEntries()
        {
            // Without deselection the list is exactly Entries, with no way to clear the value.
            if (DisableDeselection)
                return Entries;

            //Allow the optional 'nil' version to be null here
            List<MIVATIXLookupEntry> ret = new List<MIVATIXLookupEntry>();

            // The nil entry has a null Value, so picking it writes null to the field.
            MIVATIXLookupEntry nilent = new MIVATIXLookupEntry()
            {
                Label = NilValueLabel,
                DisplayLabel = NilValueDisplayLabel,
                Value = null
            };

            if (Entries.Count > 0 | Entries != null)
            {
                ret.Add(nilent);
                ret.AddRange(Entries);
                return ret;
            }
                

            return Entries;
        }

        public bool ShouldSuppressAutoDisable { get; set; }

        /// <summary>
        /// Indicates that the DataControlInit() method has completed at least once for this control
        /// </summary>
        public bool IsDataControlInitCompleted { get; set; }

        /// <summary>
        /// Indicates whether the user has requested any actual changes on the BO via this widget
        /// </summary>
        public bool DidUserChangeValues { get; set; }

        public object SelectedValue { get { return SelectedObject?.Value; } }
        public string SelectedLabel { get { return SelectedObject?.BestDisplayLabel; } }

        public virtual void ReloadControl()
        {
            this.DataControlInit();
            this.DataControlInitPhaseTwo();
        }

        public virtual void DataControlUninit()
        {
            IsDataControlInitCompleted = false;
            SelectedObject = null;
            ManageEnableDisableFeatures();
        }

        public virtual bool DataControlInitPhaseTwo()
        {
            return true;
        }

        public virtual bool DataControlInit()
        {
            string scrname = MIVATIXUtility.GetScreenName(this);
            MIVATIXUtility.SetLangstringOnObject(this);
            
            //Setup translation fields
            foreach (MIVATIXLookupEntry ent in Entries)
            {
                // Entries that already carry a screen name are left untranslated here.
                if (string.IsNullOrEmpty(ent.ScreenName))
                {
                    ent.ScreenName = scrname;
                    ent.TranslateControl();
                }
            }

            if (!string.IsNullOrWhiteSpace(FieldName))
            {
                object fieldval = MIVATIXUtility.GetPropertyPathGeneric(BusinessObjectContainer.BusinessObject, FieldName);
                // A null field becomes -1 so it can match an entry whose value stands for "none";
                // the following null check is then always true.
                if (fieldval == null) fieldval = -1;
                if (fieldval != null)
                {
                    SelectedObject = null;
                    foreach (MIVATIXLookupEntry ent in Entries)
                    {
                        // Reference comparison mostly fails for boxed values; the string
                        // comparison below does the real matching, and ent.Value must not be null
                        // there.
                        if (ent.Value == fieldval)
                        {
                            SelectedObject = ent;
                        }
                        else if (ent.Value.ToString().Equals(fieldval.ToString()))
                        {
                            //Some lookups are saved as strings, where the end-type of the underlying BO is actually something else
                            SelectedObject = ent;
                        }
                    }
                }
            }

            if (EnableIfPredicate != null && BusinessObjectContainer.IsEditMode)
            {
                // The predicate result is compared to boxed true, so any other result, including
                // null, disables the control.
                IsEnabled = EnableIfPredicate.EvaluateWithObject(BusinessObjectContainer.BusinessObject).Equals(true);
            }

            //Always disabled if not in edit mode
            if (!BusinessObjectContainer.IsEditMode) IsEnabled = false;

            // False reports a load rather than a user edit to the container.
            PushValueChangesLocal(false);
            ValidateAndUpdateLook();
            
            IsDataControlInitCompleted = true;
            
            return true;
        }
        #endregion

        #region MIVATIXLookup-Specific
        public string NilValueLabel { get { return MIVATIXUtility.Translate(ScreenName ?? "", ControlName + "NilValue", "* Remove Selection *"); } }
        public string NilValueDisplayLabel
        {
            get
            {
                if (UseSelectIndexIfNull)
                {
                    // Throws when SelectIndex is outside Entries.
                    return Entries[SelectIndex].BestDisplayLabel;
                }
                else
                {
                    return MIVATIXUtility.Translate(ScreenName ?? "", ControlName + "NilValue", "* Remove Selection *");
                }
            }
        }

        public void PushValueChangesLocal(bool has_actual_changes = true)
        {
            //Set the textbox text
            if (SelectedObject == null && ShowUnselectedLabelOnStartup)
            {
                // With ShowUnselectedLabelOnStartup false, a null selection shows an empty string
                // instead.
                ApplyResultToLabel(NilValueDisplayLabel);
            }
            else
            {
                ApplyResultToLabel(SelectedLabel);
            }

            EnableDisableChildControls();

            //Push the value changes to the BO
            if (SelectedValue != null && SelectedValue is int && (int)SelectedValue == -1)
            {
                SelectedObject = null;

                if (!string.IsNullOrWhiteSpace(FieldName))
                {
                    MIVATIXUtility.SetPropertyGeneric(BusinessObjectContainer.BusinessObject, FieldName, null); 
                }

                if (!string.IsNullOrWhiteSpace(LabelFieldName))
                {
                    MIVATIXUtility.SetPropertyGeneric(BusinessObjectContainer.BusinessObject, LabelFieldName, null);
                }
            }

            BusinessObjectContainer.BusinessObjectDidChange(has_actual_changes);
        }

        public void PushValueChanges(bool from_manipulation = false)
        {
            // Runs the local push first, so a -1 selection is already cleared before SelectedValue
            // is written out.
            PushValueChangesLocal();
            PushValueChangesToBusinessObject();

            // Listeners see the final selection, after any -1 entry has been turned into null.
            MIVATIXUtility.ProcessNotificationListeners(this, SelectedObject, NotificationListeners);

            if (from_manipulation) ControlManipulated?.Invoke(this, EventArgs.Empty);
            ControlModified?.Invoke(this, EventArgs.Empty);

            ValidateAndUpdateLook();

            // The container is told of a change twice per push: once from the local push and once
            // here.
            if (businessObjectContainer != null)
                businessObjectContainer.BusinessObjectDidChange(true);
        }

        private void ValidateAndUpdateLook()
        {
            Page p = CurrentPage;
            bool valid = MIVATIXUtility.PerformBasicValidations(this, p);
            InternalFrame.BorderColor = valid ? CurrentColorPalette.BorderColor : MIVATIXWidgetColorPalette.ERROR_COLOR;
        }

        public virtual void PushValueChangesToBusinessObject()
        {
            if (!string.IsNullOrWhiteSpace(FieldName))
            {
                MIVATIXUtility.SetPropertyGeneric(BusinessObjectContainer.BusinessObject, FieldName, SelectedValue);
            }

            if (!string.IsNullOrWhiteSpace(LabelFieldName))
            {
                MIVATIXUtility.SetPropertyGeneric(BusinessObjectContainer.BusinessObject, LabelFieldName, SelectedLabel);
            }

            // Set on every push, including ones from external value changes, not only from user
            // picks.
            DidUserChangeValues = true;
        }

        public MIVATIXWidgetColorPalette CurrentColorPalette
        {
            get
            {
                if (!IsEnabled)
                {
                    return MIVATIXWidgetColorPalette.Disabled;
                }
                else
                {
                    return MIVATIXWidgetColorPalette.EnabledNonEnterable;
                }
            }
        }

        public Page CurrentPage { get { return MIVATIXUtility.FindContainingPage(this); } }


        public void ManageEnableDisableFeatures()
        {
            //Get colorpalette
            MIVATIXWidgetColorPalette palette = CurrentColorPalette;


            InternalFrame.BorderColor = palette.BorderColor;
            InternalFrame.BackgroundColor = palette.BackgroundColor;

            InternalSeparator.BackgroundColor = palette.SeparatorColor;


            if (MIVATIXUtility.IsRPGo)
            {
                ResultsLabel.BackgroundColor = palette.BackgroundColor;
                ResultsLabel.FontAttributes = IsEnabled ? FontAttributes.None : FontAttributes.Italic;
            }
            else
            {
                EntryField.BackgroundColor = palette.BackgroundColor;
                EntryField.FontAttributes = IsEnabled ? FontAttributes.None : FontAttributes.Italic;
            }

            //Decide whether to enable children based on background color
            bool childenabled = InternalFrame.BackgroundColor == MIVATIXWidgetColorPalette.EnabledFieldBackgroundColor;

            //If background = 'EnabledFieldBackgroundColor' that means it's editable
            InternalStackLayout.IsEnabled = childenabled;
            DropDownButton.IsEnabled = childenabled;

            ButtonStackLayout.IsEnabled = childenabled;
            DropDownButton.Source = childenabled ? MIVATIXIconSource.CHEVRON_RIGHT : MIVATIXIconSource.CHEVRON_RIGHT_DISABLED;
        }
        #endregion

        #region Child Control Manipulators

        /// <summary>
        /// Enables and disables child controls which depend on this control based on its value
        /// </summary>
        public void EnableDisableChildControls()
        {
            foreach (MIVATIXLookupEntry ent in Entries)
            {
                // Reference comparison, so only the exact selected entry object shows its
                // children.
                ent.ShowHideChildrenIfSelected(SelectedObject == ent);
            }

            // With no selection, the entry at SelectIndex shows its children as if chosen, without
            // changing the field.
            if (SelectedObject == null && UseSelectIndexIfNull)
            {
                Entries[SelectIndex]?.ShowHideChildrenIfSelected(true);
            }
        }

        /// <summary>
        /// Applies the result text intelligently to either the Entry or Label field
        /// </summary>
        /// <param name="resultText"></param>
        private void ApplyResultToLabel(string resultText)
        {
            // Null or blank text becomes empty so the field never shows a null.
            if (string.IsNullOrWhiteSpace(resultText))
                resultText = "";

            if (MIVATIXUtility.IsRPGo)
            {
                ResultsLabel.Text = resultText;
            }
            else
            {
                EntryField.Text = resultText;
            }
        }
    #endregion
}
}
