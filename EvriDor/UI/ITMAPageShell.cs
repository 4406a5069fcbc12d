/*
 * Declares what a page hosting a business object must expose on top of the container contract:
 * status display, conversion options, extra toolbar items and menu access. It also covers
 * navigation setup, handlers for the standard toolbar actions, flags that show or hide each
 * button, and settings that make the screen read-only.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvriDor.DataModel;
using Xamarin.Forms;

namespace EvriDor.UI
{
    public interface ITMAPageShell : ITMABusinessObjectContainer
    {
        // Display
        bool ShowStatusIcon { get; set; }

        // Conversion Options
        List<MIVATIXConversionOption> ConversionOptions { get; set; }
        // Ancillary Toolbar Items
        IList<ToolbarItem> AdditionalToolbarItems { get; set; }
        MIVATIXObjectStatusView ObjectStatusView { get; set; }
        // Menu Access
        MIVATIXMenuAccess MenuAccessPermissions { get; set; }

        void SetupShellNavigation();
        /// <summary>
        /// Returns a Task, so the caller can await the page's handling of the back button.
        /// </summary>
        Task NavigationBackButtonWasPressed();
        
        // Standard actions
        void SaveClicked(object sender, EventArgs e);
        /// <summary>
        /// These handlers match the EventHandler signature, so they can be attached directly to
        /// toolbar or button events.
        /// </summary>
        void SendClicked(object sender, EventArgs e);
        void DoneClicked(object sender, EventArgs e);
        void CancelClicked(object sender, EventArgs e);
        void SaveAndAddClicked(object sender, EventArgs e);

        // Toolbar actions
        bool ShouldConfirmBackAction { get; }
        bool ShouldShowSaveAndAddButton { get; set; }
        bool ShouldShowSaveButton { get; set; }
        bool ShouldShowCancelButton { get; set; }
        bool ShouldShowSendButton { get; set; }
        bool ShouldShowDoneButton { get; set; }

        // State flags
        bool WasZoomed { get; set; }

        // Screen actions
        bool ReadOnlyUnlessOriginatedOnDevice { get; set; }
        bool ReadOnlyIfSynced { get; set; }
        /// <summary>
        /// A string, unlike the boolean read-only settings beside it.
        /// </summary>
        string ReadOnlyIf { get; set; }

        bool PreventObjectStatePropagation { get; set; }
        
        /// <summary>
        /// Receives whether editing is already allowed and returns a bool.
        /// </summary>
        bool ProcessAdditionalEditRules(bool can_edit_already);

    }
}
