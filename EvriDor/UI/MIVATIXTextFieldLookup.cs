using Xamarin.Forms;
using EvriDor.DataModel;
using System;
using EvriDor.DataModel.Expression;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EvriDor.UI
{
    /// <summary>
    /// A lookup field that shows the label of a chosen record, opens a search list page, and keeps
    /// SelectedObject, SelectedValue and SelectedLabel in step with its parent and child lookups
    /// and with the container's business object. It also acts as a business object container for
    /// its own subfields, exposing SelectedObject as BusinessObject.
    /// </summary>
    public class MIVATIXTextFieldLookup : ContentView, ITMADataControl, ITMAUsesLangstring, ITMAZoomableControl, ITMABusinessObjectContainer, ITMANotificationListener, ITMAFocusableControl
    {
        /// <summary>
        /// The technician preference id that turns on location filtering.
        /// </summary>
        public const int PREF_MIVATIX_FILTER_BY_LOCATION = 1355;

        #region Attributes
        #region Drawing Properties

        public bool ResyncOnSelection { get; set; }

        public BoxView InternalSeparator { get; set; }
        public StackLayout InternalStackLayout { get; set; }
        public Frame InternalFrame { get; set; }
        public StackLayout ButtonStackLayout { get; set; }
        public Entry EntryField { get; set; }
        public Label ResultsLabel { get; set; }
        public MIVATIXVectorButton DropDownButton { get; set; }
        public Image ZoomBar { get; set; }

        /// <summary>
        /// This is an additional set of objects that are managed by this object.  These objects will also
        /// be applicable to binding setups.
        /// </summary>
        /// <value>The additional managed objects.</value>
        public List<MIVATIXBusinessObject> AdditionalManagedObjects { get; private set;  } = new List<MIVATIXBusinessObject>();

        #endregion
        #region Layout Properties

        public ReturnType ReturnType { get; set; } = ReturnType.Next;

        #endregion
        #region Behavioral Properties
        #endregion

        public List<View> AdditionalFocusItems { get; set; } = new List<View>();

        // This attribute is not serializable to layout files, so let us define it directly here.
        public IList<MIVATIXZoomField> ZoomFields { get; set; } = new List<MIVATIXZoomField>();

        public string EntityValueFieldName { get; set; } = "Id";

        /// <summary>
        /// If TRUE, clicking on the result a second time deselects it.  Typically you should leave
        /// this on.  There are exceptions where you don't want it (mostly dealing with the geofence stuff)
        /// </summary>
        /// <value><c>true</c> if deselection should be allowed; otherwise, <c>false</c>.</value>
        public bool IsDeselectionEnabled { get; set; } = true;

        public List<ITMADataControl> ChildControls { get; set; } = new List<ITMADataControl>();

        public List<MIVATIXNotificationListenerEntry> NotificationListeners { get; set; } = new List<MIVATIXNotificationListenerEntry>();

        #region Control Properties
        #endregion

        #endregion
        #region Primary Setup Methods

        public MIVATIXTextFieldLookup()
        {
            InternalStackLayout = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand };

            InternalFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Padding = MIVATIXWidgetColorPalette.WIDGET_INTERNAL_PADDING,
                CornerRadius = MIVATIXWidgetColorPalette.WIDGET_CORNER_RADIUS,
                HeightRequest = MIVATIXWidgetColorPalette.WIDGET_HEIGHT,
            };

            InternalSeparator = new BoxView { WidthRequest = 1, VerticalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 3) };

            EntryField = new Entry() { Margin = new Thickness(0, 0, 5, 0), FontSize = 15 };
            EntryField.TextChanged += EntryField_TextChanged;
            EntryField.Focused += EntryField_Focused;
            EntryField.Unfocused += EntryField_Unfocused;
            EntryField.HorizontalOptions = LayoutOptions.FillAndExpand;
            // In RPGo mode a read-only label is shown instead of the entry, and ResultsLabel
            // exists only in that mode. Every later use of ResultsLabel is guarded by the same
            // check.
            if (MIVATIXUtility.IsRPGo)
            {
                ResultsLabel = new Label() { Margin = new Thickness(4, 0, 4, 0), FontSize = 15 };
                ResultsLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                ResultsLabel.VerticalTextAlignment = TextAlignment.Center;
            }

            ButtonStackLayout = new StackLayout() { WidthRequest=50, HeightRequest = MIVATIXWidgetColorPalette.WIDGET_HEIGHT, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.CenterAndExpand };

            DropDownButton = new MIVATIXVectorButton();
            DropDownButton.WidthRequest = 10;
            DropDownButton.HeightRequest = 14;
            DropDownButton.HorizontalOptions = LayoutOptions.Center;
            DropDownButton.VerticalOptions = LayoutOptions.CenterAndExpand;

            DropDownButton.Source = MIVATIXIconSource.CHEVRON_RIGHT;

            DropDownButton.Clicked += DropDownButton_Clicked;

            InternalFrame.Content = InternalStackLayout;
            this.Content = InternalFrame;

            ButtonStackLayout.Children.Add(DropDownButton);
            if (MIVATIXUtility.IsRPGo)
            {
                InternalStackLayout.Children.Add(ResultsLabel);
            } else {
                InternalStackLayout.Children.Add(EntryField);
            }
            InternalStackLayout.Children.Add(InternalSeparator);
            InternalStackLayout.Children.Add(ButtonStackLayout);

            var tapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            // One single-tap recognizer is shared by the row and the button area, so tapping
            // anywhere opens the list.
            tapGestureRecognizer.Tapped += DropDownButton_Clicked;
            InternalStackLayout.GestureRecognizers.Add(tapGestureRecognizer);
            ButtonStackLayout.GestureRecognizers.Add(tapGestureRecognizer);

            var tapFocusGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 2
            };
            tapFocusGestureRecognizer.Tapped += (object s, EventArgs e) => {
                FocusEvriDor();
            };
            // A double tap focuses the control, which brings up its focus toolbar.
            this.GestureRecognizers.Add(tapFocusGestureRecognizer);

            ManageEnableDisableFeatures();
        }

        public string ScreenName { get; set; }
        public string ControlName { get; set; }

        public MIVATIXLangstring Langstring { get; set; }

        public string FieldName { get; set; }

        public bool IsRequired { get; set; }

        public bool ObjectsLocatedManually { get; set; }

        /// <summary>
        /// Changes to the framework IsEnabled are copied into IsEnabledEvriDor, so both flags and
        /// the colours stay aligned.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "IsEnabled") {
                IsEnabledEvriDor = this.IsEnabled;
                ManageEnableDisableFeatures();
            }
        }

        #region ITMAFocusableControl
        public event EventHandler Completed;
        public VisualElement Next { get; set; }

        public virtual void PerformNextAction()
        {
            MIVATIXFocusableControlUtil.PerformNextActionDefault(this);
        }

        public virtual void PerformGoAction()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        public virtual void PerformDoneAction()
        {
            MIVATIXFocusableControlUtil.PerformDoneActionDefault(this);
        }

        private bool is_enabled_evridor = true;
        public bool IsEnabledEvriDor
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

        public virtual bool FocusEvriDor()
        {
            // A control that cannot take typed text does not receive keyboard focus. Instead it
            // runs the after-focus actions and reports success.
            if (CanEditText)
            {
                return EntryField.Focus();
            } 
            MIVATIXFocusableControlUtil.AfterFocusActions(this);
            return true;
        }

        public virtual void UnfocusEvriDor()
        {
            EntryField.Unfocus();
        }
        #endregion

        public event EventHandler ControlManipulated;
        public event EventHandler ControlModified;

        private async void ScanButton_Activated(object sender, EventArgs e)
        {
            // don't increment the usage frequency; this a very minor form of auto-complete, not a selection
            await MIVATIXUtility.PreventDoubleEntry(async () => {
                await MIVATIXUtility.PerformScan(EntryField);
            });
        }
        private async void ZoomButton_Activated(object sender, EventArgs e)
        {
            await MIVATIXUtility.PreventDoubleEntry(async () => {
                await PerformZoom();
            });
        }
        public virtual View GetFocusToolbar()
        {
            var copy_button = new MIVATIXVectorButton() {
                Source = MIVATIXIconSource.COPY_WHITE,
                HeightRequest = 28,
                WidthRequest = 28,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(5,0,8,0)
            };
            copy_button.Pressed += (o, e) => {
                MIVATIXUtility.PlatformHandler.CopyToClipboard(this.SelectedLabel);
            };


            // The scan button appears only when the control is enabled.
            var scan_button = new MIVATIXVectorButton() {
                IsVisible = this.IsEnabledEvriDor,
                Source = MIVATIXIconSource.BARCODE_WHITE,
                HeightRequest = 28,
                WidthRequest = 28,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(8, 0, 8, 0)
            };
            scan_button.Pressed += ScanButton_Activated;

            var zoom_button2 = new Button
            {
                Text = "Zoom",
                TextColor = Color.White,
                IsVisible = this.IsZoomableField && !string.IsNullOrWhiteSpace(this.SelectedLabel),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(0, 0, 0, 4),
                HeightRequest = 35,
            };

            zoom_button2.Pressed += ZoomButton_Activated;

            List<View> items = new List<View>() { copy_button, scan_button, zoom_button2 };
            items.AddRange(this.AdditionalFocusItems);

            return MIVATIXFocusableControlUtil.GenerateStandardFocusToolbar(this,items);
        }

        void EntryField_Focused(object sender, FocusEventArgs e)
        {
            MIVATIXFocusableControlUtil.AfterFocusActions(this);
            // Typed text reaches the bound record only while the entry has focus.
            // UpdateLabelAndText also writes EntryField.Text, and this flag keeps those
            // programmatic writes from clearing the selected value through EntryField_TextChanged.
            propagateFieldChanges = true;
        }
        void EntryField_Unfocused(object sender, FocusEventArgs e)
        {
            MIVATIXFocusableControlUtil.AfterUnfocusActions(this);
            // Once focus leaves, later text writes (selections, notifications, init) change only
            // the display and no longer count as user edits.
            propagateFieldChanges = false;
        }

        private bool propagateFieldChanges;

        void EntryField_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A typed string replaces the selection outright. The label becomes the raw text, and
            // the value and object are cleared, so the record stores no stale key next to free
            // text.
            if (propagateFieldChanges) {
                this.SelectedLabel = EntryField.Text;
                this.SelectedValue = null;
                this.SelectedObject = null;
                DidUserChangeValues = true;
                UserChangedValue = true;
                // Typing counts as a manipulation, so ControlManipulated fires along with
                // ControlModified.
                this.PushValueChanges(true);
                this.ValidateAndUpdateLook();
            }
        }

        #region Primary UI Callback Actions

        void DropDownButton_Clicked(object sender, EventArgs e)
        {
            // PreventDoubleEntry keeps repeated taps from opening the list page twice.
            MIVATIXUtility.PreventDoubleEntry(async () =>
            {
                var oldcolor = this.ButtonStackLayout.BackgroundColor;
                this.ButtonStackLayout.BackgroundColor = MIVATIXWidgetColorPalette.PUSHED_BACKGROUND_COLOR;
                // The button background flashes the pushed colour for 75 ms and is then restored.
                MIVATIXUtility.RunOnMainThreadAfterDelay(75, () => {
                    this.ButtonStackLayout.BackgroundColor = oldcolor;
                });
                await ActivateDropDown();
            });
        }

        /// <summary>
        /// This method is only meaningful when enclosed within an Enterprise Table; it reloads
        /// the control to reset any defaults according to a change.
        /// </summary>
        public virtual void ReloadControl()
        {
            // Only makes sense in table context, for now.
            DataControlInit();
            DataControlInitPhaseTwo();
        }

        /// <summary>
        /// This method is meant to be called externally by other components; the control then performs an action
        /// based on the notification.  For the MIVATIXTextFieldLookup, this only applies if the control is configured
        /// to respond to notifications of the "SetValue" type.
        /// </summary>
        /// <param name="o">O.</param>
        /// <param name="notifSelectedObject">Notif selected object.</param>
        /// <param name="notifSelectedValue">Notif selected value.</param>
        /// <param name="notifSelectedLabel">Notif selected label.</param>
        public virtual void ReceiveChangeNotification(object o, object notifSelectedObject, object notifSelectedValue, string notifSelectedLabel, MIVATIXNotificationListenerEntry n)
        {
            // Reload-only entries skip all value handling and re-run both init phases.
            if (n.IsReloadOnly) {
                this.ReloadControl();
            } else {
                // Basically, if our value is the nothing in particular, we've been told to populate
                // it with something, and it has no predicate of its own, we can just go ahead and assume
                // the label and the value that was passed to it.  Otherwise, pass the value on to our isolated
                // method to figure out what to do.
                if ((SelectedValue == null) || ((SelectedValue != null) && n.ShouldOverwriteValue)) {
                    // A value the user chose is kept unless its label is blank.
                    if ((!UserChangedValue) || string.IsNullOrWhiteSpace(SelectedLabel)) {
                        // If we don't have values explicitly...
                        if ((notifSelectedValue != null) || n.NotifyOnBlankValues) {
                            ExternalChangeValueToObject(o, notifSelectedValue);
                        }

                        // The passed label is used only when no record was resolved for the value.
                        if (SelectedObject == null && notifSelectedLabel != null) {
                            UpdateLabelAndText(notifSelectedLabel);
                        }

                        PushValueChanges(n.TreatAsManipulation);
                    }
                    if (n.DisableIfValuePresent) {
                        if (notifSelectedObject != null) {
                            this.IsEnabledEvriDor = false;

                            // When a source object exists but no value came with it, the control
                            // is cleared and locked.
                            if (notifSelectedValue == null) {
                                UpdateLabelAndText("");
                                PushValueChanges(n.TreatAsManipulation);
                            }
                        }
                    }
                }
            }
            this.ValidateAndUpdateLook();
            // Controls with a parent rerun phase two so that their enabled state reflects the new
            // value.
            if (ParentControl != null) {    // If we're a subset of another one, may need to look up
                this.DataControlInitPhaseTwo();
            }
        }

        protected virtual async Task ActivateDropDown()
        {
            var page = new MIVATIXTextFieldLookupListPage();
            page.LookupField = this;

            // Remote-only search needs the network, so the page is not pushed when the network is
            // unreachable.
            if (page.LookupField.SearchRemoteOnly && !MIVATIXUtility.IsNetworkReachable())
            {
                MIVATIXUtility.DisplayAlert(null, MIVATIXUtility.Translate("iPadSystemMessages/titleNetworkUnreachable", "Network Unreachable"),
                    MIVATIXUtility.Translate("iPadSystemMessages/msgNetworkUnreachable", "This operation is unavailable because the network is currently unreachable.\\nPlease try again later."), MIVATIXUtility.OK_BUTTON_TITLE);
                return;
            }

            await this.Navigation.PushAsync(page);
        }

        private HashSet<ITMADataControl> DataControlsInternal { get; set; } = new HashSet<ITMADataControl>();
        public System.Collections.Generic.IEnumerable<ITMADataControl> DataControls { get { return DataControlsInternal; } }
        public System.Collections.Generic.IList<ITMADataControl> EditModeManagedControls { get; set; }

        public bool ShouldSuppressAutoDisable { get; set; }

        public void RegisterDataControl(ITMADataControl ctrl)
        {
            this.DataControlsInternal.Add(ctrl);
        }

        /// <summary>
        /// The value of this property would be made available primarily to child components, but also
        /// to any other top-level component that is acting in a business object container capacity.
        /// In this case, the container is a place-holder, indicating to any child objects in the container
        /// what its business object, if any, is to be.
        /// </summary>
        /// <value>The business object.</value>
        public MIVATIXBusinessObject BusinessObject {
            get {
                return this.SelectedObject;
            }
            set {
            } 
        }

        /// <summary>
        /// See documentation for EditMode.  It's supposed to mirror that.
        /// </summary>
        /// <value><c>true</c> if this instance is edit mode; otherwise, <c>false</c>.</value>
        public bool IsEditMode { 
            get {
                // Without a container, the control counts as being in edit mode.
                return BusinessObjectContainer?.IsEditMode ?? true;
            }
        }

        public virtual void AfterBusinessObjectAssignment()
        {
        }

        #region Filtering Support

        /// <summary>
        /// If specified, this function will be called with the results of any queries between the time
        /// that we do such a query and the time that we assign the values to the list.  This can be used
        /// to further refine a query that we have already done on other criteria.
        /// </summary>
        /// <value>The filter potential results function.</value>
        public Func<List<object>, List<object>> FilterPotentialResultsFunction { get; set; }

        /// <summary>
        /// A predicate defining whether or not this control is enabled.  For normal text boxes, this
        /// property is a boolean indicating whether the object is editable, doesn't work the same
        /// in this scenario; the ability to edit is determined by the Builder, not by a predicate.
        /// For this scenario, the MyMIVATIX XML layout file will supply the predicate and we will parse
        /// it into the expression object used elsewhere in the MyMIVATIX code model.
        /// </summary>
        /// <value>The enable if.</value>
        public string EnableIf { get { return this.EnableIfPredicate.ToString(); } set { this.EnableIfPredicate = BooleanOperatorExpression.Parse(value); } }

        /// <summary>
        /// Stores the actual predicate structure that was parsed (or otherwise generated) for the
        /// ComputedIfPredicateString invariant.  The invariant here is that if either item is set,
        /// both of them are set and they will stay in sync, so you can trust that this property
        /// has a valid predicate in it if ComputedIfPredicateString is still non-blank.  Conversely,
        /// if this value is null and you specify a new string into ComputedIfPredicateString, the
        /// first property set will initialize the relevant property.
        /// </summary>
        /// <value>The enable if expr.</value>
        public BooleanOperatorExpression EnableIfPredicate { get; set; }

        /// <summary>
        /// A predicate defining whether or not this item should always be required.
        /// Will be set to true if text box and if this predicate is true
        /// </summary>
        /// <value>The required if.</value>
        public string AlwaysRequireIf { get { return this.AlwaysRequireIfPredicate.ToString(); } set { this.AlwaysRequireIfPredicate = BooleanOperatorExpression.Parse(value); } }

        /// <summary>
        /// Stores the actual predicate structure that was parsed (or otherwise generated) for the
        /// ComputedIfPredicateString invariant.  The invariant here is that if either item is set,
        /// both of them are set and they will stay in sync, so you can trust that this property
        /// has a valid predicate in it if ComputedIfPredicateString is still non-blank.  Conversely,
        /// if this value is null and you specify a new string into ComputedIfPredicateString, the
        /// first property set will initialize the relevant property.
        /// </summary>
        /// <value>The required if expr.</value>
        public BooleanOperatorExpression AlwaysRequireIfPredicate { get; set; }

        /// <summary>
        /// Can be used to provide an alternate means to specify when the control should be considered
        /// as blank, ignoring a required constraint.
        /// </summary>
        /// <value>The skip if.</value>
        public string SkipValidationIf { get { return this.SkipValidationIfPredicate.ToString(); } set { this.SkipValidationIfPredicate = BooleanOperatorExpression.Parse(value); } }

        /// <summary>
        /// Can be used to provide an alternate means to specify when the control should be considered
        /// as blank, ignoring a required constraint.
        /// </summary>
        /// <value>The skip if expr.</value>
        public BooleanOperatorExpression SkipValidationIfPredicate { get; set; }

        #endregion

        #region Zoom Support

        private string zoomTypeName;

        public string ZoomTypeName {
            get {
                // The zoom type defaults to the entity type unless it is set explicitly.
                if (zoomTypeName != null) {
                    return zoomTypeName;
                }
                return this.EntityTypeName;
            }
            set {
                zoomTypeName = value;
            }
        }

        public string ZoomScreen { get; set; }
        public string ZoomMenuAccess { get; set; }

        /// <summary>
        /// Having this as a virtual property which is false allows us to override it in a subclass if we could somehow
        /// actually select more than one item (which we don't support currently).  We do, however, support a regular
        /// field to atomic entity pattern.
        /// </summary>
        /// <value>The can select multiple.</value>
        public virtual bool CanSelectMultiple { get { return false; } }

        /// <summary>
        /// A utility property so that we don't have to instantiate a zoom destination just to determine if we have
        /// requisite data or not.  Doesn't check the current forms authentication, so the app should still check that
        /// before surfacing the zoom facility.
        /// </summary>
        /// <value><c>true</c> if this instance can perform zoom; otherwise, <c>false</c>.</value>
        public bool CanPerformZoom {
            get {
                return MIVATIXUtility.CanPerformZoom(this);
            } 
        }

        /// <summary>
        /// Checks to see if this is a candidate for zoom functionality; a convenience method for field lookns
        /// that don't usually imply zoom functionality but on occasion can still support it.
        /// </summary>
        public bool IsZoomableField {
            get {
                return MIVATIXUtility.IsZoomableField(this);
            }
        }

        /// <summary>
        /// Finds a zoom destination for this object.  Generally screens that descend from GenericEditScreen will
        /// have an implicit method of transition to their detail view, but sometimes we need to provide one as a
        /// first-class citizen.
        /// </summary>
        /// <returns>The zoom.</returns>
        public async Task PerformZoom() {
            await MIVATIXUtility.PerformZoom(this);
        }

        #endregion

        public ITMABusinessObjectContainer BusinessObjectContainer { 
            get {
                return this.businessObjectContainer;
            }
            set {
                this.businessObjectContainer = value;
                // Setting a container also registers this control with it.
                this.businessObjectContainer.RegisterDataControl(this);
            }
        }

        /// <summary>
        /// For use in table controls; generally you set this to true for descendents of MIVATIXTextFieldLookupTable,
        /// that you can tell the fetching mechanism to pre-load the business objects that are seen before it
        /// tries to set the widgets.
        /// </summary>
        public bool NeedsHydratedSearch { get; set; }

        /// <summary>
        /// If TRUE, the field will permit arbitrary strings to be set to it without the need to be matched against a defined set.
        /// </summary>
        public bool IsFreeformAllowed { get; set; }

        /// <summary>
        /// If true, the Init() on this control has returned with success, and it is fully initialized.
        /// </summary>
        /// <value><c>true</c> if this instance is data control init completed; otherwise, <c>false</c>.</value>
        public bool IsDataControlInitCompleted { get; set; }

        #region Disable Action Support (mimics that used in other controls)

        /// <summary>
        /// A boolean predicate which determines whether or not to disable this control.
        /// </summary>
        /// <value>The disable control ac if.</value>
        public string DisableButtonActionIf { get; set; }

        /// <summary>
        /// If the above property DisableControlActionIf is set to true, this action defines what control should be disabled.
        /// </summary>
        /// <value>The disable control action.</value>
        public string DisableButtonActionNotice { get; set; }

        /// <summary>
        /// If the above property disableControlActionIf is set to true,
        /// this action defines the control name of the control that should be disabled.
        /// </summary>
        /// <value>The disable control action.</value>
        public string DisableButtonActionNoticeControlName { get; set; }

        #endregion

        public virtual System.Type EntityType { 
            set {
                entityType = value;
            }
            get {
                return entityType;
            }
        }

        public bool DidUserChangeValues { get; set; }

        public MIVATIXBusinessObject SelectedObject { get; set; }
        public object SelectedValue { get; set; }
        public string SelectedLabel { get; set; }

        private ITMABusinessObjectContainer businessObjectContainer;
        private System.Type entityType;

        public string EntityTypeName {
            get {
                if (this.EntityType == null) {
                    return null;
                }
                return this.EntityType.FullName;
            }
            set {
                this.EntityType = MIVATIXUtility.GetType(value);
            }
        }
        public string LabelFieldName { get; set; }
        public string EntityLabelFieldName { get; set; }
        public string EntityLabelSecondFieldName { get; set; }
        public string EntityNotesFieldName { get; set; }
        public bool EntityLabelSecondFieldSuppressSearch { get; set; }
        public bool EntityLabelSortExactMatchFirst { get; set; }
        public string EntitySortFieldName { get; set; }
        public bool EntityNotesSortExactMatchFirst { get; set; }
        public bool EntityNotesFieldSuppressSearch { get; set; }

        public IEnumerable<string> EntitySearchAttributes { get; set; }

        public bool SearchRemoteOnly { get; set; }

        public bool ShouldEagerLoad { get; set; }

        public string AdditionalPredicateString { get; set; }
        public bool ShouldUsePredicateOnLoad { get; set; }
        public ITMADataControl ParentControl { get; set; }          // These two parent controls should be ITMADataControls.
        public ITMADataControl SecondaryParentControl { get; set; }
        public ITMADataControl PrimaryChildControl { get { return ChildControls.FirstOrDefault(); } }
        public ITMADataControl SecondaryChildControl { get; set; }

        public string PredicateStringFromParent { get; set; }
        public string PredicateStringFromSecondaryParent { get; set; }

        public bool ShouldFilterByLocation { get; set; }

        /// <summary>
        /// Applied in all cases regardless of preferences.
        /// </summary>
        /// <value><c>true</c> if should force filter by location; otherwise, <c>false</c>.</value>
        public bool ShouldForceFilterByLocation { get; set; }

        /// <summary>
        /// A predicate string consisting only of fields from the business object at hand, which
        /// defines a predicate that must be true in order for the field to be stored.
        /// </summary>
        /// <value>The validating predicate string.</value>
        public string ValidatingPredicateString { get; set; }

        /// <summary>
        /// Should contain the name of a control which is responsible for displaying the
        /// error associated having issues on this control.  The control in question should be
        /// able to respond to both CurrentColorPalette and ValidateAndUpdateLook().
        /// </summary>
        /// <value>The validating predicate error control name.</value>
        public string ValidatingPredicateErrorControlName { get; set; }

        public string PredicateStringFromChild { get; set; }

        /// <summary>
        /// Specifies a key path relative to the selected object from our parent control that will be used to inform
        /// our query predicate.  If empty, we look directly for the SelectedValue.
        /// </summary>
        /// <value>The parent key path for predicate.</value>
        public string ParentKeyPathForPredicate { get; set; }

        /// <summary>
        /// Specifies a second key path relative to the selected object from the secondary parent control; see ParentKeyPathForPredicate.
        /// </summary>
        /// <value>The secondary parent key path for predicate.</value>
        public string SecondaryParentKeyPathForPredicate { get; set; }

        public bool IsParentControlValueRequired { get; set; }

        public bool IsSecondaryParentControlValueRequired { get; set; }

        public bool ShouldPerformRemoteLookupOnScan { get; set; }

        public bool UserChangedValue { get; set; }

        public string FilterByIDStringListFieldName { get; set; }

        public void BusinessObjectDidChange(bool has_changes = true)
        {
            return;
        }

        /// <summary>
        /// Returns true if will be (or already has been) asked to filter by
        /// tech location on an item-by-item basis.
        /// </summary>
        /// <value><c>true</c> if use filter by location; otherwise, <c>false</c>.</value>
        protected bool UseFilterByLocation { 
            get {
                // Forced location filtering ignores the preference. Otherwise, both the flag and a
                // preference value greater than zero are needed.
                if (ShouldForceFilterByLocation) {
                    return true;
                }
                if (!ShouldFilterByLocation) {
                    return false;
                }
                var pref = MIVATIXTechnicianPref.GetPreferenceById(PREF_MIVATIX_FILTER_BY_LOCATION);
                if (pref == null) {
                    return false;
                }
                var use_pref = pref.IntValue;
                return use_pref > 0 && use_pref != null;
            }
        }

        public MIVATIXFetchRequest GenerateFetchRequestForField(bool includeAps = true, bool includeActive = true)
        {
            var fr = new MIVATIXFetchRequest();

            var current_entity = VStatic.For(EntityType);
            fr.RecordType = EntityType;
            string active_field_name = current_entity.ActiveFieldName;
            var aps_already_contains_active = false;
            var predicates_to_merge = new List<Expression>();

            var top_level_page = MIVATIXUtility.FindContainingPage(this);
            // On any page whose type name contains AdvancedOptionsScreen, the active-record filter
            // is dropped, so inactive records can be picked there as well.
            if ((top_level_page != null) && top_level_page.ToString().Contains("AdvancedOptionsScreen")) {
                active_field_name = null;
                includeActive = false;
            }

            if (includeAps && !string.IsNullOrWhiteSpace(this.AdditionalPredicateString))
            {
                var apsstring = AdditionalPredicateString;
                if (!string.IsNullOrWhiteSpace(active_field_name)) {
                    // This is a plain substring test. If the extra predicate names the active
                    // field anywhere, the automatic "active == 1" clause is left out so the two
                    // cannot conflict.
                    aps_already_contains_active = apsstring.Contains(active_field_name);
                }
                // Placeholders in the additional predicate are filled from the container's
                // business object. This needs BusinessObjectContainer to be set.
                predicates_to_merge.Add(BooleanOperatorExpression.Parse(apsstring, new List<Object>() { BusinessObjectContainer.BusinessObject, BusinessObjectContainer.BusinessObject }));
            }

            if (!string.IsNullOrEmpty(this.PredicateStringFromParent))
            {
                string pkp = this.ParentKeyPathForPredicate;
                if (string.IsNullOrEmpty(this.ParentKeyPathForPredicate))
                {
                    pkp = "SelectedValue";
                }
                var parentGenericPath = MIVATIXUtility.GetPropertyPathGeneric(this.ParentControl, pkp);
                // A parent with no value, or with an empty string value, adds no constraint, so
                // the list stays unfiltered instead of matching nothing.
                if ((parentGenericPath != null) && ((parentGenericPath as string) != "")) {
                    predicates_to_merge.Add(BooleanOperatorExpression.Parse(this.PredicateStringFromParent, new List<object>() { parentGenericPath } ));
                }
            }

            if (!string.IsNullOrEmpty(this.PredicateStringFromSecondaryParent))
            {
                string pkp = this.SecondaryParentKeyPathForPredicate;
                if (string.IsNullOrEmpty(this.SecondaryParentKeyPathForPredicate))
                {
                    pkp = "SelectedValue";
                }
                var parentGenericPath = MIVATIXUtility.GetPropertyPathGeneric(this.SecondaryParentControl, pkp);
                // For the secondary parent, only a null value skips the constraint.
                if (parentGenericPath != null) {
                    predicates_to_merge.Add(BooleanOperatorExpression.Parse(this.PredicateStringFromSecondaryParent, new List<object>() { parentGenericPath }));
                }
            }

            // The location constraints come from the container's business object for this entity
            // type, and each one is ANDed in.
            if (UseFilterByLocation)
            {
                var loc_prediates = MIVATIXUtility.ConvertToBooleanExpressionList(BusinessObjectContainer.BusinessObject.LocationFilterConstraintsForEntityType(this.EntityType));
                predicates_to_merge.AddRange(loc_prediates);
            }

            if ((active_field_name != null) && includeActive && !aps_already_contains_active)
            {
                // For example, an active field named IsActive produces the clause "IsActive == 1".
                var actPredicate = BooleanOperatorExpression.Parse(active_field_name + " == 1", new List<object>() { active_field_name });
                predicates_to_merge.Add(actPredicate);
            }

            // Every collected clause is ANDed together. With no clauses, the predicate is an AND
            // with no subexpressions.
            var andExpr = new BooleanOperatorExpression();
            andExpr.OperatorType = BooleanOperatorType.AND;
            andExpr.SubExpressions = predicates_to_merge;

            fr.Predicate = andExpr;

            return fr;
        }

        public IEnumerable<string> GetComputedSearchAttributes()
        {
            // An explicit list of search attributes wins. Otherwise the label, second label and
            // notes fields are used, in that order, skipping any that are blank.
            if ((EntitySearchAttributes != null) && (EntitySearchAttributes.Count() > 0)) {
                return EntitySearchAttributes;
            }
            List<string> attrs = new List<string>();
            if (!string.IsNullOrWhiteSpace(EntityLabelFieldName)) {
                attrs.Add(EntityLabelFieldName);
            }
            if (!string.IsNullOrWhiteSpace(EntityLabelSecondFieldName)) {
                attrs.Add(EntityLabelSecondFieldName);
            }
            if (!string.IsNullOrWhiteSpace(EntityNotesFieldName)) {
                attrs.Add(EntityNotesFieldName);
            }
            return attrs;
        }

        public MIVATIXFetchRequest GenerateFetchRequestWithSearchParameter(string str)
        {
            var fr = GenerateFetchRequestForField();

            // A blank search string leaves the base field predicate unchanged, so the full
            // filtered list is returned.
            if (!string.IsNullOrWhiteSpace(str)) {
                var attrs = GetComputedSearchAttributes();
                var obj_subfld_expressions = new List<Expression>();
                foreach (var attr in attrs) {
                    // %K is replaced by the attribute name and %@ by the search text. Searching
                    // "pump" over Name and Notes gives (Name contains "pump" OR Notes contains
                    // "pump") AND the base predicate.
                    var macfparts1 = BooleanOperatorExpression.Parse("%K contains %@", new List<Object>() { attr, str });
                    obj_subfld_expressions.Add(macfparts1);
                }

                var macfunc1 = new BooleanOperatorExpression();
                macfunc1.OperatorType = BooleanOperatorType.OR;
                macfunc1.SubExpressions = obj_subfld_expressions;

                var macexpr = new BooleanOperatorExpression();
                macexpr.OperatorType = BooleanOperatorType.AND;
                macexpr.SubExpressions = new List<Expression>() { fr.Predicate, macfunc1 };

                fr.Predicate = macexpr;
            }

            var pl = new List<string>();
            // Fields listed here sort exact matches ahead of partial ones. The label field comes
            // before the notes field.
            if (this.EntityLabelSortExactMatchFirst) {
                pl.Add(this.EntityLabelFieldName);
            }
            if (this.EntityNotesSortExactMatchFirst) {
                pl.Add(this.EntityNotesFieldName);
            }

            fr.ExactMatchSortFields = pl;

            return fr;
        }

        public bool IsSelectionValid(MIVATIXBusinessObject obj)
        {
            return true;
        }

        public virtual void SelectFeedObject(MIVATIXBusinessObject obj, bool full_effect = true, bool from_user_interaction = false)
        {
            SelectFeedObjectBasic(obj);
            // With full_effect false, only this control's fields change, and no propagation
            // happens.
            if (full_effect) {
                AfterFeedObjectSelection(from_user_interaction);
            }
        }

        /// <summary>
        /// Call this method after DID set the feed object and want to do the effects on this control and its children.
        /// </summary>
        /// <param name="from_user_interaction">If <c>true</c> the user changed the value of this field; otherwise, <c>false</c>.</param>
        public virtual void AfterFeedObjectSelection(bool from_user_interaction = true)
        {
            if (from_user_interaction) {
                this.DidUserChangeValues = true;
            }
            this.PropagateSelectionToParentIfNeeded();
            if (from_user_interaction) {
                this.UserChangedValue = true;
            }

            this.PushValueChanges(from_user_interaction);
            this.ValidateAndUpdateLook();
            // Passing false here suppresses the container's internal manipulation handling.
            this.BusinessObjectContainer.BusinessObjectDidChange(false);    // will suppress internal manipulation
        }

        /// <summary>
        /// The frame border switches to the error colour when basic validation fails.
        /// </summary>
        protected void ValidateAndUpdateLook() {
            Page cp = CurrentPage;
            var valid = MIVATIXUtility.PerformBasicValidations(this, cp);
            this.InternalFrame.BorderColor = valid ? this.CurrentColorPalette.BorderColor : MIVATIXWidgetColorPalette.ERROR_COLOR;
        }

        /// <summary>
        /// Propagate changes to children, to the business object within the specified container, and
        /// send notice with SharedEventPropagator if from_manipulation specified
        /// </summary>
        /// <param name="from_manipulation">If set to <c>true</c> from manipulation.</param>
        public void PushValueChanges(bool from_manipulation = false)
        {
            // Children are updated first so that they can read this control's new value. The
            // business object, the listeners and the events follow.
            PushValueChangesToChildren();
            this.PushValueChangesToBusinessObject();
            this.PushValueChangesToExternal();
            if (from_manipulation) {
                ControlManipulated?.Invoke(this, EventArgs.Empty);
            }
            ControlModified?.Invoke(this, EventArgs.Empty);
            BusinessObjectContainer?.BusinessObjectDidChange(true);
        }

        public void PushValueChangesToChildren()
        {
            foreach (var child in ChildControls)
            {
                // Must be first so it can query parent for object value, if it needs it.
                child.ExternalChangeValueToObject(this, null);

                var child1 = child as MIVATIXTextFieldLookup;

                // Every child registered here is treated as a MIVATIXTextFieldLookup.
                if (child1.IsParentControlValueRequired)
                {
                    // A child that needs a parent value is enabled exactly when this control has
                    // either a value or a non-blank label.
                    child1.IsEnabled = this.HasSomeValue;
                }
            }
            if (this.SecondaryChildControl != null)
            {
                var child1 = SecondaryChildControl as MIVATIXTextFieldLookup;
                if (child1.IsParentControlValueRequired)
                {
                    child1.IsEnabled = this.HasSomeValue;
                }
            }
        }

        public bool HasSomeValue {
            get {
                if (this.SelectedValue != null) {
                    return true;
                }
                if (!string.IsNullOrWhiteSpace(this.SelectedLabel)) {
                    return true;
                }
                return false;
            }
        }

        public void PropagateSelectionToParentIfNeeded()
        {
            // Parent inherits our sense of location

            var p = this.ParentControl as MIVATIXTextFieldLookup;
            // The parent is filled from this child only when the parent has a child predicate, the
            // parent is still empty, and this control holds a value. An existing parent selection
            // is never overwritten.
            if ((p != null) && (this.SelectedValue != null) && !string.IsNullOrWhiteSpace(p.PredicateStringFromChild) && (p.SelectedValue == null))
            {
                // The parent query runs against the parent's PrimaryChildControl, which is the
                // first registered child.
                p.FromChildSelectFeedObject(p.LookupParentObjectFromChild());
            }
        }

        public MIVATIXBusinessObject LookupParentObjectFromChild()
        {
            var fr = new MIVATIXFetchRequest();
            fr.RecordType = this.EntityType;
            var predicate = BooleanOperatorExpression.Parse(this.PredicateStringFromChild, new List<object>() { PrimaryChildControl});
            fr.Predicate = predicate;

            // This runs without an explicit connection, so the fetch request's default is used.
            var results = fr.ExecuteRequest();    // will default to shared id if none specified

            if (results.Count == 0)
            {
                return null;
            }

            return results.First() as MIVATIXBusinessObject;
        }

        public void FromChildSelectFeedObject(MIVATIXBusinessObject obj)
        {
            SelectFeedObjectBasic(obj);
            PropagateSelectionToParentIfNeeded();
            var should_push_own_values = true;
            // When a child writes the same field, the parent does not push its own value into the
            // business object, so the child's value is not overwritten.
            foreach (var child in ChildControls) {
                if (child.FieldName == this.FieldName) {
                    should_push_own_values = false;
                }
            }

            if (should_push_own_values) {
                PushValueChangesToBusinessObject();
            }
            PushValueChangesToExternal();
        }

        /// <summary>
        /// Sets the label only. The value and object are cleared, so the record stores the label
        /// with no key.
        /// </summary>
        public void ExternalChangeLabelToString(Object sender, string value)
        {
            UpdateLabelAndText(value);
            this.SelectedValue = null;
            this.SelectedObject = null;
            PushValueChanges(false);    // propagate up
        }

        /// <summary>
        /// Sets the value, resolves its record, refreshes the label, fills the parent if needed,
        /// and pushes the change without counting it as a manipulation.
        /// </summary>
        public virtual void ExternalChangeValueToObject(Object sender, Object value)
        {
            SelectedValue = value;

            SelectedObject = ObjectForValue(value);

            if (string.IsNullOrWhiteSpace(EntityLabelFieldName) || (SelectedObject == null)) {
                // Without a label field or a resolved object, the label falls back to the value's
                // ToString(), or to null when the value is null.
                UpdateLabelAndText(value != null ? value.ToString() : null);
            } else {
                var fs = MIVATIXUtility.GetPropertyAsString(SelectedObject, EntityLabelFieldName);
                UpdateLabelAndText(fs);
            }

            this.PropagateSelectionToParentIfNeeded();

            PushValueChanges(false); // propagate up
        }

        public void PushValueChangesToExternal()
        {
            // Do NOT propagate change to children (handled elsewhere)
            this.SetupSubfields();
            PushValueChangesToNotificationListeners();
            this.BusinessObjectContainer.BusinessObjectDidChange(true);
        }

        public void PushValueChangesToNotificationListeners()
        {
            MIVATIXUtility.ProcessNotificationListeners(this, this.SelectedObject, this.NotificationListeners);
        }

        /// <summary>
        /// If not suppressed in the constructor, sets the property based on the field name, where
        /// there is one.  Subclasses of MIVATIXTextFieldLookup that wish to wire themselves differently
        /// may override this method.
        /// </summary>
        public virtual void PushValueChangesToBusinessObject()
        {
            // In general, binds to SelectedObject; so we have to set SelectedObject for other controls
            // to see changes.

            if (!string.IsNullOrWhiteSpace(FieldName))
            {
                // The value is written under FieldName and the label under LabelFieldName. Both
                // writes need BusinessObjectContainer to be set.
                MIVATIXUtility.SetPropertyGeneric(BusinessObjectContainer.BusinessObject, FieldName, SelectedValue);
            }
            if (!string.IsNullOrWhiteSpace(LabelFieldName))
            {
                MIVATIXUtility.SetPropertyFromString(BusinessObjectContainer.BusinessObject, LabelFieldName, SelectedLabel);
            }

            // Support case where we are reaching for a datum based on a parent, but will be setting
            // said datum by ourselves; in this case we would want to unset it if we don't have a value.
            if ((SelectedValue == null) && ParentControl != null && (ParentControl.FieldName == FieldName))
            {
                MIVATIXUtility.SetPropertyGeneric(BusinessObjectContainer.BusinessObject, FieldName, SelectedValue);
                DataControlInitPhaseTwo();
            }
        }
        /// <summary>
        /// Sets the fields internally on this control only, but specifically doesn't propagate any effects
        /// to parents or children.  This method may be overridden if you want to accept feeds from entirely
        /// separate difficult-to-identify classes that do not descend from this one.
        /// </summary>
        /// <param name="obj">Object.</param>
        public void SelectFeedObjectBasic(MIVATIXBusinessObject obj) {
            // All three selection fields are replaced from obj, with no effect on parents or
            // children. When a label or value field is configured, a null obj clears that part
            // too.
            SelectedObject = obj;
            if (!string.IsNullOrWhiteSpace(EntityLabelFieldName)) {
                UpdateLabelAndText(MIVATIXUtility.GetPropertyPathGenericAsString(obj, EntityLabelFieldName));
            }
            if (!string.IsNullOrWhiteSpace(EntityValueFieldName)) {
                SelectedValue = MIVATIXUtility.GetPropertyPathGeneric(obj, EntityValueFieldName);
            }
            AfterBusinessObjectAssignment();
        }

        public virtual void RegisterChildControl(ITMADataControl ctrl) {
            foreach (var tch in ChildControls) {
                if (ctrl == tch) {
                    // This compares references, so the same control is registered only once.
                    return; // don't double-add
                }
            }
            ChildControls.Add(ctrl);
        }

        public void ResetupFields() {
            MIVATIXUtility.SetupFieldsForContainer(this);
        }

        public virtual void DataControlUninit() {
            this.IsDataControlInitCompleted = false;
        }

        public MIVATIXBusinessObject GetParentObjectFromChild()
        {
            var fr = new MIVATIXFetchRequest();
            fr.RecordType = this.EntityType;
            var predicate = BooleanOperatorExpression.Parse(this.PredicateStringFromChild, new List<object>() { PrimaryChildControl});
            fr.Predicate = predicate;

            var results = fr.ExecuteRequest(MIVATIXUtility.SharedDbConnection);

            if (results.Count() == 0)
            {
                return null;
            }

            return results.FirstOrDefault() as MIVATIXBusinessObject;
        }

        public MIVATIXBusinessObject ObjectForValue(object searchval)
        {
            // A null value resolves to no object, and no query is run.
            if (searchval == null) {
                return null;
            }

            if (ObjectsLocatedManually)
            {
                // With manual location, every candidate is fetched and compared by the string form
                // of its value field. Only a search value whose Equals accepts that string can
                // match in this loop.
                var hc_items = GenerateFetchRequestWithSearchParameter(null).ExecuteRequest();
                foreach (var item in hc_items)
                {
                    if (searchval.Equals(MIVATIXUtility.GetPropertyAsString(item, this.EntityValueFieldName)))
                    {
                        return item as MIVATIXBusinessObject;
                    }
                }
            }

            // The additional predicate is applied during value resolution only when
            // ShouldUsePredicateOnLoad is set. A stored value that falls outside the current
            // filter can still be resolved to its record.
            var fr = GenerateFetchRequestForField(this.ShouldUsePredicateOnLoad);
            // The key match is ANDed onto the field predicate. When several rows match, the first
            // is taken.
            var predicate = BooleanOperatorExpression.Parse("%K = %@", new List<object>() { this.EntityValueFieldName, searchval });

            var andExpr = new BooleanOperatorExpression();
            andExpr.OperatorType = BooleanOperatorType.AND;
            andExpr.SubExpressions = new List<Expression>() { fr.Predicate, predicate };

            fr.Predicate = andExpr;

            var results = fr.ExecuteRequest(MIVATIXUtility.SharedDbConnection);

            if (results.Count() == 0)
            {
                return null;
            }

            return results.FirstOrDefault() as MIVATIXBusinessObject;
        }

        #endregion
        #region Framework
        public virtual bool DataControlInit()
        {
            Padding = new Thickness(0, 0, 0, 0);
            // The label field falls back to the value field, which defaults to "Id". A lookup with
            // no label field configured therefore shows the key.
            if (string.IsNullOrWhiteSpace(EntityLabelFieldName)) {  // default if not otherwise specified
                EntityLabelFieldName = EntityValueFieldName;
            }
            // This only matters if EntityValueFieldName was set to blank. In that case the value
            // is taken from the label field.
            if (string.IsNullOrWhiteSpace(EntityValueFieldName)) {
                EntityValueFieldName = EntityLabelFieldName;
            }

            // These fields should not need to be initialized each time we request a reload;
            // in fact, EM fields may get downgraded to SSM fields if reloads are specified.
            if (ParentControl != null)
            {
                var parctrl = ParentControl as MIVATIXTextFieldLookup;
                if (parctrl != null) {
                    parctrl.RegisterChildControl(this);
                }
            }

            // Check to see if we should get the label directly on field name, for situations where a
            // label value is used by itself; i.e., Category, and the label field isn't set.
            bool fieldNameIsLabel = !string.IsNullOrWhiteSpace(LabelFieldName);

            // Dropdown override
            if (!string.IsNullOrWhiteSpace(FieldName))
            {
                // The stored value is read back as a string, so ObjectForValue matches against the
                // string form of the key.
                SelectedValue = MIVATIXUtility.GetPropertyAsString(BusinessObjectContainer.BusinessObject, FieldName);
                // Remote-only lookups do not resolve the object locally at init. They keep the raw
                // value, and the label comes from LabelFieldName, if one is set.
                if (!this.SearchRemoteOnly) {
                    SelectedObject = ObjectForValue(SelectedValue);
                    if ((SelectedObject == null) && !string.IsNullOrWhiteSpace(this.PredicateStringFromChild)) {
                        if (PrimaryChildControl == null) {
                            // Returning false tells the caller that initialization is not
                            // finished. The parent can only be found through its child, and no
                            // child has registered yet, so init has to be tried again after the
                            // children exist.
                            return false;   // retry a little later...
                        }
                        MIVATIXBusinessObject parObj = this.GetParentObjectFromChild();
                        SelectedObject = parObj;
                        SelectedValue = MIVATIXUtility.GetPropertyPathGeneric(parObj, EntityValueFieldName);
                    }
                    UpdateLabelAndText(MIVATIXUtility.GetPropertyPathGenericAsString(SelectedObject, EntityLabelFieldName));
                }
            }

            // The label read from LabelFieldName must run after the FieldName lookup above,
            // because it is meant to override the label that lookup produced.
            if (fieldNameIsLabel)   // This has to happen last
            {
                string extLabelValue = MIVATIXUtility.GetPropertyAsString(BusinessObjectContainer.BusinessObject, LabelFieldName);

                // First part of this if protects searchable field name pattern incorrectly getting overwritten.
                if (MIVATIXUtility.IsObjectEmpty(SelectedValue) || !MIVATIXUtility.IsObjectEmpty(extLabelValue)) {
                    UpdateLabelAndText(extLabelValue);
                }
            }

            MIVATIXUtility.SetLangstringOnObject(this);
            if ((Langstring != null) && (!Langstring.IsVisible)) {
                this.IsVisible = false;
            }

            SetupSubfields();
            ManageEnableDisableFeatures();
            ValidateAndUpdateLook();

            // Assume we've done all the initialization we can as a "single table" walker.
            this.IsDataControlInitCompleted = true;

            // Controls with a parent run phase two at once. Phase two also runs later, when the
            // parent changes.
            if (ParentControl != null) {
                DataControlInitPhaseTwo();
            }

            return true;
        }

        public void SetupSubfields() {
            MIVATIXUtility.SetupFieldsForContainer(this);
        }

        /// <summary>
        /// This is called if we had a parent control that was not present at init time (and thus we should be
        /// called after those have been registered).  Once we have a parent control and (for now) we're configured to wait for
        /// such a parent value, we want to disable our control until someone else populates the parent value.
        /// </summary>
        public bool DataControlInitPhaseTwo()
        {
            var is_dis = false;
            if (IsParentControlValueRequired)
            {
                var parctrl = ParentControl as MIVATIXTextFieldLookup;
                if (parctrl != null)
                {
                    parctrl.RegisterChildControl(this);
                    // The parent-value requirement disables this control only in edit mode.
                    if (BusinessObjectContainer.IsEditMode) {
                        // Do not disable ourselves if we're not in edit mode
                        is_dis = !parctrl.HasSomeValue;
                    }
                }
            }

            var is_disbp = false;
            if (EnableIfPredicate != null)
            {
                if (BusinessObjectContainer.IsEditMode) {
                    // Hack; forces bool value and JSON serialization, grr
                    is_disbp = !EnableIfPredicate.EvaluateWithObject(BusinessObjectContainer.BusinessObject).Equals(true);
                }
            }

            if (!this.BusinessObjectContainer.IsEditMode) {
                this.IsEnabledEvriDor = false;  // lx at the container level!
            }

            // This assignment decides the final enabled state. The control is enabled only in edit
            // mode and when neither the parent requirement nor the EnableIf predicate disables it.
            this.IsEnabledEvriDor = !(is_dis || is_disbp) && this.BusinessObjectContainer.IsEditMode;
            RedisplayControl();

            return true;    // phase two successful.
        }

        public bool CanEditText {
            get {
                if (IsEnabledEvriDor && this.IsEditMode) {
                    // Text can be typed only when the control is enabled, in edit mode, and either
                    // freeform or remote-only. Plain lookups are changed only by selection.
                    if (this.IsFreeformAllowed || this.SearchRemoteOnly) {
                        return true;
                    }
                }

                return false;
            }
        }

        public void RedisplayControl() {

            // Sets the entry's enabled state and then reapplies the colours and the button state
            // through ManageEnableDisableFeatures.
            EntryField.IsEnabled = CanEditText;

            ManageEnableDisableFeatures();
        }

        public MIVATIXWidgetColorPalette CurrentColorPalette { 
            get {
                // A disabled state takes priority over non-enterable, which takes priority over
                // enterable.
                if (!IsEnabledEvriDor) {
                    return MIVATIXWidgetColorPalette.Disabled;
                }
                else if (!CanEditText) {
                    return MIVATIXWidgetColorPalette.EnabledNonEnterable;
                } else {
                    return MIVATIXWidgetColorPalette.EnabledEnterable;
                }
            }
        }

        public Page CurrentPage {
            get {
                return MIVATIXUtility.FindContainingPage(this);
            }
        }

        /// <summary>
        /// Sets the appropriate colors based on the control's state.
        /// </summary>
        public void ManageEnableDisableFeatures()
        {
            var clpal = this.CurrentColorPalette;

            InternalFrame.BackgroundColor = clpal.BackgroundColor;
            InternalSeparator.BackgroundColor = clpal.SeparatorColor;

            if (MIVATIXUtility.IsRPGo) {
                ResultsLabel.FontAttributes = this.IsEnabled ? FontAttributes.None : FontAttributes.Italic;
                ResultsLabel.BackgroundColor = clpal.BackgroundColor;
                ResultsLabel.TextColor = clpal.TextColor;
            } else {

                EntryField.IsEnabled = this.CanEditText;
                EntryField.FontAttributes = this.IsEnabled ? FontAttributes.None : FontAttributes.Italic;
                EntryField.BackgroundColor = clpal.BackgroundColor;
                EntryField.TextColor = clpal.TextColor;
            }

            // The tap targets and the drop-down button are enabled only when the frame background
            // equals the enabled field colour. A palette whose background differs from that colour
            // leaves the list unreachable.
            var good = InternalFrame.BackgroundColor == MIVATIXWidgetColorPalette.EnabledFieldBackgroundColor;
            InternalStackLayout.IsEnabled = good;
            DropDownButton.IsEnabled = good;
            ButtonStackLayout.IsEnabled = good;

            // Remote-only lookups show an ellipsis icon sized 20 by 3. Local lookups show a
            // chevron sized 10 by 14, the same size the constructor sets.
            if (SearchRemoteOnly) {
                DropDownButton.Source = good ? MIVATIXIconSource.ELLIPSIS : MIVATIXIconSource.ELLIPSIS_DISABLED;
                DropDownButton.WidthRequest = 20;
                DropDownButton.HeightRequest = 3;
            } else {
                DropDownButton.Source = good ? MIVATIXIconSource.CHEVRON_RIGHT : MIVATIXIconSource.CHEVRON_RIGHT_DISABLED;
                DropDownButton.WidthRequest = 10;
                DropDownButton.HeightRequest = 14;
            }
        }

        public void UpdateLabelAndText(string val)
        {
            if (MIVATIXUtility.IsRPGo) {
                ResultsLabel.Text = val;
            } else {
                EntryField.Text = val;
            }
            // SelectedLabel always mirrors the text shown, whichever of the label or the entry is
            // in use.
            this.SelectedLabel = val;
        }


        #endregion
        #endregion
    }
}
