using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using EvriDor.DataModel;
using EvriDor.DataModel.Expression;

namespace EvriDor.UI {
    /// <summary>
    /// A listing which displays all rows for a particular MIVATIXBusinessObject subclass.
	/// Your subclass of MIVATIXMobileData <b>must</b> have a static list of MIVATIXFieldDescriptions
	/// which fully describes all of the columns which appear in the table, for the table to be
	/// populated (this isn't true for relational joins, but that doesn't work yet)
    /// </summary>
    public class MIVATIXListingView : AbsoluteLayout, ITMADataControl, ITMAUsesLangstring, ITMABackgroundQueueListener, ITMAZoomableControl {

        #region Public Events
        /// <summary>
        /// This event is fired when any of the contained fields has changed.  This value bubbles upwards for the
        /// use of the parent screen.  This event is fired AFTER the value has been written to the data model.
        /// </summary>
        public event EventHandler ControlManipulated;

        /// <summary>
        /// This event is fired when any of the contained fields has changed.  This value bubbles upwards for the
        /// use of the parent screen.  This event is fired AFTER ControlManipulated has been fired.
        /// </summary>
        public event EventHandler ControlModified;

        /// <summary>
        /// This event is fired after a detail page has been pushed for an object
        /// </summary>
        public event EventHandler ObjectPushed;

        /// <summary>
        /// When set, this event replaces the default handling of a tapped item
        /// </summary>
        public event EventHandler CustomItemTappedAction;

        /// <summary>
        /// This event is fired with the object before its detail page is pushed
        /// </summary>
        public event EventHandler BeforePushToDetailAction;
        #endregion

        #region Private Fields
        /// <summary>
        /// Tracks whether this view has been initialized
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// Backing field
        /// </summary>
        private ITMABusinessObjectContainer businessObjectContainer;

        /// <summary>
        /// Backing field
        /// </summary>
        private string detailScreenName;

        /// <summary>
        /// Backing field
        /// </summary>
        private MIVATIXMenuAccess customMenuAccess;

        /// <summary>
        /// Backing field
        /// </summary>
        private bool? force_always_show_unpushed = null;
        #endregion

        /// <summary>
        /// Additional constraints for server requests
        /// </summary>
        public Dictionary<string, string> AdditionalServerConstraints;

        #region Public Widget Properties
        #region Containers
        /// <summary>
        /// Gets or sets a StackLayout which is the container for the central layout
        /// </summary>
        public StackLayout InternalLayout { get; set; }

        /// <summary>
        /// Gets or sets the Business Object Container which can be used to access this control
        /// </summary>
        public ITMABusinessObjectContainer BusinessObjectContainer {
            get {
                return businessObjectContainer;
            }
            set {
                businessObjectContainer = value;
                // Assigning a container also registers this control with it. Assigning null throws
                // here.
                businessObjectContainer.RegisterDataControl(this);
            }
        }

        /// <summary>
        /// The objects that were produced by the last query
        /// </summary>
        public IList<object> QueriedObjects { get; set; }

        /// <summary>
        /// The object whose detail page was pushed last
        /// </summary>
        public MIVATIXBusinessObject LastTouchedItem { get; set; }
        #endregion

        #region Predicates
        #region Predicate State
        /// <summary>
        /// Gets or sets the conditions that should make the New button disappear.  Corresponds with the HideNewButtonIf attribute in XML.
        /// </summary>
        public string HideNewButtonIf {
            get {
                return HideNewButtonIfPredicate.ToString();
            }
            set {
                HideNewButtonIfPredicate = BooleanOperatorExpression.Parse(value);
            }
        }

        /// <summary>
        /// Gets or sets the conditions that should make this field appear required.  Corresponds with the AlwaysRequireIf attribute in XML.
        /// </summary>
        public string AlwaysRequireIf {
            get {
                return AlwaysRequireIfPredicate.ToString();
            }
            set {
                AlwaysRequireIfPredicate = BooleanOperatorExpression.Parse(value);
            }
        }

        /// <summary>
        /// Gets or sets the conditions that should make the Required attribute behave as false.  Corresponds with the SkipValidationIf attribute in XML.
        /// </summary>
        public string SkipValidationIf {
            get {
                return SkipValidationIfPredicate.ToString();
            }
            set {
                SkipValidationIfPredicate = BooleanOperatorExpression.Parse(value);
            }
        }

        /// <summary>
        /// Gets or sets the conditions that should make the New button disappear
        /// </summary>
        public BooleanOperatorExpression HideNewButtonIfPredicate { get; set; }

        /// <summary>
        /// Gets or sets the conditions that should make the Required attribute behave as true
        /// </summary>
        public BooleanOperatorExpression AlwaysRequireIfPredicate { get; set; }

        /// <summary>
        /// Gets or sets the conditions that should make the Required attribute behave as false
        /// </summary>
        public BooleanOperatorExpression SkipValidationIfPredicate { get; set; }

        #endregion
        #endregion
        #endregion

        #region ITMADataControl members
        /// <summary>
        /// Gets or sets whether reloading the data is suppressed
        /// </summary>
        public bool SuppressReloadData { get; set; }

        /// <summary>
        /// Gets or sets the name of the screen this control belongs to.  This value is a convenience for determining the language string associated with an object.
        /// </summary>
        public string ScreenName { get; set; }

        /// <summary>
        /// Gets or sets the name of this control.  This value is a convenience for determining the language string associated with an object.
        /// </summary>
        public string ControlName { get; set; }

        /// <summary>
        /// Gets or sets the name of attribute that this control lives attached to.  This value is a convenience for determining the language string associated with an object.
        /// </summary>
        public MIVATIXLangstring Langstring { get; set; }

        /// <summary>
        /// Gets or sets the language description used for the help text of thias field
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets a boolean value determining whether or not this particular field
        /// should be considered "required", as far as the Submit validation is concerned
        /// </summary>
        public bool IsRequired
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a boolean value representing whether this control should show a loading
        /// spinner while it's busy fetching data and setting things up
        /// </summary>
        public bool ShowLoadingSpinner { get; set; } = false;

        /// <summary>
        /// Shuts down anything related to old generations of Detail pages
        /// </summary>
        public virtual void DataControlUninit()
        {
            IsDataControlInitCompleted = false;
        }

        /// <summary>
        /// Gets or sets whether or not this control is able to take new values/respond to events.  Calling DataControlInit() should set this to true.
        /// </summary>
        public bool IsDataControlInitCompleted
        {
            get; set;
        }

        /// <summary>
        /// Forces a redrawing of the data.  Equivalent to calling DataControlInit() and DataControlInitPhaseTwo()
        /// </summary>
        public virtual void ReloadControl() {
            DataControlInit();
            DataControlInitPhaseTwo();
        }

        /// <summary>
        /// This method is called the first time this data control is displayed.  Use it to
        /// initialize the widget's properties and such.
        /// </summary>
        public virtual bool DataControlInit () {
            // The screen name is copied to fields before the configuration loads, because header
            // labels translate using each field's ScreenName.
            ScreenName = MIVATIXUtility.GetScreenName(this);
            foreach (MIVATIXListingField fld in Fields) {
                if (string.IsNullOrWhiteSpace(fld.ScreenName)) {
                    fld.ScreenName = ScreenName;
                }
            }

            ReloadConfig ();
            // Expired objects are cleared after the config reload, which has already queried once.
            // The control is marked complete only after both steps.
            if (ShouldClearExpiredOnLoad) {
                ClearExpiredObjects ();
            }

            IsDataControlInitCompleted = true;
            return true;
        }

        /// <summary>
        /// This method is called after DataControlInit() completes.  Use it to
        /// load data and know that your widget has been completely initialized
        /// </summary>
        public virtual bool DataControlInitPhaseTwo () {
            return true;
        }

        /// <summary>
        /// Runs when a sync completion is notified
        /// </summary>
        public virtual void BackgroundTaskDidFinish(MIVATIXBackgroundTask task) {
            // A view with no type reloads on every finished task. The reload is marshalled to the
            // main thread and skipped until DataControlInit has completed.
            if (BusinessObjectType == null || task.EntityType.Equals(BusinessObjectType)) {
                Device.BeginInvokeOnMainThread(() => { if (IsDataControlInitCompleted) { ReloadData(); } });
            }
        }

        /// <summary>
        /// Runs when a sync is completed
        /// </summary>
        public virtual void BackgroundCycleDidFinish()
        {

        }

        /// <summary>
        /// used to get a change in incoming value from an external source (usually the parent)
        /// </summary>
        /// <param name="sender">The control that generated this event (should be null)</param>
        /// <param name="value">The value the object should take</param>
        public void ExternalChangeValueToObject (object sender, object value) {
        }
        #endregion

        #region Properties Related To MIVATIX Listing View
        /// <summary>
        /// Whether or not the new button is visible
        /// </summary>
        public bool CanAddNew {
            // Missing permissions count as full access. Without add rights, AllowAddIfEdit still
            // lets edit rights allow adding. The HideNewButtonIf predicate, evaluated against the
            // container's object, can hide the button in every case.
            get {
                if (!ShouldShowNewButton) {
                    return false;
                }

                var my_perms = MenuAccessPermissions;
                if (my_perms == null) {
                    my_perms = MIVATIXMenuAccess.FullAccess;
                }

                if (!my_perms.CanAdd) {
                    if (AllowAddIfEdit) {
                        if (!my_perms.CanEdit) {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                if (HideNewButtonIfPredicate != null) {
                    if (HideNewButtonIfPredicate.EvaluateWithObject(BusinessObjectContainer?.BusinessObject).Equals (true)) {
                        return false;
                    }
                }
                return true;
            }
        }


        /// <summary>
        /// The type of business object being tracked/controlled by this control
        /// </summary>
        public Type BusinessObjectType { get; set; }

        /// <summary>
        /// The type of business object being tracked/controlled by this control
		/// as a string.  This converter will look for the type in the executing assembly.
        /// </summary>
        public string BusinessObjectTypeName
        {
            get
            {
                return BusinessObjectType.FullName;
            }
            set
            {
                BusinessObjectType = MIVATIXUtility.GetType(value);
            }
        }

        /// <summary>
        /// The type of business object being tracked/controlled by this control,
		/// as a string, but only the end part (the part after the last comma).
        /// </summary>
        public string BusinessObjectTypeNameShort
        {
            get
            {
                // This keeps the text after the last comma. A name without commas is returned
                // whole.
                return BusinessObjectTypeName.Split(',').Last();
            }
        }

        /// <summary>
        /// Gets or sets the name of the screen that should be loaded upon tapping on an item
        /// </summary>
        public virtual string DetailScreenName
        {
            get
            {
                // By default the detail screen is the container's type name with "Listing"
                // replaced by "Detail", for example "App.Screens.OrderListing" becomes
                // "App.Screens.OrderDetail".
                if (detailScreenName == null)
                {
                    return BusinessObjectContainer.GetType().FullName.Replace("Listing", "Detail");
                }
                return detailScreenName;
            }
            set
            {
                detailScreenName = value;
            }
        }
        /// <summary>
        /// The type of screen that should be pushed if the Detail screen is pushed
        /// </summary>
        public virtual Type DetailScreen { get { return MIVATIXUtility.GetType(DetailScreenName); } set { DetailScreenName = value.FullName; } }

        /// <summary>
        /// The screen that edits options that modify the output of calls to
        /// QueryLocalObjects
        /// </summary>
        public virtual Type AdvancedOptionsPageType { get; set; }

        /// <summary>
        /// The data used to control options that modify the output of calls to
        /// QueryLocalObjects
        /// </summary>
        public virtual MIVATIXPretendBusinessObject AdvancedOptionsData { get; set; }

        /// <summary>
        /// Gets or sets custom parameterizations on which resources should be available or not
        /// </summary>
        public MIVATIXMenuAccess MenuAccessPermissions
        {
            get
            {
                if (customMenuAccess != null)
                {
                    return customMenuAccess;
                }
                // With no custom access set, the permissions come from the nearest containing page
                // shell.
                var customMenuAccessFromParentPage = MIVATIXUtility.FindContainingElement<ITMAPageShell>(this).MenuAccessPermissions;
                return customMenuAccessFromParentPage;
            }
            set
            {
                customMenuAccess = value;
            }
        }

        public List<MIVATIXListingField> Fields { get; set; }

        /// <summary>
        /// The action to perform when the clear button is actuated.  Leave null to allow the ListingView to clear the items itself.
        /// </summary>
        public Action CustomClearAction { get; set; }

        /// <summary>
        /// Gets or sets a boolean like value which will disable the ability to tap on individual cells
        /// </summary>
        public bool ShouldDisableSelection { get; set; }

        /// <summary>
        /// Gets or sets whether this table should show (unpushed) records with a sync status of "Unpushed," "New," "Deleted," or "Expired" on the client device
        /// that would otherwise get filtered out by other predicates (AdditionalConstraints..Function, ForeignKeys, etc.)  This property is overridden if an 
        /// entry with the key "$AlwaysShowUnpushed" exists in AdvancedOptionsData.DataFields
        /// </summary>
        public bool AlwaysShowUnpushed
        {
            get
            {
                // A value assigned through the setter always wins. Otherwise only a bool stored
                // under "$AlwaysShowUnpushed" counts, and any other stored type falls back to
                // false.
                if (force_always_show_unpushed != null)
                {
                    return (bool)force_always_show_unpushed;
                }

                var ao_key = "$AlwaysShowUnpushed";
                if (AdvancedOptionsData != null && AdvancedOptionsData.DataFields.ContainsKey(ao_key))
                {
                    var value = AdvancedOptionsData.DataFields[ao_key];
                    if (value is bool)
                    {
                        return (bool)value;
                    }
                }
                return false;
            }
            set
            {
                force_always_show_unpushed = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the listing view considers a record that has not been pushed a File on the device.  When this is false,
        /// The listing view will not show the option to delete files that have not been pushed to the server, and files that are
        /// deleted on the device will not be pushed to the server using a version 1 attachment package.  Leave false unless the object
        /// being reference is of type MIVATIXAttachment
        /// </summary>
        public bool IsDeleteServerDelete { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the listing view should sync an object with a sync status of "ServerNewer" before taking the user to the detail page
        /// </summary>
        public bool ShouldResyncObjectOnSelection { get; set; }

        /// <summary>
        /// Gets or sets whether this ListingView should still allow adding new records if the user has "view" but not "add" rights, as long
        /// as they have edit rights.
        /// </summary>
        public bool AllowAddIfEdit { get; set; }

        /// <summary>
        /// Gets or sets the predicate used when fetching records
        /// </summary>
        public string PredicateString { get; set; }

        /// <summary>
        /// When set, this function replaces the default fetch request for querying records
        /// </summary>
        public Func<List<object>> CustomQueryFunction { get; set; }

        /// <summary>
        /// When set, this function processes the queried records before they are displayed
        /// </summary>
        public Func<List<object>, List<object>> CustomPostProcessFunction { get; set; }

        /// <summary>
        /// Gets or sets the name under which the configuration of this listing view is stored
        /// </summary>
        public string ConfigName { get; set; }

        /// <summary>
        /// Gets the name under which the configuration of this listing view is stored.  Falls back to the
        /// control name of the Langstring, then to the short business object type name.
        /// </summary>
        public string BestConfigName {
            get {
                if (!string.IsNullOrEmpty(ConfigName)) {
                    return ConfigName;
                }
                if (Langstring != null) {
                    return Langstring.FullControlName;
                }
                // Reading the short name throws when BusinessObjectType is unset. In that case
                // there is no config name and null is returned.
                try {
                    return BusinessObjectTypeNameShort;
                }
                catch {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the fields as configured by the user
        /// </summary>
        public List<MIVATIXListingField> ConfiguredFields { get; set; }

        /// <summary>
        /// Gets or sets the configured fields which are displayed
        /// </summary>
        protected List<MIVATIXListingField> DisplayFields { get; set; }

        public string ReadOnlyIf { get; set; }

        public BooleanOperatorExpression ReadOnlyIfPredicate { get; set; }

        public string ShowNewButtonIf { get; set; }

        public BooleanOperatorExpression ShowNewButtonIfPredicate { get; set; }

        /// <summary>
        /// A custom function for determining the sync status shown in the decorator
        /// </summary>
        public Func<MIVATIXBusinessObject, string> CustomSyncStatusFunction { get; set; }

        /// <summary>
        /// A custom function for determining the signature status shown in the decorator
        /// </summary>
        public Func<MIVATIXBusinessObject, string> CustomSignatureStatusFunction { get; set; }

        /// <summary>
        /// Gets or sets whether a running server search should stop
        /// </summary>
        public bool ServerSearchCancelRequested { get; set; }

        /// <summary>
        /// Gets or sets the view shown while the detail page is loading
        /// </summary>
        public View SpinnerFrame { get; set; }
        #endregion

        #region Child Views
        private StackLayout SearchContainer { get; set; }
        private StackLayout ChildSearchContainer { get; set; }
        private ActivityIndicator SearchSpinner { get; set; }
        private MIVATIXEntry SearchEntry { get; set; }
        private MIVATIXButton SearchButton { get; set; }
        private MIVATIXButton CancelButton { get; set; }
        private MIVATIXLabel NoRecordsLabel { get; set; }
        private ListView ListingTable { get; set; }
        private MIVATIXVectorButton AdvancedOptionsButton { get; set; }
        private Label CountLabel { get; set; }
        #endregion

        #region Configurable Properties
        /// <summary>
        /// Gets whether this ListingView should show a "recordcount" label
        /// </summary>
        public bool ShowRecordCount { get; set; } = true;

        /// <summary>
        /// Gets or sets whether this ListingView should automatically allow the user to select any record that has been pushed
        /// </summary>
        public bool ShouldSuppressAutoDisable { get; set; } = true;

        /// <summary>
        /// Gets or sets the list of foreign keys to of the form {"ChildKey" => "ParentKey"} where ParentKey is the name of a
        /// property on the containing BusinessObject's class, and "ChildKey" is a field descriptor in the OTHER business
        /// object, which will be populated by this container (and used in an equalitery constraint when this control is
        /// queried
        /// </summary>
        public List<MIVATIXForeignKeyItem> ForeignKeys { get; set; } = new List<MIVATIXForeignKeyItem>();


        /// <summary>
        /// The predicate conversions from binding values to other values.  This is not stored in MIVATIX5, so it must
        /// be explicitly supplied to the ListingView that handles the table you want to query this way.  These
        /// values will be processed without regard to capitalization, and are (in addition to Expression types)
        /// treates as SQLite inline functions within predicates.
        /// </summary>
        public List<MIVATIXPredicateConversion> PredicateConversions { get; set; } = new List<MIVATIXPredicateConversion>();

        /// <summary>
        /// Defines additional constraints to be included whenever an internal fetch request is made
        /// </summary>
        public virtual Dictionary<string, object> AdvancedOptionsDefaults { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Indicates whether or not expired values should be dispensed when the view loads
        /// </summary>
        public bool ShouldClearExpiredOnLoad { get; set; } = true;

        public bool ShouldShowSyncButton { get; set; } = true;
        public bool ShouldShowDoneButton { get; set; } = true;
        public bool ShouldShowClearButton { get; set; } = true;
        public bool ShouldShowNewButton { get; set; } = true;
        public bool ShouldShowSearchField { get; set; } = true;
        public bool ShouldShowServerSearchButton { get; set; } = true;
        public bool ShouldShowConfigureButton { get; set; } = true;
        public bool ShouldAllowDeletes { get; set; } = true;

        public bool IsSearchUnhydrated { get; set; } = true;

        /// <summary>
        /// Gets or sets the maximum number of records fetched by a server search
        /// </summary>
        public int MaxServerSearchRecords { get; set; } = 1000;

        /// <summary>
        /// Gets or sets the number of results to fetch before making a new request.  Use this to increase/decrease the size of the Server Search's HTTPRequests
        /// </summary>
        public int ServerSearchBatchSize { get; set; } = 100;

        /// <summary>
        /// Gets or sets a collection of zoomable fields.  This field works similarly to the Fields collection in MIVATIXLabel.
        /// </summary>
        public IList<MIVATIXZoomField> ZoomFields { get; set; } = new List<MIVATIXZoomField>();
        #endregion

        public MIVATIXListingView () {
            Fields = new List<MIVATIXListingField>();

            BackgroundColor = Color.White;

            InternalLayout = new StackLayout ();
            InternalLayout.Padding = new Thickness (5, 10);
            // Both children fill the whole layout. SpinnerFrame is added second so it draws over
            // the listing while visible.
            Children.Add (InternalLayout, new Rectangle (0, 0, 1, 1), AbsoluteLayoutFlags.All);

            SpinnerFrame = new Frame {
                BackgroundColor = Color.Transparent,
                IsVisible = false,
                Content = new Frame {
                    BackgroundColor = Color.FromRgba (1, 1, 1, 0.9),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    BorderColor = Color.Black,
                    Content = new StackLayout {
                        Orientation = StackOrientation.Horizontal,
                        Padding = 0,
                        Margin = 0,
                        Children = {
                            new Label {
                                Text = MIVATIXUtility.Translate("iPadSystemMessages/msgLoading", "Loading..."),
                                TextColor = Color.Black,
                                FontAttributes = FontAttributes.Bold,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center
                            }
                        }
                    }
                }
            };
            Children.Add (SpinnerFrame, new Rectangle (0, 0, 1, 1), AbsoluteLayoutFlags.All);

            SearchSpinner = new ActivityIndicator {
                IsRunning = false,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Center
            };

            SearchEntry = new MIVATIXEntry(false) {
                Margin = new Thickness(0, 0, 0, -4),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                PlaceholderText = "Search",
                ShouldShowFrame = false,
                ShouldShowExpand = false,
                ReturnType = Xamarin.Forms.ReturnType.Done,
                BusinessObjectContainer = new MIVATIXBusinessObjectView()
            };
            if (MIVATIXUtility.IsRPGo) {
                SearchEntry.IsVisible = false;
            }
            (SearchEntry.InputField as Entry).FontSize = 18;
            SearchEntry.BusinessObjectContainer.ResetupFields();
            SearchEntry.ControlManipulated += SearchEntry_TextChanged;

            SearchButton = new MIVATIXButton {
                ShouldSuppressAutoDisable = true,
                Text = MIVATIXUtility.Translate("iPadSystemMessages", "msgSearchServer", "Search on Server"),
                Margin = new Thickness(8, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            if (MIVATIXUtility.IsRPGo) {
                SearchButton.IsVisible = false;
            }
            SearchButton.Clicked += SearchButton_Clicked;

            CancelButton = new MIVATIXButton {
                Text = MIVATIXUtility.CANCEL_BUTTON_TITLE,
                Margin = new Thickness (8, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            CancelButton.Clicked += SearchButton_Canceled;

            AdvancedOptionsButton = new MIVATIXVectorButton {
                ShouldSuppressAutoDisable = true,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 28,
                HeightRequest = 32,
                Padding = new Thickness(5.0f, 5.0f, 10.0f, 0.0f),
                Source = MIVATIXIconSource.ADVANCED_OPTIONS_OUTLINE,
                Margin = new Thickness(0, 0, 6, 0)
            };
            if (MIVATIXUtility.IsRPGo) {
                AdvancedOptionsButton.IsVisible = false;
            }
            AdvancedOptionsButton.Clicked += AdvancedOptionsButton_Clicked;
            // This needs AdvancedOptionsButton to exist already. No options are loaded yet, so the
            // outline icon is shown.
            RedrawAdvancedOptionsButton();

            SearchContainer = new StackLayout {
                Orientation = StackOrientation.Horizontal
            };
            SearchContainer.Children.Add(SearchEntry);
            SearchContainer.Children.Add(SearchSpinner);
            SearchContainer.Children.Add(AdvancedOptionsButton);

            InternalLayout.Children.Add(SearchContainer);

            ChildSearchContainer = new StackLayout {
                Orientation = StackOrientation.Horizontal
            };
            ChildSearchContainer.Children.Add(SearchButton);
            ChildSearchContainer.Children.Add(CancelButton);
            InternalLayout.Children.Add(ChildSearchContainer);

            NoRecordsLabel = new MIVATIXLabel {
                Text = "No records to display.",
                IsVisible = false,
                Padding = new Thickness (0, 200, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            InternalLayout.Children.Add (NoRecordsLabel);

            ListingTable = new ListView (ListViewCachingStrategy.RecycleElement) {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                IsEnabled = IsEnabled
            };

            InternalLayout.Children.Add (ListingTable);

            CountLabel = new Label {
                TextColor = MIVATIXUtility.IsRPGo ? MIVATIXWidgetColorPalette.RPBlue : MIVATIXWidgetColorPalette.PRIMARY_BLUE,
                FontAttributes = FontAttributes.Italic,
                FontSize = 13,
                HorizontalTextAlignment = TextAlignment.End,
                Text = " "
            };
            InternalLayout.Children.Add (CountLabel);

            // The view registers for background-queue notifications for its whole lifetime.
            // BackgroundTaskDidFinish is the entry point for those notifications.
            MIVATIXUtility.BackgroundQueue.AddListener (this);
        }

        public void DidReturnFromPush() {
            MIVATIXUtility.BackgroundQueue.PopLockedObject();
        }

        public void DidPossiblyReturnFromPush() {
            // Work happens only after a tap pushed a page. The scroll is scheduled before
            // LastTouchedItem is cleared, and the queue lock from the tap is released.
            if (LastTouchedItem != null) {
                 ScrollToLastTouchedItem(LastTouchedItem);
                 DidReturnFromPush();
                 LastTouchedItem = null;
            }
        }

        #region Table Configuration Code
        #region List of Columns
        /// <summary>
        /// Apply the configuration of columns provided to this control
        /// </summary>
        public void SynchronizeFields(List<MIVATIXListingField> fields) {
            // The new columns are applied and saved before reloading, so the saved config matches
            // what is displayed.
            ConfiguredFields = fields;
            ProcessFieldSetup();
            SaveConfig();
            ReloadData();
        }
        #endregion

        #region Advanced Options
        /// <summary>
        /// Saves the configuration of this listing view
        /// </summary>
        public void SynchronizeAdvancedOptions() {
            SaveConfig();
            ReloadData();
        }

        /// <summary>
        /// Saves a snapshot of the table fields in their current order for
        /// this listing view to the config object
        /// </summary>
        public void SaveConfig() {
            SaveTableConfig();
            SaveAdvancedOptionsConfig();
        }

        /// <summary>
        /// Saves a snapshot of the table fields in their current order for
        /// this listing view to the config object
        /// </summary>
        public void SaveTableConfig() {
            List<object> list = new List<object>();
            // An empty or null column list is saved as an empty list.
            if (ConfiguredFields != null && ConfiguredFields.Count > 0) {
                foreach (MIVATIXListingField fld in ConfiguredFields) {
                    Dictionary<string, object> dict = fld.ToDefaultsDictionary();
                    list.Add(dict);
                }
            }

            MIVATIXMobileUserConfig config = MIVATIXMobileUserConfig.SharedConfig;
            config.SetTableConfiguration(BestConfigName, list);
            config.SaveBusinessObject(true);
        }

        /// <summary>
        /// Indicates whether there are any keys in the dictionary whose
        /// value is not null or blank
        /// </summary>
        public bool DictionaryHasAnyData(Dictionary<string, object> dict) {
            if (dict == null) {
                return false;
            }
            // A dictionary counts as having data if any value is non-null and is not a blank
            // string. Non-string values such as false or 0 count as data.
            foreach (var kv in dict) {
                if (kv.Value != null) {
                    if (kv.Value is string) {
                        if (string.IsNullOrWhiteSpace(kv.Value as string)) {
                            continue;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Indicates whether advanced options have been customized
        /// </summary>
        public bool HasAdvancedOptionsData {
            get {
                return DictionaryHasAnyData(AdvancedOptionsData?.DataFields);
            }
        }

        /// <summary>
        /// Redraws the icon for the advanced options button, based on
        /// its current state
        /// </summary>
        public void RedrawAdvancedOptionsButton() {
            AdvancedOptionsButton.Source = HasAdvancedOptionsData ? MIVATIXIconSource.ADVANCED_OPTIONS_FILLED : MIVATIXIconSource.ADVANCED_OPTIONS_OUTLINE;
        }

        /// <summary>
        /// Saves the advanced options data for
        /// this listing view to the config object
        /// </summary>
        public void SaveAdvancedOptionsConfig() {
            MIVATIXMobileUserConfig config = MIVATIXMobileUserConfig.SharedConfig;
            // Without options data nothing is saved, but the icon is still refreshed.
            if (AdvancedOptionsData != null) {
                Dictionary<string, object> dict = AdvancedOptionsData.DataFields;
                config.SetTableAdvancedOptionsConfiguration(BestConfigName, dict);
                config.SaveBusinessObject(true);
            }
            RedrawAdvancedOptionsButton();
        }
        #endregion
        #endregion

        #region Column Configuration code
        /// <summary>
        /// Loads the user configuration for this ListingView and 
		/// applies it to the Fields
        /// </summary>
        public void ReloadConfig() {
            ReloadFieldConfig();
            ReloadAdvancedOptionsConfig();
            ProcessFieldSetup();
        }

        /// <summary>
        /// Returns fields which are available to this specific ListingView instance
        /// </summary>
        /// <returns>List of available fields</returns>
        public List<MIVATIXListingField> GetAvailableFields() {
            var available_fields = new List<MIVATIXListingField>();
            foreach (var field in Fields) {
                // A field is offered only if its AllowAccessIf expression is empty or evaluates to
                // true against this view, and it matches the version specification.
                if (string.IsNullOrEmpty(field.AllowAccessIf) || BooleanOperatorExpression.Parse(field.AllowAccessIf).EvaluateWithObject(this).Equals(true)) {
                    if (MIVATIXUtility.MatchesVersionSpecification(field.VersionMatch)) {
                        // Fields are duplicated so user configuration changes the copies, never
                        // the declared Fields list.
                        available_fields.Add(field.Duplicate());
                    }
                }
            }
            return available_fields;
        }

        /// <summary>
        /// Loads user configuration for displaying table columns
        /// </summary>
        public void ReloadFieldConfig() {
            var defaults = MIVATIXMobileUserConfig.SharedConfig.GetTableConfiguration(BestConfigName);
            var available_fields = GetAvailableFields();
            var found_fields = new List<MIVATIXListingField>();
            // Saved columns come first, in their saved order, each matched by serialization name
            // and given its saved settings. A matched field is removed from the pool so it cannot
            // be matched twice. Available fields with no saved entry are appended afterwards in
            // declaration order.
            foreach (var item in defaults) {
                var fld_dict = item as IDictionary<string, object>;
                if (fld_dict != null) {
                    var fld_name = fld_dict["attributeName"] as string;
                    for (int i = 0; i < available_fields.Count; ++i) {
                        var fld = available_fields[i];
                        if (available_fields[i].BestFieldNameForSerialization.Equals(fld_name)) {
                            fld.SetFieldInfoFromDefaultsDictionary(fld_dict);
                            found_fields.Add(fld);
                            available_fields.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            foreach (var fld in available_fields) {
                found_fields.Add(fld);
            }

            ConfiguredFields = found_fields;
        }

        /// <summary>
        /// Loads user configuration for running table fetch requests
        /// </summary>
        public void ReloadAdvancedOptionsConfig() {
            // Without a config name there is nowhere to load from, so the advanced options stay as
            // they are.
            if (string.IsNullOrEmpty(BestConfigName)) { return; }

            var defaults = MIVATIXMobileUserConfig.SharedConfig.GetTableAdvancedOptionsConfiguration(BestConfigName);

            var new_ao_data = new Dictionary<string, object>();
            foreach (var kv in defaults) {
                var val = InterpretValueForUnderlyingField(kv.Key, kv.Value);
                // Null and empty-string values are dropped, so cleared options do not turn into
                // constraints.
                if (val != null) {
                    new_ao_data.Add(kv.Key, val);
                }
            }

            // Loaded options are applied only when no AdvancedOptionsData exists yet. An instance
            // that was already set keeps its own values.
            if (AdvancedOptionsData == null) {
                AdvancedOptionsData = new MIVATIXPretendBusinessObject();
                AdvancedOptionsData.DataFields = new_ao_data;
            }

            RedrawAdvancedOptionsButton();
        }

        /// <summary>
        /// Presents a string or object for an underlying field in a way that allows 
        /// querying on that value
        /// </summary>
        /// <returns>The value for underlying field.</returns>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public object InterpretValueForUnderlyingField(string key, object value) {
            if (value == null) { return null; }
            if (value.Equals("")) { return null; }

            var fld = GetUnderlyingFieldInfo (key);
            object new_val = value;

            var type = fld?.PropertyType;
            // Stored date options may come back as strings. They are parsed so the query compares
            // DateTime values. Unparseable text is kept unchanged.
            if (type == typeof (DateTime) || type == typeof (DateTime?)) {
                if (!(new_val is DateTime)) {
                    try {
                        new_val = DateTime.Parse (value as string);
                    } 
                    catch {
                        new_val = value;
                    }
                }
            }

            return new_val;
        }

        /// <summary>
        /// Returns the property info for the underlying business object's
        /// property which is referenced by a constrained descriptor
        /// </summary>
        public PropertyInfo GetUnderlyingFieldInfo(string constrained_prop_name) {
            // Constraint prefixes are stripped so that a constrained key resolves to the plain
            // property name on BusinessObjectType.
            foreach (var constraint in MIVATIXFetchRequest.ValidConstraintPrefixes) {
                constrained_prop_name = constrained_prop_name.Replace(constraint, "");
            }
            return BusinessObjectType.GetRuntimeProperty(constrained_prop_name);
        }
        #endregion

        /// <summary>
        /// Scrolls to the last position the view touched.  Has no effect
        /// if some other record has been touched (via the ReloadData
        /// action)
        /// </summary>
        /// <param name="lti">The last touched record</param>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public virtual void ScrollToLastTouchedItem(MIVATIXBusinessObject lti, bool animated = false) {
            // The work is pushed onto a background task so the 100 ms wait does not block the UI
            // thread. The selection and scroll are then marshalled back to the main thread,
            // because ListView may only be touched there.
            Task.Run (async () => {

                // need a bit of delay here to allow the listview to resync
                // before trying to e.g. add records
                await Task.Delay (100);

                Device.BeginInvokeOnMainThread(() => {
                        // LastTouchedItem is read when the delayed callback runs, not when it is
                        // scheduled. If another record has been touched by then, nothing is selected
                        // or scrolled.
                        if (LastTouchedItem == null || LastTouchedItem == lti) {
                            ListingTable.SelectedItem = lti;
                            if (lti != null) {
                                ListingTable.ScrollTo(lti, ScrollToPosition.Center, false);
                            }
                        }
                });
            });
    }

        /// <summary>
        /// Method which applies the contents of Fields and ConfigurableFields to the display and sorting functions of the
		/// ListingView.  Should only be used by the Configuration page to apply user changes to an already-created ListingView
		/// to adjust them.
        /// </summary>
        public virtual void ProcessFieldSetup () {
            // Only display fields get rows in the cell template. The search and sort flags are
            // read from all ConfiguredFields.
            DisplayFields = ConfiguredFields.Where (fld => fld.IsDisplayField).ToList ();

            BuildLayout ();
            ReloadData ();
        }

		/// <summary>
		/// A custom function for generating the text to display as the decorator
		/// </summary>
		public Func<IMyselfable,string>CustomDecoratorTextFunction {get;set;}

        /// <summary>
        /// Determines the name of the image to be displayed in the decorator, as the decorator
        /// </summary>
        public string GetImageResourceName(IMyselfable o) {
            return GetImageResourceName(o, CustomSyncStatusFunction);
        }

        public static string GetImageResourceName(IMyselfable o, Func<MIVATIXBusinessObject, string> custom_function) {
            // Status icons are produced only on MGo. Unread objects always show the blue sphere. A
            // custom status of "signed" or "unsigned" is special-cased. Any other status becomes a
            // file name, for example "2" gives "status_icon_md_2.png". A custom function must not
            // return null, because Equals is called on its result.
            if (MIVATIXUtility.IsMGo) {
                var cast_obj = o as MIVATIXBusinessObject;
                if (cast_obj != null) {
                    if (cast_obj.IsUnread) {
                        return "blue_sphere_16dp.png";
                    }
                    string status;
                    if (custom_function != null) {
                        status = custom_function(cast_obj);
                        if (status.Equals("signed")) {
                            return "Signature32.png";
                        } 
                        else if (status.Equals("unsigned")) {
                            return null;
                        }
                    }
                    else {
                        status = cast_obj.DisplayStatus;
                    }
                    return "status_icon_md_" + status + ".png";
                }
            }

            return null;
        }

        /// <summary>
		/// Method to construct the view hierarchy that displays the contents of the list.  You should not have to call
		/// this method (as it is called whenever the display or sorting information is changed)
        /// </summary>
        protected virtual void BuildLayout() {
            if (ShouldShowSearchField) {
                SearchContainer.IsVisible = true;
                SearchButton.IsVisible = ShouldShowServerSearchButton;
            } else {
                SearchContainer.IsVisible = false;
                SearchButton.IsVisible = false;
            }

            ListingTable.IsEnabled = IsEnabled;
            AdvancedOptionsButton.IsVisible = AdvancedOptionsPageType != null;

            // The button row is hidden once neither button shows, and it is not made visible again
            // here.
            if (!SearchButton.IsVisible && !AdvancedOptionsButton.IsVisible) {
                ChildSearchContainer.IsVisible = false;
            }

            var itemTemplateList = new DataTemplate(() => {

                var result = new ViewCell();
                var layout = new AbsoluteLayout();

                var container = new Grid { RowSpacing = -1 };
                layout.Children.Add(container, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

                var decoratorContainer = new Grid {
                    Padding = new Thickness(0f)
                };

                var decorator_dot = new Image();
                MIVATIXUtility.SetDynamicBinding(decorator_dot, Image.SourceProperty, (IMyselfable x) => {
                    return ImageSource.FromFile(GetImageResourceName(x));
                });
                decoratorContainer.Children.Add(decorator_dot, 0, 0);

                var decorator_text_label = new Label ();
                MIVATIXUtility.SetDynamicBinding(decorator_text_label, Label.TextProperty, (IMyselfable x) => {
                    return CustomDecoratorTextFunction == null ? "" : CustomDecoratorTextFunction(x);
                });
                decorator_text_label.HorizontalOptions = LayoutOptions.Center;
                decoratorContainer.Children.Add(decorator_text_label, 0, 1);

                var signature_dot = new Image {
                    Aspect = Aspect.AspectFit
                };
                MIVATIXUtility.SetDynamicBinding(signature_dot, Image.SourceProperty, (IMyselfable x) => {
                    if (CustomSignatureStatusFunction != null) {
                        return ImageSource.FromFile(GetImageResourceName(x, CustomSignatureStatusFunction));
                    }
                    return null;
                });
                if (CustomSignatureStatusFunction != null) {
                    decoratorContainer.Children.Add(signature_dot, 1, 0);
                }

                // With XProportional, an x of 1 right-aligns the 40x40 decorator, and it sits 2
                // units from the top.
                layout.Children.Add(decoratorContainer, new Rectangle(1, 2, 40, 40), AbsoluteLayoutFlags.XProportional);
                result.View = layout;

                MIVATIXUtility.SetDynamicBinding(container, Grid.BackgroundColorProperty, (IMyselfable x) => {
                    // Rows alternate colour by their position in QueriedObjects. The selected row
                    // uses the selected colour, or its stripe colour when the palette has none.
                    var idx = QueriedObjects.IndexOf(x);
                    var bus_obj  = x as MIVATIXBusinessObject;

                    var phys_color = (idx % 2 == 0) ? MIVATIXWidgetColorPalette.ListingViewEvenRowColor : MIVATIXWidgetColorPalette.ListingViewOddRowColor;
                    return (bus_obj.Id == (ListingTable.SelectedItem as MIVATIXBusinessObject)?.Id) ? (MIVATIXWidgetColorPalette.ListingViewSelectedRowColor ?? phys_color)
                        : (phys_color);
                });
 
                var num = DisplayFields.Count;
                // Two 2-unit spacer rows surround one auto-height row per display field. That is
                // why field rows start at start_row 1.
                container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Absolute) });
                for (int i = 0; i < num; ++i) {
                    container.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Absolute) });

                // Columns are sized 1:3:1, with the header in column 0 and the value in column 1.
                container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

				const int start_row = 1;
				
				for (int i = 0; i < DisplayFields.Count; ++i) {
                    var field_info = DisplayFields [i];
                            
                    var header_label = CreateTemplateHeaderLabelForField (field_info);
                    container.Children.Add (header_label, 0, i + start_row);

                    var info_label = CreateTemplateInfoLabelForField (field_info);
                    container.Children.Add (info_label, 1, i + start_row);
                }

                if (ShouldAllowDeletes) {
                    var menu_item = new MenuItem { Text = "Delete", IsDestructive = true };
                    // The binding path "." hands the row's own object to DeleteActionClicked
                    // through CommandParameter.
                    menu_item.SetBinding(MenuItem.CommandParameterProperty, new Binding(".", BindingMode.Default, null, null, null));
                    menu_item.Clicked += DeleteActionClicked;
                    result.ContextActions.Add(menu_item);
                }
                return result;
            });

            ListingTable.VerticalOptions = LayoutOptions.FillAndExpand;
            ListingTable.ItemTemplate = itemTemplateList;
            // Turning selection off here only skips subscribing. BuildLayout runs on every field
            // setup, so the handler is detached before it is attached again.
            if (!ShouldDisableSelection) {
                ListingTable.ItemTapped -= ListingTable_ItemTapped;
                ListingTable.ItemTapped += ListingTable_ItemTapped;
            }
            ReloadData ();
        }

        /// <summary>
        /// Removes all expired objects from the front-end database which are tied to the displayed class type
        /// </summary>
        public void ClearExpiredObjects() {
            var vstatic = VStatic.For(BusinessObjectType);
            if (vstatic != null) {
                vstatic.ClearExpiredObjects();
            }
        }

        /// <summary>
        /// Custom function allowing specific criteria for delete actions
        /// </summary>
        public Func<MIVATIXBusinessObject,List<MIVATIXBusinessObject>>CustomDeleteOptions { get; set; }

        /// <summary>
        /// Handles the Delete action on a cell
        /// </summary>
        public async void DeleteActionClicked(object sender, EventArgs e) {
            var menu_item = sender as MenuItem;
            if (menu_item != null) {
                var obj = menu_item.CommandParameter as MIVATIXBusinessObject;

                // In server-delete mode the record is only marked with status "3" and saved, so
                // the delete can be pushed later. No confirmation is shown and the local row is
                // not removed here.
                if (IsDeleteServerDelete) {
                    obj.SyncStatus = "3";
                    obj.SaveBusinessObject(true);
                } 
                else {
                    var containing_page = MIVATIXUtility.FindContainingPage(this);
                    string title_key;
                    string title_value;

                    // Status "0" gets the plain confirmation. Every other status gets the
                    // not-yet-saved-to-server warning.
                    switch(obj.SyncStatus) {

                        case "0":
                            title_key = "msgDeleteRecordConfirm";
                            title_value = "Are you sure you want to remove it from your device?";
                            break;
                        case "1":
                            title_key = "msgDeleteRecord";
                            title_value = "This record has not been saved to the server. Are you sure you want to remove it from your device?";
                            break;
                        default:
                            title_key = "msgDeleteRecord";
                            title_value = "This record has not been saved to the server. Are you sure you want to remove it from your device?";
                            break;
                    }

                    if (await containing_page.DisplayAlert(
                        MIVATIXUtility.Translate("iPadSystemMessages", "titleDeleteRecord", "Delete Record"),
                        MIVATIXUtility.Translate("iPadSystemMessages", title_key, title_value),
                        MIVATIXUtility.OK_BUTTON_TITLE, MIVATIXUtility.CANCEL_BUTTON_TITLE)) {

                        // Related objects from CustomDeleteOptions are deleted before the tapped
                        // object itself.
                        if (CustomDeleteOptions != null) {
                            foreach (var item in CustomDeleteOptions (obj)) {
                                item.DeleteBusinessObject();
                            }
                        }

                        obj.DeleteBusinessObject();
                    }
                }
            }

            // On RPGo the reload suppression is lifted first, so the ReloadData call below
            // actually requeries.
            if (MIVATIXUtility.IsRPGo) {
                SuppressReloadData = false;
            }
            // sanity purposes
            ReloadData ();
        }

        /// <summary>
        /// Creates the Label for a field's header in the template item. You may override this to customize the font or something about the template.
        /// </summary>
        /// <returns>A Label configured as the header of the Template item.</returns>
        /// <param name="fld">The field description of the field this element will display</param>
        protected virtual View CreateTemplateHeaderLabelForField (MIVATIXListingField fld) {
            var result = new Label () {
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.Bold,
                FontSize = 13,
                TextColor = MIVATIXWidgetColorPalette.LabelTextColor,
                Text = MIVATIXUtility.Translate(fld.ScreenName, fld.ControlName, fld.Title)
            };

            return result;
        }

        /// <summary>
        /// Creates the Label for a field's value in the template item. You may override this to customize the font or something about the template.
        /// </summary>
        /// <returns>A Label configured as the value of the Template item.</returns>
        /// <param name="fld">The field description of the field this element will display</param>
        protected virtual View CreateTemplateInfoLabelForField (MIVATIXListingField fld) {
            var info = new Label {
                FontAttributes = FontAttributes.Bold,
                FontSize = 13,
                TextColor = MIVATIXWidgetColorPalette.ListDataColor,
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            if (fld.IsDateField || fld.IsTimeField) {
                // Dates and times go through GetFormattedDate. Other fields bind directly to the
                // property path in FieldName.
                MIVATIXUtility.SetDynamicBinding (info, Label.FormattedTextProperty, (IMyselfable o) => {
                    return GetFormattedDate (o, fld);
                });
            } else {
                info.SetBinding (Label.TextProperty, fld.FieldName);
            }
            return info;
        }

        /// <summary>
        /// Gets the formatted string for a date field
        /// </summary>
        public virtual string GetFormattedDate (object o, MIVATIXListingField fld) {
            var temp_data = MIVATIXUtility.GetPropertyPathGeneric (o, fld.FieldName);
            if (temp_data is DateTime) {
                var temp_date = (DateTime)temp_data;
                // Date fields use the short date pattern of the current culture. Values that are
                // not DateTime fall back to ToString, and null stays null.
                if (fld.IsDateField) {
                    return string.Format ("{0:d}", temp_date);
                } else if (fld.IsTimeField) {
                    return temp_date.GetDateTimeFormats () [15];
                }
            }
            if (temp_data == null) {
                return null;
            }

            return temp_data.ToString ();
        }

        private void SearchEntry_TextChanged (object sender, EventArgs e) {
            ReloadData ();
        }

        /// <summary>
        /// Returns an up-to-date version of the object, resyncing it from the server if needed
        /// </summary>
        private async Task<MIVATIXBusinessObject> FreshBusinessObjectFor(MIVATIXBusinessObject old_bo) {

            // Status "4" forces a resync attempt even when ShouldResyncObjectOnSelection is false.
            // Without a network that case throws, while any other status just falls back to the
            // stored object.
            var awaiting_resync = old_bo.SyncStatus == "4";
            if (!ShouldResyncObjectOnSelection && !awaiting_resync) {
                return old_bo;
            }

            if (!MIVATIXUtility.IsNetworkReachable()) {
                if (awaiting_resync) {
                    throw new MIVATIXNetworkRequiredException(MIVATIXUtility.Translate("iPadSystemMessages/msgNetworkUnreachable",
                        "This operation is unavailable because the network is currently unreachable.\n" +
                         "Please try again later."));
                }
                else {
                    return old_bo;
                }
            }

            // An object with local changes still waiting to be pushed is returned as is, so a
            // resync cannot overwrite those changes.
            if (old_bo.NeedsPushing) {
                return old_bo;
            }

            // Resync updates old_bo in place, so the same instance is returned.
            await old_bo.Resync (null);
            return old_bo;
        }

        /// <summary>
        /// This method is called when a ListingView element is selected
        /// </summary>
        /// <param name="sender">The ListView that sent the event</param>
        /// <param name="e">event arguments</param>
        private async void ListingTable_ItemTapped (object sender, ItemTappedEventArgs e) {
            var selectedItem = e.Item;

            // PreventDoubleEntry keeps a fast double tap from pushing two detail pages.
            await MIVATIXUtility.PreventDoubleEntry(async () => {

                if (CustomItemTappedAction == null) {
                    var obj = selectedItem as MIVATIXBusinessObject;

                    // For status "4", the code waits for the enqueued resync here, before any zoom
                    // or push.
                    if (obj.SyncStatus.Equals("4")) {
                        await obj.EnqueueResyncAndWaitForNewObject();
                    }

                    if (IsZoomableField) {
                        await PerformCustomZoom(obj);
                    } 
                    else {
                        // The object is locked in the background queue before the detail page
                        // opens. DidReturnFromPush pops that lock again, so each push from a tap
                        // must be matched by a return.
                        var queued_obj = await MIVATIXUtility.BackgroundQueue.LockBusinessObject(obj);
                        try {
                            queued_obj = await FreshBusinessObjectFor(queued_obj);
                            await PushToDetailPageWithObject(queued_obj);
                        }
                        catch {
                            LastTouchedItem = null;
                            MIVATIXUtility.BackgroundQueue.PopLockedObject();
                            throw;
                        }
                    }
                } else {
                    CustomItemTappedAction?.Invoke(this, e);
                }
            });
        }

        /// <summary>
        /// If ShowLoadingSpinner is true, displays a loading spinner, and asynchronously
        /// pushes to the appropriate Detail Page
        /// </summary>
        public virtual async Task PushToDetailPageWithObject(MIVATIXBusinessObject obj) {
            // The push runs on the main thread while this method polls a flag, so the spinner
            // frame stays up until the push reports it is done or WaitForAsync stops waiting.
            if (ShowLoadingSpinner) {
                SpinnerFrame.IsVisible = true;
                bool is_finished_on_other_thread = false;
                Device.BeginInvokeOnMainThread(async () => {
                    await PushToDetailPageWithObjectInternal(obj);
                    is_finished_on_other_thread = true;
                });

                await MIVATIXUtility.WaitForAsync(() => is_finished_on_other_thread, 10, 5000);
                SpinnerFrame.IsVisible = false;
            } 
            else {
                await PushToDetailPageWithObjectInternal(obj);
            }
        }

        /// <summary>
        /// Properly sets up and then pushes a screen to the page stack
        /// </summary>
        /// <param name="obj">MIVATIXBusinessObject to be displayed on the new screen</param>
        public virtual async Task PushToDetailPageWithObjectInternal(MIVATIXBusinessObject obj) {

            // When the detail screen is the generic data manager screen, it is replaced by the
            // object's own detail screen type. Because this writes DetailScreen, the change
            // persists for later pushes from this listing.
            if (DetailScreen == MIVATIXUtility.GetType("PelroDex.Screens.MIVATIXDataManagerScreen")) {
                DetailScreen = MIVATIXUtility.GetType(obj.DetailScreenType.FullName);
            }

            // Fire the BeforePushToDetailAction if one exists
            BeforePushToDetailAction?.Invoke (obj, EventArgs.Empty);

            // This is recorded before navigation so DidPossiblyReturnFromPush can scroll back to
            // this row and release the queue lock when the user returns.
            LastTouchedItem = obj;
            var page = Activator.CreateInstance(DetailScreen) as Page;
            var bo_container = page as ITMABusinessObjectContainer;
                
            if (bo_container != null) {
				bo_container.BusinessObject = obj;
			}

			var args = new ItemTappedEventArgs (null, obj, 0);

			await Navigation.PushAsync (page, true);

			// Fire the ObjectPushed event if one exists
			ObjectPushed?.Invoke (this, args);
		}

        /// <summary>
        /// Manually set and push to a ContentPage
        /// </summary>
        /// <param name="currentPage">The page on top of the navigation stack</param>
        /// <param name="newPage">The new page to be displayed on the screen</param>
        /// <param name="obj">The object to be displayed on the screen</param>
        public static async Task StaticPushBusinessObjectToScreen(Page currentPage, Page newPage, MIVATIXBusinessObject obj) {
            var container = newPage as ITMABusinessObjectContainer;
            container.BusinessObject = obj;

            // The cast to container has no null check, so newPage must implement
            // ITMABusinessObjectContainer.
            await currentPage.Navigation.PushAsync (newPage, true);
        }

        /// <summary>
        /// Sets up any additional processing necessary when pushing to another screen, then pushes.
        /// </summary>
        /// <param name="currentPage">The page on top of the navigation stack</param>
        /// <param name="newPage">The new page to be displayed on the screen</param>
        /// <param name="obj">The object to be displayed on the screen</param>
        public async Task PushBusinessObjectToScreen(Page currentPage, Page newPage, MIVATIXBusinessObject obj) {
            await StaticPushBusinessObjectToScreen(currentPage, newPage, obj);
        }

        /// <summary>
        /// Queries and sets the ItemsSource of the child ListView
        /// </summary>
        public void ReloadData () {
            // While SuppressReloadData is set, the list, visibility and count all keep their last
            // values.
            if (!SuppressReloadData) {
                QueriedObjects = QueryLocalObjects();
                ListingTable.ItemsSource = QueriedObjects;

                if (MIVATIXUtility.LanguageCode == "0") {
                    ListingTable.IsVisible = QueriedObjects.Count >= 0;
                    NoRecordsLabel.IsVisible = QueriedObjects.Count <= 0;
                }

                string record_text = MIVATIXUtility.Translate("iPadSystemAccessibility/lblRecords", "Records");
                // For example, 12 results give "12 Records", with the word translated.
                CountLabel.Text = string.Format("{0} {1}", QueriedObjects.Count, record_text);
            }
        }

        /// <summary>
        /// Gets the values to populate the ListView
        /// </summary>
        protected IList<object> QueryLocalObjects () {
            List<object> ret = null;
            if (CustomQueryFunction == null) {
                ret = GetFetchRequest().ExecuteRequest();
            } 
            else {
                ret = CustomQueryFunction();
            }

            // Sorting happens before the post-process function, so that function sees the data
            // already ordered.
            SortManuallyIfNeeded (ret);

            if (CustomPostProcessFunction != null) {
                ret = CustomPostProcessFunction.Invoke(ret);
            }

            return ret;
        }

        /// <summary>
        /// If a ConfiguredField indicates that it should be sorted manually,
        /// this method does that.
        /// </summary>
        protected void SortManuallyIfNeeded (List<object> results) {
            // Manual sorting is used only if some configured field asks for it. The whole list is
            // then re-sorted by both fetch-sorted and manual fields, in configured order,
            // replacing the database order.
            var requires_manual = false;
            foreach (var field in ConfiguredFields) {
                if (field.ShouldBeSortedManually) {
                    requires_manual = true;
                    break;
                }
            }

            if (!requires_manual) {
                return;
            }

            var descriptors = ConfiguredFields
                .Where (fld => (fld.ShouldBeSortedInFetch || fld.ShouldBeSortedManually))
                .Select (fld => new MIVATIXSortDescriptor { FieldName = fld.FieldName, IsAscending = fld.ShouldSortAscending });

            SortManually (results, descriptors);
        }

        /// <summary>
        /// Sorts a list of results based on a list of sort descriptors
        /// </summary>
        protected void SortManually(List<object> results, IEnumerable<MIVATIXSortDescriptor> descriptors) {
            var comp = new MIVATIXSortDescriptorComparer {
                SortDescriptors = descriptors.ToList()
            };

            results.Sort (comp);
        }

        /// <summary>
        /// Gets the fetch request to fetch objects from the database
        /// </summary>
        protected MIVATIXFetchRequest GetFetchRequest() {

            // Local-only constraints are added to the shared set here. The remote function is
            // applied only by SearchOnServer.
            var constraints = AllConstraints;
            if (AdditionalConstraintsLocalFunction != null) {
                var constraints_candidates = AdditionalConstraintsLocalFunction (this);
                if (constraints_candidates != null) {
                    constraints.AddAllEntries (constraints_candidates);
                }
            }

            return GetFetchRequest (SearchEntry.Text, constraints);
        }

        public Func<MIVATIXListingView, Dictionary<string,object>> AdditionalConstraintsGeneralFunction {
            get;set;
        }

        public Func<MIVATIXListingView, Dictionary<string,object>> AdditionalConstraintsLocalFunction {
            get;set;
        }

        public Func<MIVATIXListingView, Dictionary<string,object>> AdditionalConstraintsRemoteFunction {
            get;set;
        }

        /// <summary>
        /// Generates a dictionary of settings based on the advanced options dictionary
        /// </summary>
        protected Dictionary<string, object> AllConstraints {
            get {
                var constraints = new Dictionary<string, object>();

                if (AdvancedOptionsData?.DataFields != null) {

                    foreach (var kv in AdvancedOptionsData.DataFields) {
                        // Keys starting with "$" are settings of the view itself, such as
                        // "$AlwaysShowUnpushed", and are never sent as query constraints. Blank
                        // keys and null or empty values are skipped too.
                        if (!string.IsNullOrWhiteSpace(kv.Key) && !kv.Key.StartsWith("$", StringComparison.Ordinal) && kv.Value != null && !kv.Value.Equals("")) {
                            constraints.Add(kv.Key, kv.Value);
                        }
                    }
                }

                if (AdditionalConstraintsGeneralFunction != null) {
                    var constraints_candidates = AdditionalConstraintsGeneralFunction?.Invoke(this);
                    if (constraints_candidates != null) {
                        constraints.AddAllEntries (constraints_candidates, false);
                    }
                }

                // Constraints are merged in this order: advanced options, then the general
                // function for the keys they leave open, then the foreign keys.
                constraints.AddAllEntries (ForeignKeyConstraints);
                return constraints;
            }
        }

        /// <summary>
        /// Gets a dictionary of key => constraint pairs based on the
        /// current state of the BusinessObjectContainer and ForeignKeys
        /// </summary>
        protected Dictionary<string, object> ForeignKeyConstraints {
            get {
                var constraints = new Dictionary<string, object> ();

                // Without a container object there is no foreign-key filtering at all, so every
                // row of the type can match.
                var container_bo = BusinessObjectContainer?.BusinessObject;
                if (container_bo != null) {
                    foreach (var fk in ForeignKeys) {
                        // Foreign keys marked OnlyForCreation are used to fill new objects but
                        // never to filter the listing.
                        if (!fk.OnlyForCreation) {
                            constraints.Add (fk.ChildKey, MIVATIXUtility.GetPropertyGeneric (container_bo, fk.ParentKey));
                        }
                    }
                }

                return constraints;
            }
        }

        /// <summary>
        /// Gets the fetch request to fetch objects from the database, with specific search criteria
        /// </summary>
        /// <param name="search">The search string</param>
        /// <param name="constraints">The search criteria in dictionary form</param>
        protected MIVATIXFetchRequest GetFetchRequest (string search, Dictionary<string, object>constraints) {
            var search_fields = ConfiguredFields
                .Where (fld => fld.ShouldBeSearched)
                .Select (fld => fld.FieldName);
            
            var sort_descriptors = ConfiguredFields
                .Where (fld => fld.ShouldBeSortedInFetch)
                .Select (fld => new MIVATIXSortDescriptor { FieldName = fld.FieldName, IsAscending = fld.ShouldSortAscending });

            var result = MIVATIXFetchRequest.MakeSearchRequest (BusinessObjectType, search, search_fields, PredicateString, constraints, sort_descriptors, PredicateConversions);
            // With AlwaysShowUnpushed, any record whose SyncStatus is neither '0' nor '4' is shown
            // even if it fails the normal predicate. This only applies when there is a predicate
            // to widen.
            if (result.Predicate != null && AlwaysShowUnpushed) {
                var sync_predicate = BooleanOperatorExpression.Parse ("(SyncStatus != '0') and (SyncStatus != '4')");
                var or_expression = new BooleanOperatorExpression { OperatorType = BooleanOperatorType.OR };
                or_expression.SubExpressions.Add(result.Predicate);
                or_expression.SubExpressions.Add (sync_predicate);
                result.Predicate = or_expression;
            }
            return result;
        }

        private async void AdvancedOptionsButton_Clicked(object sender, EventArgs e) {

            await MIVATIXUtility.PreventDoubleEntry(async () => {
                var oldcolor = SearchContainer.BackgroundColor;
                SearchContainer.BackgroundColor = MIVATIXWidgetColorPalette.PUSHED_BACKGROUND_COLOR;

                // The container shows the pushed colour for 75 ms as tap feedback while the
                // options page opens.
                MIVATIXUtility.RunOnMainThreadAfterDelay(75, () => {
                    SearchContainer.BackgroundColor = oldcolor;
                });
                await ShowAdvancedOptionsScreen();
            });
        }

        protected virtual async Task ShowAdvancedOptionsScreen() {
            // AdvancedOptionsPageType must produce a MIVATIXAdvancedOptionsPage so that
            // ParentListingView can be set.
            var page = Activator.CreateInstance(AdvancedOptionsPageType) as MIVATIXAdvancedOptionsPage;
            page.ParentListingView = this;
            await Navigation.PushAsync (page);
        }

        protected virtual void SearchButton_Clicked(object sender, EventArgs e) {
            SearchOnServer();
        }

        protected virtual void SearchButton_Canceled(object sender, EventArgs e) {
            ServerSearchCancelRequested = true; 
        }

        /// <summary>
        /// Creates a new object suitable for insertion into the current listing view from the current listing view state
        /// </summary>
        public MIVATIXBusinessObject GenerateObjectForInsertion() {
            // New objects receive the container's parent-key values through every foreign key,
            // including the OnlyForCreation ones. This needs a container object to be set.
            var result = VStatic.For(BusinessObjectType).CreateBusinessObject();
            foreach (var fk in ForeignKeys) {
                var parent_obj = MIVATIXUtility.GetPropertyPathGeneric (BusinessObjectContainer.BusinessObject, fk.ParentKey);
                MIVATIXUtility.SetPropertyGeneric (result, fk.ChildKey, parent_obj);
            }

            // The modification runs after the foreign keys are filled, so it can override them.
            if (PostInsertionModificationAction != null) {
                PostInsertionModificationAction (result);
            }

            return result;
        }

        /// <summary>
        /// An action which will take in new objects generated by GenerateObjectForInsertion() and
        /// do something to them before they are pushed to the detail page
        /// </summary>
        public Action<MIVATIXBusinessObject> PostInsertionModificationAction {
            get; set;
        }


        /// <summary>
        /// A function for when the Search button is tapped. This should handle any additional 
        /// search criteria for a LiveSearch
        /// </summary>
        public Func<Dictionary<string, object>> AdditionalSearchConstraintsFunction {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether the request is unable to be sent with empty search text or constraints to define it
        /// </summary>
        public bool AllowEmptySearches {
            get; set;
        }

        /// <summary>
        /// Searches the entire server to find a particular term
        /// </summary>
        public virtual async Task SearchOnServer () {
            SearchButton.IsVisible = false;
            CancelButton.IsVisible = true;

            var constraints = AllConstraints;
            if (AdditionalConstraintsRemoteFunction != null) {
                var constraints_candidates = AdditionalConstraintsRemoteFunction (this);
                if (constraints_candidates != null) {
                    constraints.AddAllEntries (constraints_candidates);
                }
            }

            // A search with no text and no constraints is refused unless AllowEmptySearches is
            // set. The Search and Cancel buttons are swapped back before returning, because they
            // were switched at the top of the method.
            if (string.IsNullOrWhiteSpace (SearchEntry.Text) && constraints.Count == 0 && !AllowEmptySearches) {
                await MIVATIXUtility.FindContainingPage(this).DisplayAlert (
                MIVATIXUtility.Translate ("iPadSystemMessages", "titleNoSearchText", "No search text"), 
                MIVATIXUtility.Translate ("iPadSystemMessages", "msgNoSearchText", "Please type your search into the text field"), 
                MIVATIXUtility.OK_BUTTON_TITLE);
                SearchButton.IsVisible = true;
                CancelButton.IsVisible = false;
                return;
            }

            SearchSpinner.IsVisible = true;
            SearchSpinner.IsRunning = true;

            int pagenum = 0;
            int offset = 0;
            int num_values_this_round = -1;

            var hydrated = !IsSearchUnhydrated;

            // The returned Task completes before the paging loop does, so callers that await
            // SearchOnServer do not wait for the results.
            Task.Run (async () => {
                // Paging stops when the offset reaches MaxServerSearchRecords, when a page comes
                // back empty, or when cancel is requested. With the defaults of 1000 and 100 that
                // means at most 10 requests, for pageindex 0 to 9. num_values_this_round starts at
                // -1 so the first request always runs.
                while (offset < MaxServerSearchRecords && num_values_this_round != 0) {
                    if (ServerSearchCancelRequested) {
                        break;
                    }
                    Dictionary<string, object> constraints_with_extra_items = new Dictionary<string, object> {
                        { "pagesize", ServerSearchBatchSize },
                        { "pageindex", pagenum },
                        { "searchIfEmpty", true } ,
                        { "hydrated", hydrated }
                    };
                    var ignored_fields = ConfiguredFields.Where (x => x.ShouldBeSearched);

                    var results = await VStatic.For(BusinessObjectType).LiveSearch(
                        SearchEntry.Text, 
                        ignored_fields, 
                        constraints, 
                        constraints_with_extra_items
                    );

                    // The list is rebuilt from the local query after every page, on the main
                    // thread, so the rows grow page by page while the loop continues in the
                    // background.
                    Device.BeginInvokeOnMainThread (() => ReloadData ());
                    num_values_this_round = results.Count;
                    ++pagenum;
                    offset += ServerSearchBatchSize;
                }

                // Button visibility, the cancel flag and the spinner are reset once the loop ends.
                // This happens whether the loop ran out, got an empty page or was cancelled, so
                // the next search starts with ServerSearchCancelRequested false.
                Device.BeginInvokeOnMainThread (() => {
                    SearchButton.IsVisible = true;
                    CancelButton.IsVisible = false;
                    ServerSearchCancelRequested = false;
                    SearchSpinner.IsRunning = false;
                    SearchSpinner.IsVisible = false;
                });
            });
        }

        /// <summary>
        /// Handles the click event of the Configure button.  By default, brings up the ListingConfigurationPage.  You may override this to
        /// display something else
        /// </summary>
        public async void ConfigureButtonClicked (object sender, EventArgs e) {
            var config_page = new MIVATIXListingConfigurationPage ();
            config_page.ListingView = this;
            await MIVATIXUtility.FindContainingPage(this).Navigation.PushModalAsync (config_page);
        }

        /// <summary>
        /// Sets up the database to remove all records in the current query.  You may override this to do something else (like remove
        /// view access)
        /// </summary>
        public async void ClearButtonClicked (object sender, EventArgs e) {
            var cp = MIVATIXUtility.FindContainingPage(this);
            var conn = MIVATIXUtility.SharedDbConnection;
            if (await cp.DisplayAlert (
                MIVATIXUtility.Translate ("iPadSystemMessages", "titleClearList", "Clear List"),
                MIVATIXUtility.Translate ("iPadSystemMessages", "msgClearList", "Remove all data in this list from your device?"),
                MIVATIXUtility.Translate ("iPadSystemButtons", "btnClearAll", "Clear All"), MIVATIXUtility.CANCEL_BUTTON_TITLE)) {

                if (CustomClearAction != null) {
                    CustomClearAction();
                }
                else {
                    // All deletes run inside one transaction, so the whole list is removed in a
                    // single commit. The rows deleted are exactly the ones from the last query,
                    // including any search text and constraints.
                    conn.BeginTransaction ();
                    foreach (var val in QueriedObjects) {
                        conn.Delete (val);
                    }
                    conn.Commit ();

                    ReloadData ();
                }
            }
        }

        /// <summary>
        /// Pushes an empty Detail Page to the screen.  If you need to do something prior to pushing,
        /// use GenerateObjectForInsertion() or (better) overwrite this method altogether.
        /// </summary>
        public async void NewButtonClicked (object sender, EventArgs e) {

            await MIVATIXUtility.PreventDoubleEntry (async () => {
                var obj = GenerateObjectForInsertion();
                await PushToDetailPageWithObject(obj);
            });
        }

        /// <summary>
        /// Gets or sets the name of the class to push when a listing item is selected
        /// </summary>
        public string ZoomTypeName { get; set; }

        /// <summary>
        /// Gets or sets the name of the screen in a listing view that will be pushed when a zoomable field is selected.
        /// This property defaults to 'MIVATIXBaseScreen'
        /// </summary>
        public string ZoomScreen { get; set; }

        /// <summary>
        /// Gets or sets the name of the <code>MIVATIXMenuAccess</code> to use on this display. If the strategy set on MIVATIXMenuAccess is 'custom', use a value like '"myAccessControl" => true, "myOtherAccessControl" => false'
        /// This property defaults to the '$custom' of the parent <code>MIVATIXPageShell</code>.
        /// </summary>
        public string ZoomMenuAccess { get; set; }

        /// <summary>
        /// Gets whether or not a custom zoom will be performed upon calls to PerformZoom.
        /// </summary>
        public bool CanPerformZoom { get { return IsZoomableField; } }

        /// <summary>
        /// Gets whether the current field name is set.
        /// </summary>
        public bool IsZoomableField { get { return MIVATIXUtility.IsZoomableField(this); } }

        /// <summary>
        /// Run the zoom operation on the table sync status field.
        /// </summary>
        public async Task PerformZoom() {

        }

        /// <summary>
        /// Run the zoom operation on the table sync status field.
        /// </summary>
        public async Task PerformCustomZoom(MIVATIXBusinessObject bo) {
            // A hidden label view is added to the layout and initialised, so its zoom runs with
            // this listing's zoom settings on the tapped object.
            var bo_view = new MIVATIXBusinessObjectView();
            var lbl = new MIVATIXLabel();
            lbl.ZoomFields = ZoomFields;
            lbl.ZoomMenuAccess = ZoomMenuAccess;
            lbl.ZoomScreen = ZoomScreen;
            lbl.ZoomTypeName = ZoomTypeName;
            bo_view.Content = lbl;
            bo_view.BusinessObject = bo;
            bo_view.DataControlInit();
            bo_view.IsVisible = false;
            InternalLayout.Children.Add(bo_view);
            await lbl.PerformZoom();
        }
    }
}
