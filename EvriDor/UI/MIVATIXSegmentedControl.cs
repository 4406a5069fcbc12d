using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using EvriDor.DataModel.Expression;
using EvriDor.DataModel;

namespace EvriDor.UI
{
    // A segmented control is a buttons under labels
    // This is heavily inspired by Android's mGO Entry segmented control

    /// <summary>
    /// Add a segmented control (or something that emulates one) to your UI.
    ///     In ParseXmlIntoObject, or the screen's ControlModified, put in the code that will manipulate the Entries property
    ///     and provide the items in the list for clickthrough
    /// </summary>
    public class MIVATIXSegmentedControl: ContentView, ITMADataControl, ITMAUsesLangstring, ITMANotificationListener
    {
        // Full list of the Entries property
        public List<MIVATIXLookupEntry> Entries { get; set; } = new List<MIVATIXLookupEntry>();

        public MIVATIXLookupEntry SelectedObject { get; set; }

        // 8.24.17 This should nearly always be true since UrDoneAlwaysEnabled forces all of the controls down if you can sign
        // The only reason it might not be true is if you're looking at a screen that doesn't follow with button enablement on real time changes
        public bool ShouldSuppressAutoDisable { get; set; }

        public BooleanOperatorExpression AlwaysRequireIfPredicate { get; set; }
        public BooleanOperatorExpression SkipValidationIfPredicate { get; set; }
        public List<MIVATIXNotificationListenerEntry> NotificationListeners { get; set; } = new List<
            MIVATIXNotificationListenerEntry>();

        public event EventHandler ControlManipulated;
        public event EventHandler ControlModified;

        #region Classic Required Members

        public string ScreenName { get; set; }
        public string ControlName { get; set; }
        public MIVATIXLangstring Langstring { get; set; }

        #endregion

        #region Data Control-related Members

        public string FieldName { get; set; }
        public string LabelFieldName { get; set; }
        public bool IsRequired { get; set; }
        public ITMABusinessObjectContainer BusinessObjectContainer { get; set; }

        // This is a grid that has to fit withing the frame...
        ContentView ExternalFrame { get; set; }
        Grid buttonGrid;

        public event EventHandler ButtonLayoutRequired;

        #endregion


        /// <summary>
        /// Entries is still empty here, so this loop adds no columns; each button gets its column
        /// from Grid.SetColumn in LayoutSegments.
        /// </summary>
        public MIVATIXSegmentedControl()
        {
            ExternalFrame = new Frame
            {
                // This frame HAS to be the right size because its purpose is to overcome the flow layout calculating geometry based on a nested Grid
                // because they are quite finicky about it
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                HasShadow = false,
                IsClippedToBounds = true,
                CornerRadius = 0f,
                BorderColor = Color.Transparent,
                Padding = 0,
                Margin = 0
            };

            buttonGrid = new Grid
            {
                ColumnSpacing = 4,
                Padding = 0,
                Margin = 0
            };

            foreach (var entry in Entries)
                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = GridLength.Star
                });

            ExternalFrame.Content = buttonGrid;
            Content = ExternalFrame;
        }

        /// <summary>
        /// When ButtonLayoutRequired has a handler, that handler does the layout and the default
        /// buttons are not built.
        /// </summary>
        public void LayoutSegments()
        {
            if (ButtonLayoutRequired != null)
            {
                ButtonLayoutRequired?.Invoke(this, EventArgs.Empty);
                return;
            }
            // Waiting till the end to add it to the stack is the only we could do it
            buttonGrid.Children.Clear();

            var i = 0;
            foreach (var entry in Entries)
            {
                // The button for the selected entry is blue with white text; the others use the
                // normal field colours with a 9A9A9A border.
                var but = new MIVATIXButton
                {
                    Text = entry.Label,
                    BackgroundColor = (entry == SelectedObject) ? MIVATIXWidgetColorPalette.RPBlue : MIVATIXWidgetColorPalette.EnabledFieldBackgroundColor,
                    BorderColor = (entry == SelectedObject) ? MIVATIXWidgetColorPalette.RPBlue : Color.FromHex("9A9A9A"),
                    TextColor = (entry == SelectedObject) ? Color.White : MIVATIXWidgetColorPalette.LabelTextColor,
                    ExtraData = entry,
                    Padding = new Thickness(12, 0),
                    Margin = 0,
                    CornerRadius = 3,
                    BorderWidth = 1,

                };

                // When we clone this, we need to be sensitive to the label/value pairings
                Grid.SetColumn(but, i++);

                // A click writes the value to the record first, then recolours every button in
                // place instead of rebuilding the row.
                but.Clicked += (o, e) =>
                {
                    SelectedObject = entry;
                    PushValueChangesLocal();
                    foreach (var buttongroupbutton in buttonGrid.Children)
                    {
                        // The button's ExtraData holds its MIVATIXLookupEntry
                        MIVATIXButton tmabutton = (MIVATIXButton)buttongroupbutton;
                        if (tmabutton.ExtraData == SelectedObject)
                        {
                            tmabutton.BackgroundColor = MIVATIXWidgetColorPalette.RPBlue;
                            tmabutton.BorderColor = MIVATIXWidgetColorPalette.RPBlue;
                            tmabutton.TextColor = Color.White;
                        }
                        else
                        {
                            tmabutton.BackgroundColor = MIVATIXWidgetColorPalette.EnabledFieldBackgroundColor;
                            tmabutton.BorderColor = Color.FromHex("9A9A9A");
                            tmabutton.TextColor = MIVATIXWidgetColorPalette.LabelTextColor;
                        }
                    }

                };

                buttonGrid.Children.Add(but);
            }
        }

        #region MIVATIXDataControl Protocol
        
        /// <summary>
        /// Clears the selection and loads it again from the record.
        /// </summary>
        public void ReloadControl()
        {
            DataControlUninit();
            DataControlInit();
        }

        /// <summary>
        /// Entries must be filled before this runs; entries with no ScreenName take the control's
        /// screen name and are translated once.
        /// </summary>
        public bool DataControlInit()
        {
            // ScreenName has to be set for Langstrings to be computed
            var screenName = MIVATIXUtility.GetScreenName(this);
            MIVATIXUtility.SetLangstringOnObject(this);
            foreach (var entry in Entries)
            {
                if (string.IsNullOrEmpty(entry.ScreenName))
                {
                    entry.ScreenName = screenName;
                    entry.TranslateControl();
                }
            }

            // Load from the Entries list according to the value, which is implicitly the literal value of BusinessObject
            if (!String.IsNullOrWhiteSpace(FieldName))
            {
                // Needs BusinessObjectContainer and its BusinessObject set whenever FieldName is
                // set.
                var backingField = MIVATIXUtility.GetPropertyPathGeneric(BusinessObjectContainer.BusinessObject, FieldName);
                if (backingField != null)
                {
                    // The loop does not stop on a match, so if several entries equal the field
                    // value the last one is selected.
                    foreach (var entry in Entries)
                    {

                        // Equals, not ==...Do not assume that these are the same object in memory
                        // Because the data is stored in an int64, but this is stored as an int32, You can't just cast it over

                        if (entry.Value.Equals(backingField) || entry.Value.ToString().Equals(backingField.ToString()))
                        {
                            SelectedObject = entry;
                        }

                    }

                }
            }


            // Writes back the matched value, or null if nothing matched, without raising
            // ControlManipulated.
            PushValueChangesLocal(false);

            ValidateAndUpdateLook();
            IsDataControlInitCompleted = true;
            // Buttons are built after the selection is known, so the selected one is coloured on
            // first display.
            LayoutSegments();
            return true;
        }

        public MIVATIXWidgetColorPalette CurrentColorPalette
        {
            get
            {
                if (!IsEnabled) return MIVATIXWidgetColorPalette.Disabled;
                return MIVATIXWidgetColorPalette.EnabledNonEnterable;
            }
        }

        private void ValidateAndUpdateLook()
        {
            MIVATIXUtility.PerformBasicValidations(this, null);

        }


        /// <summary>
        /// Writes the value to FieldName and the label to LabelFieldName, or null to both when
        /// nothing is selected; ControlManipulated is raised only for real user changes.
        /// </summary>
        public void PushValueChangesLocal(bool has_actual_changes = true)
        {
            // These functions need to be coded exactly similarly to code on the client
            // This is equivalent to mGO letterboxing, where the master record list always has something selected

            // Push these trhough to BusinessObject
            // If no Label field is present, then we just ignore it
            // Since the value is the "first class" citizen, use it as the base context

            if (!string.IsNullOrWhiteSpace(FieldName))
            {

                if (SelectedObject == null)
                {
                    MIVATIXUtility.SetPropertyGeneric(BusinessObjectContainer.BusinessObject, FieldName, null);
                }
                else
                    MIVATIXUtility.SetPropertyGeneric(BusinessObjectContainer.BusinessObject, FieldName, this.SelectedObject.Value);

            }

            if (!String.IsNullOrWhiteSpace(LabelFieldName))
            {
                // This should never be needed physically for validations or notifications
                if (SelectedObject == null)
                    MIVATIXUtility.SetPropertyGeneric(BusinessObjectContainer.BusinessObject, LabelFieldName, null);
                else
                    MIVATIXUtility.SetPropertyGeneric(BusinessObjectContainer.BusinessObject, LabelFieldName, SelectedObject.Label);
            }


            if (has_actual_changes)
                ControlManipulated?.Invoke(this, EventArgs.Empty);
            // Have to validate and set the color and access level since we are fully IBO
            BusinessObjectContainer.BusinessObjectDidChange(has_actual_changes);
        }

	    public bool IsDataControlInitCompleted { get; set; }


        // Not needed
        public bool DataControlInitPhaseTwo()
        {
            // Since Entries have to be loaded, this will always be true
            return true;
        }

        public void DataControlUninit()
        {
            IsDataControlInitCompleted = false;
            // Only clears the selection; the buttons keep their old colours until LayoutSegments
            // runs again.
            SelectedObject = null;
            
        }


        public void ExternalChangeValueToObject(object sender, object value)
        {
        }

	    public void ReceiveChangeNotification(object o, object selectedObject, object selectedValue, string selectedLabel,
		    MIVATIXNotificationListenerEntry n)
	    {
      
	    }

        #endregion

    }
}
