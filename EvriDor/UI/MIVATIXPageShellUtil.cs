/*
 * Shared default behavior for page shells. SetupDefaultShellNavigation builds a top-level page's
 * toolbar from the shell's flags, and the ClickedDefault methods supply the save, cancel, send,
 * done and save-and-add actions. Saving writes the shell's business object, its extra managed
 * objects and, for tabbed pages, each child container's objects. It then marks parent objects in
 * the navigation stack as changed and refreshes their status views. Every action that leaves the
 * page does so with a PopAsync that is not awaited.
 */
using System;
using System.Linq;
using EvriDor.DataModel;
using Xamarin.Forms;

namespace EvriDor.UI
{
    public static class MIVATIXPageShellUtil
    {
        public static void SetupDefaultShellNavigation(ITMAPageShell shell)
        {
            Page page = shell as Page;
            ITMABusinessObjectContainer shellBo = shell;
            ITMAUsesLangstring uses_lang = shell as ITMAUsesLangstring;
            if (uses_lang != null)
            {
                // A missing title falls back to "Needs Title", which is then translated like any
                // other title.
                string title = page.Title ?? "Needs Title";
                page.Title = MIVATIXUtility.Translate(uses_lang, title);
            }
            if (page.Parent is ITMAPageShell) // Can't currently add toolbar items to non-top-level pages, so we just ignore subsequent attempts
            {
                return;
            }
            // Clearing first lets the method run again, for example on page reload, without
            // doubling the items.
            page.ToolbarItems.Clear();
            var status_view = new MIVATIXObjectStatusView();
            status_view.BusinessObjectContainer = shell;
            status_view.CheckStatus();
            if (shell.ShowStatusIcon)
            {
                page.ToolbarItems.Add(status_view);
            }
            // The status view is kept on the shell even when it is not shown, so
            // PropagateStateChangesToNavigationHierarchy can still call CheckStatus on it.
            shell.ObjectStatusView = status_view;
            if (shell.ShouldShowSaveButton)
            {
                ToolbarItem savebtn = new ToolbarItem();
                savebtn.Text = MIVATIXUtility.SAVE_BUTTON_TITLE;
                savebtn.Clicked += shell.SaveClicked;
                savebtn.Order = ToolbarItemOrder.Primary;
                if (Device.RuntimePlatform == "UWP")
                {
                    savebtn.IconImageSource = ImageSource.FromFile("UWPOnlySaveButton.png");
                }
                // With ReadOnlyUnlessOriginatedOnDevice set, Save appears only for an object
                // created on this device. This reads BusinessObject directly, so such a shell must
                // have one.
                if (shell.ReadOnlyUnlessOriginatedOnDevice)
                {
                    if (shellBo.BusinessObject.OriginatedOnDevice)
                    {
                        page.ToolbarItems.Add(savebtn);
                    }
                }
                else
                {
                    page.ToolbarItems.Add(savebtn);
                }
            }
            if (shell.ShouldShowCancelButton)
            {
                ToolbarItem cancelbtn = new ToolbarItem();
                cancelbtn.Text = MIVATIXUtility.CANCEL_BUTTON_TITLE;
                cancelbtn.Command = new Command(() => { shell.CancelClicked(cancelbtn, EventArgs.Empty); });
                cancelbtn.Order = ToolbarItemOrder.Secondary;
                page.ToolbarItems.Add(cancelbtn);
            }
            if (shell.ShouldShowSendButton)
            {
                ToolbarItem sendbtn = new ToolbarItem();
                sendbtn.Text = MIVATIXUtility.SEND_BUTTON_TITLE;
                sendbtn.Clicked += shell.SendClicked;
                sendbtn.Order = ToolbarItemOrder.Primary;
                page.ToolbarItems.Add(sendbtn);
            }   
            if (shell.ShouldShowDoneButton)
            {
                ToolbarItem donebtn = new ToolbarItem();
                donebtn.Text = MIVATIXUtility.DONE_BUTTON_TITLE;
                donebtn.Clicked += shell.DoneClicked;
                donebtn.Order = ToolbarItemOrder.Primary;
                page.ToolbarItems.Add(donebtn);
            }
            if (shell.ShouldShowSaveAndAddButton)
            {
                MIVATIXToolbarItem sa = new MIVATIXToolbarItem
                {
                    Text = MIVATIXUtility.Translate("iPadSystemButtons/btnSaveAndAdd", "Save and Add"),
                    DefaultText = MIVATIXUtility.Translate("iPadSystemButtons/btnSaveAndAdd", "Save and Add"),
                    Order = ToolbarItemOrder.Secondary
                };
                sa.ControlName = "btnSaveAndAdd"; //This needs to be like this to support page reloading in ShouldShowSaveAndAddButton, and this is the only reason why the attribute is necessary
                sa.Command = new Command(() => { shell.SaveAndAddClicked(sa, EventArgs.Empty); });
                if (shell.ReadOnlyUnlessOriginatedOnDevice)
                {
                    if (shellBo.BusinessObject.OriginatedOnDevice)
                    {
                        page.ToolbarItems.Add(sa);
                    }
                }
                else
                {
                    page.ToolbarItems.Add(sa);
                }
            }
            // Each conversion option gets a secondary item unless it hides itself for this shell.
            // The option is tied to the shell before its command can run.
            foreach (MIVATIXConversionOption co in shell.ConversionOptions)
            {
                string title = co.TranslatedTitle;
                if (!co.ShouldHideFor(shell))
                {
                    ToolbarItem co_btn = new ToolbarItem
                    {
                        Text = title,
                        Order = ToolbarItemOrder.Secondary
                    };
                    co.PageShell = shell;
                    co_btn.Command = new Command(() => { co.Activate(co_btn, EventArgs.Empty); });
                    page.ToolbarItems.Add(co_btn);
                }
            }
            if (shell.AdditionalToolbarItems != null)
            {
                foreach (ToolbarItem toolbarItem in shell.AdditionalToolbarItems)
                {
                    // An additional item named btnSaveAndAdd is added only when the shell is
                    // device-restricted, its object originated on the device and Save and Add is
                    // enabled. When ReadOnlyUnlessOriginatedOnDevice is false, such an item is
                    // left out. Every other additional item is added as is.
                    if (toolbarItem is MIVATIXToolbarItem && !string.IsNullOrWhiteSpace((toolbarItem as MIVATIXToolbarItem).ControlName) && (toolbarItem as MIVATIXToolbarItem).ControlName.Equals("btnSaveAndAdd"))
                    {
                        if (shell.ReadOnlyUnlessOriginatedOnDevice && shellBo.BusinessObject.OriginatedOnDevice)
                        {
                            if (shell.ShouldShowSaveAndAddButton)
                            {
                                page.ToolbarItems.Add(toolbarItem);
                            }
                        }
                    }
                    else
                    {
                        page.ToolbarItems.Add(toolbarItem);
                    }
                }
            }
        }

        public static void SaveShellBusinessObjects(this ITMAPageShell shell)
        {
            if (shell.BusinessObject != null)
            {
                shell.BusinessObject.SaveBusinessObject(true);
            }
            foreach (MIVATIXBusinessObject o in shell.AdditionalManagedObjects)
            {
                o.SaveBusinessObject(true);
            }
            // For a tabbed shell, each child page that is a container also has its object and
            // extra objects saved. Its BusinessObject is read directly, so each container tab must
            // have one.
            var tabbed = shell as MIVATIXTabbedPage;
            if (tabbed != null)
            {
                foreach (var child_page in tabbed.Children)
                {
                    ITMABusinessObjectContainer container = child_page as ITMABusinessObjectContainer;
                    if (container != null)
                    {
                        container.BusinessObject.SaveBusinessObject(true);
                        foreach (MIVATIXBusinessObject o in container.AdditionalManagedObjects)
                        {
                            o.SaveBusinessObject(true);
                        }
                    }
                }
            }
            if (!shell.PreventObjectStatePropagation)
            {
                //We may need to propagate the changes to the navigation stack beneath in case we're not popping back to that page
                PropagateStateChangesToNavigationHierarchy(shell);
            }
        }

        public static void SaveClickedDefault(ITMAPageShell shell)
        {
            // Local errors block the save only when the shell is a Page, because the alert and the
            // early return sit inside that check; otherwise saving goes ahead.
            if(shell.BusinessObject != null && shell.BusinessObject.HasLocalErrors)
            {
                if(shell as Page != null)
                {
                    ((Page)shell).DisplayAlert(MIVATIXUtility.ERROR_SAVING_TITLE, MIVATIXUtility.Translate("iPadSystemMessages/msgMissingRequiredData", "Missing required data. See Status for details."), MIVATIXUtility.OK_BUTTON_TITLE);
                    return;
                }
            }
            shell.SaveShellBusinessObjects();
            if (shell as Page != null)
            {
                ((Page)shell).Navigation.PopAsync();
            }
        }

        public static void PropagateStateChangesToNavigationHierarchy(ITMAPageShell shell)
        {
            var bo = shell.BusinessObject;
            if (bo == null) { return; }
            if (bo.SyncStatus == "0") { return; } //If there is no change, then we don't have to propagate any change up
            if (shell is Page)
            {
                // NavigationStack lists pages from the root up, so Reverse walks from the top
                // toward the root, starting with the shell itself.
                foreach (Page p in ((Page)shell).Navigation.NavigationStack.Reverse())
                {
                    var other_shell = p as ITMAPageShell;
                    if (other_shell != null)
                    {
                        var other_bo = other_shell.BusinessObject;
                        // Pages that share the same object are not re-marked, but their status is
                        // still refreshed.
                        if (other_bo != null && other_bo != bo)
                        {
                            if (!other_bo.InheritsStateFromChildren)
                            {
                                break; //One parent needs to not inherit, the parents' parent shouldn't inherit either
                            }
                            else
                            {
                                // Only an unchanged parent is moved from "0" to "2"; any other
                                // status is kept.
                                if (other_bo.SyncStatus == "0")
                                {
                                    other_bo.SyncStatus = "2";
                                }
                            }
                        }
                        // A non-inheriting parent breaks out before this refresh, so its status
                        // view and those below it are left alone.
                        if (other_shell.ObjectStatusView != null)
                        {
                            other_shell.ObjectStatusView.CheckStatus();
                        }
                    }
                }
            }

        }

        public static void CancelClickedDefault(ITMAPageShell shell)
        {
            ((Page)shell).Navigation.PopAsync();
        }

        public static void SendClickedDefault(ITMAPageShell shell)
        {
            // Send saves and leaves without the local-error check that Save performs.
            shell.SaveShellBusinessObjects();
            if (shell as Page != null)
            {
                ((Page)shell).Navigation.PopAsync();
            }
        }

        public static void DoneClickedDefault(ITMAPageShell shell)
        {
            if (shell as Page != null)
            {
                ((Page)shell).Navigation.PopAsync();
            }
        }

        public static void SaveAndAddClickedDefault(ITMAPageShell shell)
        {
            shell.SaveShellBusinessObjects();
            // The replacement is a new object of the current object's runtime type, so
            // BusinessObject must be non-null. ResetupFields then rebinds the page's fields to the
            // new object.
            MIVATIXBusinessObject bo = MIVATIXBusinessObject.CreateBusinessObject(shell.BusinessObject.GetType());
            shell.BusinessObject = bo;
            shell.ResetupFields();
        }
    }
}
