/*
 * A page that is a business object container for the data controls it holds, and is also a data
 * control when nested in another container. PageInitialization sets the title from the langstring,
 * builds shell navigation, gathers the data controls in its content, decides edit mode, sets up
 * those fields and then reports the object with has_changes false. Controls also join the set
 * through RegisterDataControl, which the date picker's and this page's BusinessObjectContainer
 * setters call. Toolbar, back-button and change handling are delegated to MIVATIXPageShellUtil and
 * MIVATIXUtility, and changes are forwarded to a parent container.
 */
using EvriDor.DataModel;
using EvriDor.DataModel.Expression;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvriDor.UI
{
    public class MIVATIXDetailPage : MIVATIXContentPage, ITMABusinessObjectContainer, ITMADataControl, ITMAUsesLangstring, ITMAPageShell, ITMACustomNavigable
    {
        /// <summary>
        /// Set when this page is nested in another container; the setter also copies that
        /// container's business object into this page's BusinessObject.
        /// </summary>
        private ITMABusinessObjectContainer businessObjectContainer = null;

        public bool ShouldShowSaveButton { get; set; } = true;
        public bool ShouldShowCancelButton { get; set; } = true;
        public bool ShouldShowSaveAndAddButton { get; set; }
        public bool ShouldShowSendButton { get; set; }
        public bool ShouldShowDoneButton { get; set; }

        public Func<ITMACustomNavigable, Task<bool>> CustomBackAction { set; get; }
        /// <summary>
        /// When true, ResetupFields forces read-only mode instead of asking
        /// MIVATIXUtility.DetermineEditModeForContainer.
        /// </summary>
        public bool WasZoomed { get; set; } = false;

        public virtual bool ShouldConfirmBackAction
        {
            get { return MIVATIXUtility.DefaultShouldConfirmBackAction(this); }
        }

        public List<MIVATIXConversionOption> ConversionOptions { get; set; } = new List<MIVATIXConversionOption>();

        public bool ShouldSuppressAutoDisable { get; set; } = true;

        public System.Collections.Generic.IList<ITMADataControl> EditModeManagedControls { get; set; }

        /// <summary>
        /// Returning true consumes the hardware back button; the async handler is started without
        /// being awaited, so its work continues after this returns.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            NavigationBackButtonWasPressed();
            return true;
        }

        public event EventHandler ControlManipulated;
        public event EventHandler ControlModified;
        public event EventHandler AfterShellSetupCompleted;

        public List<MIVATIXBusinessObject> AdditionalManagedObjects { get; private set; } = new List<MIVATIXBusinessObject>();
        public bool PreventObjectStatePropagation { get; set; } = false;

        public bool ReadOnlyUnlessOriginatedOnDevice { get; set; }
        public bool ReadOnlyIfSynced { get; set; }

        public string ReadOnlyIf { get; set; }

        /// <summary>
        /// Hook for subclasses: takes the edit decision made so far and, by default, returns it
        /// unchanged.
        /// </summary>
        public virtual bool ProcessAdditionalEditRules(bool can_edit_already)
        {
            return can_edit_already;
        }

        public string FieldName { get; set; }

        public bool IsRequired { get; set; }

        public ITMABusinessObjectContainer BusinessObjectContainer
        {
            get { return businessObjectContainer; }
            set
            {
                businessObjectContainer = value;
                businessObjectContainer.RegisterDataControl(this);
                // Copies the parent's business object at the moment of assignment.
                BusinessObject = value.BusinessObject;
            }
        }

        public bool IsDataControlInitCompleted { get; set; } = false;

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

        public virtual void ReloadControl()
        {
            DataControlInit();
            DataControlInitPhaseTwo();
        }

        /// <summary>
        /// Both init phases are no-ops here; the page sets up its own fields in PageInitialization.
        /// </summary>
        public bool DataControlInit()
        {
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

        /// <summary>
        /// Empty: a value pushed from outside leaves this page unchanged.
        /// </summary>
        public void ExternalChangeValueToObject(object sender, object value)
        {
        }

        public MIVATIXObjectStatusView ObjectStatusView { get; set; }

        public MIVATIXMenuAccess MenuAccessPermissions { get; set; }

        /// <summary>
        /// Starts as true and is recomputed by ResetupFields.
        /// </summary>
        public virtual bool IsEditMode { get; set; } = true;

        public bool ShowStatusIcon { get; set; } = true;

        public virtual void SetupShellNavigation()
        {
            MIVATIXPageShellUtil.SetupDefaultShellNavigation(this);
            AfterShellSetupCompletedEventInvoke();
        }

        protected void AfterShellSetupCompletedEventInvoke()
        {
            AfterShellSetupCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A set, so a control that is both gathered from Content and registers itself is held only
        /// once.
        /// </summary>
        private HashSet<ITMADataControl> DataControlsInternal { get; set; } = new HashSet<ITMADataControl>();

        public IEnumerable<ITMADataControl> DataControls { get { return DataControlsInternal; } }

        public void RegisterDataControl(ITMADataControl ctrl)
        {
            DataControlsInternal.Add(ctrl);
        }

        /// <summary>
        /// Returning to the page re-runs change handling with has_changes false.
        /// </summary>
        public override void PageWillReappear()
        {
            BusinessObjectDidChange(false);
        }

        protected override void PageInitialization()
        {
            base.PageInitialization();
            // The langstring must be applied before Title is read from it.
            MIVATIXUtility.SetLangstringOnObject(this);

            if (Langstring != null)
            {
                Title = Langstring.Langstring;
            }

            SetupShellNavigation();

            
            List<ITMADataControl> dat_ctrls = new List<ITMADataControl>();
            // Collects the data controls found in Content; they are added to the set next to any
            // that registered earlier.
            MIVATIXUtility.GatherDataComponents(this, Content, dat_ctrls);

            foreach (var ctrl in dat_ctrls)
            {
                DataControlsInternal.Add(ctrl);
            }

            // Edit mode and field setup need the full control set, so they run after gathering and
            // before the first change notification.
            ResetupFields();
            BusinessObjectDidChange(false);
        }

        public virtual void ResetupFields()
        {
            if (WasZoomed)
            {
                IsEditMode = false;
            }
            else
            {
                IsEditMode = MIVATIXUtility.DetermineEditModeForContainer(this);
            }
            MIVATIXUtility.SetupFieldsForContainer(this);
        }

        /// <summary>
        /// Runs the default handling for this page, then passes the same flag to the parent when
        /// the parent is itself a container, so nested pages push changes upward.
        /// </summary>
        public virtual void BusinessObjectDidChange(bool has_changes = true)
        {
            MIVATIXUtility.BusinessObjectDidChangeDefault(this, has_changes);

            (Parent as ITMABusinessObjectContainer)?.BusinessObjectDidChange(has_changes);
        }

        /// <summary>
        /// Toolbar handlers are virtual so subclasses can replace them; each one defaults to the
        /// matching MIVATIXPageShellUtil helper.
        /// </summary>
        public virtual void SaveClicked(object o, EventArgs evtargs)
        {
            MIVATIXPageShellUtil.SaveClickedDefault(this);
        }

        public virtual void SaveAndAddClicked(object o, EventArgs e)
        {
            MIVATIXPageShellUtil.SaveAndAddClickedDefault(this);
        }

        public virtual void CancelClicked(object o, EventArgs evtargs)
        {
            MIVATIXPageShellUtil.CancelClickedDefault(this);
        }

        public virtual void SendClicked(object o, EventArgs evtargs)
        {
            MIVATIXPageShellUtil.SendClickedDefault(this);
        }

        public virtual void DoneClicked(object o, EventArgs evtargs)
        {
            MIVATIXPageShellUtil.DoneClickedDefault(this);
        }

        /// <summary>
        /// Also reached from OnBackButtonPressed, which does not await it.
        /// </summary>
        public virtual async Task NavigationBackButtonWasPressed()
        {
            await MIVATIXUtility.StandardBackButtonPressed(this);
        }

        public IList<ToolbarItem> AdditionalToolbarItems { set; get; } = new List<ToolbarItem>();
    }
}
