/*
 * Edits a duplicate of a listing view's advanced options and pushes every change straight back to
 * that listing, which then reloads and synchronizes; the page has no save or cancel step.
 * ParentListingView must be set before initialization runs. A Reset toolbar item clears all option
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using EvriDor.DataModel;

namespace EvriDor.UI
{
    public class MIVATIXAdvancedOptionsPage : MIVATIXDetailPage
    {
        public MIVATIXListingView ParentListingView { get; set; }
        protected MIVATIXPretendBusinessObject OriginalAdvancedOptionsObject { get; set; }
        public MIVATIXPretendBusinessObject AdvancedOptionsObject { get => BusinessObject as MIVATIXPretendBusinessObject; set => BusinessObject = value; }
        public override async Task NavigationBackButtonWasPressed()
        {
            await Navigation.PopAsync();
        }
        protected override void PageInitialization()
        {
            this.ShouldShowSaveButton = false;
            this.ShouldShowCancelButton = false;
            // With no stored options, a fresh object seeded with the listing's defaults dictionary
            // is used.
            OriginalAdvancedOptionsObject = ParentListingView.AdvancedOptionsData;
            if (OriginalAdvancedOptionsObject == null)
            {
                OriginalAdvancedOptionsObject = new MIVATIXPretendBusinessObject();
                OriginalAdvancedOptionsObject.DataFields = ParentListingView.AdvancedOptionsDefaults; 
            }
            // Edits go to a duplicate, but the first change hands that duplicate to the listing,
            // so the object the listing started with is kept only in
            // OriginalAdvancedOptionsObject.
            AdvancedOptionsObject = OriginalAdvancedOptionsObject.DuplicateObject() as MIVATIXPretendBusinessObject;
            ToolbarItem resetbtn = new ToolbarItem();
            resetbtn.Text = MIVATIXUtility.Translate("iPadSystemButtons", "btnReset", "_Reset");
            resetbtn.Clicked += (o, e) =>
            {
                // Reset empties the fields rather than restoring the defaults dictionary. It then
                // refreshes the listing and rebuilds this page's field controls.
                AdvancedOptionsObject.DataFields = new Dictionary<string, object>();
                RefreshParentListView();
                MIVATIXUtility.SetupFieldsForContainer(this);
            };

            // Added before the base initialization runs, so it is already in
            // AdditionalToolbarItems when SetupDefaultShellNavigation copies that list into the
            // toolbar.
            this.AdditionalToolbarItems.Add(resetbtn);
            base.PageInitialization();
        }
        public override void BusinessObjectDidChange(bool has_changes = true)
        {
            base.BusinessObjectDidChange(has_changes);
            RefreshParentListView();
        }
        /// <summary>
        /// RefreshParentListWithoutSyncing only assigns and reloads; this one also asks the listing
        /// to synchronize its advanced options.
        /// </summary>
        public void RefreshParentListView()
        {
            RefreshParentListWithoutSyncing();
            ParentListingView.SynchronizeAdvancedOptions();
        }
        public void RefreshParentListWithoutSyncing()
        {
            ParentListingView.AdvancedOptionsData = AdvancedOptionsObject;
            ParentListingView.ReloadData();
        }
    }
}
