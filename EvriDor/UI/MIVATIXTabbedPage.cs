/*
 * Hosts several content pages as tabs that share one business record and one set of page-shell
 * actions. On first appearance it runs a one-time setup: shell navigation (which raises
 * AfterShellSetupCompleted), edit-mode and field setup, and optional hiding of tabs whose
 * langstrings are not visible. It then reports the record as unchanged. Assigning BusinessObject
 * pushes the record and the menu permissions into the child tabs. Save, cancel, send, done,
 * save-and-add and back actions are handed to the shared MIVATIX utility helpers, with this page
 * as the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

using EvriDor.DataModel;

namespace EvriDor.UI
{
    public class MIVATIXTabbedPage : TabbedPage, ITMABusinessObjectContainer, ITMAPageShell, ITMAUsesLangstring, ITMACustomNavigable
    {
		public List<MIVATIXConversionOption> ConversionOptions { get; set; } = new List<MIVATIXConversionOption>();
        public bool ShouldShowSaveButton { get;set; } = true;
		public List<MIVATIXBusinessObject> AdditionalManagedObjects { get; private set; } = new List<MIVATIXBusinessObject>();
		/// <summary>
		/// A set, so registering the same control twice keeps one entry; it is exposed read-only
		/// through DataControls.
		/// </summary>
		private HashSet<ITMADataControl> DataControlsInternal { get; set; } = new HashSet<ITMADataControl>();
        public bool IsEditMode { get; set; } = true;
        public IList<ToolbarItem> AdditionalToolbarItems { get; set; } = new List<ToolbarItem>();
        public bool ShowStatusIcon { get; set; } = true;

        /// <summary>
        /// Off by default; when set, PageInitialization removes tabs whose langstring is present
        /// but not visible.
        /// </summary>
        public bool EnableTabHiding { get; set; }
		
		public event EventHandler AfterShellSetupCompleted;

		public MIVATIXTabbedPage()
        {
			// Setup waits for the first Appearing, so properties assigned after construction or in
			// XAML are already in place; later appearances only reapply the tab colors.
			Appearing += MIVATIXTabbedPage_Appearing;
        }

		protected override bool OnBackButtonPressed()
		{
            // The shared back-button routine decides what happens; the default navigation never
            // runs, because true is returned.
            NavigationBackButtonWasPressed();

			//Return true to stop default back navigation.
			return true;
		}

		protected override void OnChildAdded(Element child)
		{
			base.OnChildAdded(child);

			// Runs for every child added, including tabs inserted later by EnsureTabShown, not
			// only when the XAML loads.
			OnXamlLoaded();
		}

		// OnChildAdded method is a good proxy for the constructor for pages declared in xaml.
		public virtual void OnXamlLoaded()
		{
			// Title is translated only when the page has a ControlName.
			if(!String.IsNullOrEmpty(ControlName))
            {
				Title = MIVATIXUtility.Translate(this, Title);
            }
		}

        private void MIVATIXTabbedPage_Appearing(object sender, EventArgs e)
        {
            InitializePage();

            // The MGo variant takes precedence over the platform checks; platforms matching no
            // branch keep their default tab colors.
            if(MIVATIXUtility.IsMGo)
            {
                SelectedTabColor = Color.White;
                UnselectedTabColor = MIVATIXWidgetColorPalette.UNSELECTED_TAB_COLOR;
                BarBackgroundColor = MIVATIXWidgetColorPalette.TAB_BAR_BACKGROUND_COLOR;
            }
            else if(Device.RuntimePlatform == Device.iOS)
            {
                SelectedTabColor = MIVATIXWidgetColorPalette.RPBlue;
                BarBackgroundColor = Color.White;
            }
			else if(Device.RuntimePlatform == "UWP")
			{
				SelectedTabColor = Color.White;
				UnselectedTabColor = UnselectedTabColor = MIVATIXWidgetColorPalette.UNSELECTED_TAB_COLOR;
                BarBackgroundColor = MIVATIXWidgetColorPalette.RPBlue;
			}
        }

        private bool isPageInitialized = false;
        protected void InitializePage()
        {
            // Setup runs once. The flag is set only after PageInitialization returns, so the
            // ResetupFields call during that first setup still sees the page as not initialized.
            if (isPageInitialized) return;

            PageInitialization();
            isPageInitialized = true;

            // Reports the freshly set-up record as having no unsaved changes.
            BusinessObjectDidChange(false);
        }

        public void EnsureTabShown(MIVATIXContentPage the_tab, bool should_show = true)
        {
            // Orders the tab by its own RelativeTabPosition.
            EnsureTabShown(the_tab, the_tab.RelativeTabPosition, should_show);
        }

        public void EnsureTabShown(Page the_tab, int relative_position, bool should_show = true)
        {
            if(should_show)
            {
                //Show it if isn't
                if(!Children.Contains(the_tab))
                {
                    // Tabs are kept ordered by RelativeTabPosition: the new tab goes before the
                    // first content page with a larger position. Pages that are not
                    // MIVATIXContentPage are skipped in the comparison. Example: positions 1, 3,
                    // 5 and a new tab at 4 give an insert at index 2.
                    for(int i = 0; i < Children.Count; i++)
                    {
                        var child = Children[i] as MIVATIXContentPage;
                        if(child != null)
                        {
                            // Strict comparison: a tab whose position equals an existing one goes
                            // after it.
                            if(relative_position < child.RelativeTabPosition)
                            {
                                Children.Insert(i, the_tab);
                                return;
                            }
                        }
                    }

                    // Reached when there are no tabs or no content page has a larger position, so
                    // the tab goes last.
                    Children.Add(the_tab);
                }
            }
            else
            {
                // Hiding a tab that is already absent does nothing, just as showing one already
                // present leaves the order unchanged.
                if (Children.Contains(the_tab))
                    Children.Remove(the_tab);
            }
        }

		protected virtual void PageInitialization()
		{
            List<ITMADataControl> all_controls = new List<ITMADataControl>();

            // Shell navigation is set up before the fields, and it raises
            // AfterShellSetupCompleted.
            SetupShellNavigation();

			foreach (ITMADataControl ctrl in all_controls)
			{
				DataControlsInternal.Add(ctrl);
			}

            ResetupFields();

            if(EnableTabHiding)
            {
                //The below loop is designed to show only the tabs that 
                //have langstrings that are visible for the variant this device
                //is running.
                List<Page> children_to_iterate = new List<Page>();
                // A snapshot of the tabs is needed because EnsureTabShown removes pages from
                // Children, and changing a collection while enumerating it would throw.
                children_to_iterate.AddRange(Children);

                foreach(Page child in children_to_iterate)
                {
                    var as_content_page = child as MIVATIXContentPage;
                    if(as_content_page != null)
                    {
                        if(as_content_page.Langstring == null || as_content_page.Langstring.IsVisible ) //if is visble or has no langstring
                        {
                            //Do nothing, this tab starts visible
                        }
                        else
                        {
                            EnsureTabShown(as_content_page, false);
                        }
                    }
                }
            }
		}

        #region ITMAPageShell Implementation
		public MIVATIXMenuAccess MenuAccessPermissions
		{
			get;
			set;
		}

        public MIVATIXObjectStatusView ObjectStatusView
        {
            get;
            set;
        }

        public bool ShouldShowSaveAndAddButton { get; set; }

        public bool ShouldShowCancelButton { get; set; }

        public bool ShouldShowSendButton { get; set; }

        public bool ShouldShowDoneButton { get; set; }
        
        public virtual bool ShouldConfirmBackAction
        {
            // Delegates to the shared default rule, with this page as context.
            get { return MIVATIXUtility.DefaultShouldConfirmBackAction(this); }
        }

        public bool WasZoomed { get; set; }

        public virtual void SaveAndAddClicked(object o, EventArgs e)
        {
            MIVATIXPageShellUtil.SaveAndAddClickedDefault(this);
        }

		// Default implementation of this for easy refactoring.
		public virtual void SetupShellNavigation()
		{
			MIVATIXPageShellUtil.SetupDefaultShellNavigation(this);
            // Raised after the default navigation setup, so handlers see the shell already
            // configured.
            AfterShellSetupCompleted?.Invoke(this, EventArgs.Empty);
		}

		#region ITMADataControl Implementation
		public IList<ITMADataControl> EditModeManagedControls { get; set; }
		public bool ReadOnlyUnlessOriginatedOnDevice { get; set; }
		public bool ReadOnlyIfSynced { get; set; }

		public string ReadOnlyIf { get;set;}

		public virtual bool ProcessAdditionalEditRules(bool can_edit_already)
		{
			// Adds no rules: the edit decision passed in is returned unchanged.
			return can_edit_already;
		}
		#endregion

		public bool PreventObjectStatePropagation {get;set;}

		public string ScreenName {get;set;}

        public string ControlName { get;set; }

		public MIVATIXLangstring Langstring {get;set;}

		private MIVATIXBusinessObject businessObject;
		public virtual MIVATIXBusinessObject BusinessObject
		{
			get { return businessObject; }
			set
			{
				businessObject = value;
				// Every assignment, including null or the same record again, pushes the record to
				// the tabs.
				AfterBusinessObjectAssignment();
			}
		}

		public virtual void AfterBusinessObjectAssignment()
		{
            foreach (Page child in Children)
            {
                var as_mivatix_pageshell = child as ITMAPageShell;
                if(as_mivatix_pageshell != null)
                {
                    // Page-shell tabs take this page's menu permissions as they stand at the time
                    // of assignment.
                    as_mivatix_pageshell.MenuAccessPermissions = this.MenuAccessPermissions;
                }

                var as_content_page = child as MIVATIXContentPage;
                if(as_content_page != null) 
                {
                    // Content-page tabs get the same record and are then initialized.
                    as_content_page.BusinessObject = BusinessObject;
                    as_content_page.InitializePage();
                }
            }
		}

		//For the IDataControl interface
		public IEnumerable<ITMADataControl> DataControls
		{
			get { return DataControlsInternal; }
		}

		public void RegisterDataControl(ITMADataControl ctrl)
		{
			DataControlsInternal.Add(ctrl);
		}

		public void BusinessObjectDidChange(bool has_changes = true)
		{
			// has_changes defaults to true; the first setup passes false.
			MIVATIXUtility.BusinessObjectDidChangeDefault(this, has_changes);
        }

        public virtual void SaveClicked(object o, EventArgs evtargs)
        {
            MIVATIXPageShellUtil.SaveClickedDefault(this);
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
        #endregion

		public virtual void ResetupFields()
		{
            // A zoomed page is always read-only; otherwise the shared rule decides from this
            // container.
            if(WasZoomed)
            {
                IsEditMode = false;
            }
            else
            {
                IsEditMode = MIVATIXUtility.DetermineEditModeForContainer(this);
            }

            // Each tab decides its own edit mode and was set up with the record it had, so the
            // tabs of a zoomed page, and of a page given a new record after its first setup (Save
            // and Add), are set up again; at the first setup the tabs' own setup stands.
            if(WasZoomed || isPageInitialized)
            {
                foreach (var tab in Children.OfType<ITMAPageShell>())
                {
                    // OR keeps a tab zoomed once it has been, and also marks it zoomed when this
                    // page is.
                    tab.WasZoomed |= WasZoomed;
                    tab.ResetupFields();
                }
            }

			// This page's own fields are set up after its tabs.
			MIVATIXUtility.SetupFieldsForContainer(this);
		}

		public virtual async Task NavigationBackButtonWasPressed()
		{
			await MIVATIXUtility.StandardBackButtonPressed(this);
		}

		public Func<ITMACustomNavigable, Task<bool>> CustomBackAction {get;set;}
    }
}
