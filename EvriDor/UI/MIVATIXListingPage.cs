/*
 * Hosts a listing view inside a detail page and ties it to the page's life cycle and toolbar. The
 * listing is found either as the page's interior content or as a child of a stack layout there.
 * Reloading is suppressed during the one-time initialization, the listing is reloaded each time
 * the page appears, and the item the listing pushes is remembered in PushedBusinessObject.
 * SetupShellNavigation builds the toolbar from the listing's flags, the edit mode and the screen
 * name.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using EvriDor.DataModel;

namespace EvriDor.UI
{
	public class MIVATIXListingPage: MIVATIXDetailPage
	{
        /// <summary>
        /// Returns the interior content if it is the listing, else the first listing among a stack
        /// layout's direct children, else null; nested layouts are not searched.
        /// </summary>
        public virtual MIVATIXListingView ListingView
        {
            get
            {
                if (this.InteriorContent is MIVATIXListingView)
                {
                    return this.InteriorContent as MIVATIXListingView;
                }
                else if (this.InteriorContent is StackLayout)
                {
                    var stack = this.InteriorContent as StackLayout;
                    foreach (View subview in stack.Children)
                    {
                        if (subview is MIVATIXListingView)
                        {
                            return subview as MIVATIXListingView;
                        }
                    }
                    return null;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Set from the tap that made the listing push an object; null when the tapped item is not
        /// a business object.
        /// </summary>
        protected MIVATIXBusinessObject PushedBusinessObject { get; set; }

        public MIVATIXListingPage()
		{
            this.Appearing += MIVATIXListingPage_Appearing;
		}

        protected override void PageInitialization()
        {
            // the listing's reload data capability should begin disabled; otherwise in the
            // one-time-only setup/configuration, reload data is triggered multiple times
            this.ListingView.SuppressReloadData = true;
            base.PageInitialization();
            this.ListingView.SuppressReloadData = false;
        }

        /// <summary>
        /// Called the first time the page appears - track which business object gets pushed from the listing
        /// </summary> 
        public override void PageWillAppearFirstTime()
        {
            base.PageWillAppearFirstTime();
            // Subscribed only on the first appearance, so later appearances do not add more
            // handlers.
            this.ListingView.ObjectPushed += ((object o, EventArgs e) =>
            {
                if (e is ItemTappedEventArgs)
                {
                    this.PushedBusinessObject = (e as ItemTappedEventArgs).Item as MIVATIXBusinessObject;
                }
            });
        }

        /// <summary>
        /// Runs on every appearance, so returning from a pushed page reloads the listing before it
        /// is told a push may have ended.
        /// </summary>
        void MIVATIXListingPage_Appearing(object sender, EventArgs e)
        {
            this.ListingView.ReloadData();
            this.ListingView.DidPossiblyReturnFromPush(); 
        }

        public override void SetupShellNavigation()
        {
            var shell = this;
            // The iPadDataManager screen keeps its existing toolbar items and gets the new ones
            // appended; every other screen starts from an empty toolbar.
            if (ScreenName != "iPadDataManager")
            {
                shell.ToolbarItems.Clear();
            }
            // Done, Clear and Configure go into the secondary toolbar order; Clear is never added
            // on the iPadDataManager screen.
            if (this.ListingView.ShouldShowDoneButton)
            {
                var doneView = new ToolbarItem();
                doneView.Text = MIVATIXUtility.DONE_BUTTON_TITLE;
                // The command passes the toolbar item itself as sender.
                doneView.Command = new Command(() => { SaveClicked(doneView, EventArgs.Empty); });
                doneView.Order = ToolbarItemOrder.Secondary;
                shell.ToolbarItems.Add(doneView);
            }
            if (this.ListingView.ShouldShowClearButton && ScreenName != "iPadDataManager")
            {
                var clearView = new ToolbarItem();
                clearView.Text = MIVATIXUtility.Translate("iPadSystemButtons", "btnClear", "Clear");
                clearView.Command = new Command(() =>
                {
                    this.ListingView.ClearButtonClicked(clearView, EventArgs.Empty);
                });

                clearView.Order = ToolbarItemOrder.Secondary;
                shell.ToolbarItems.Add(clearView);
            }
            if (this.ListingView.ShouldShowConfigureButton)
            {
                var configView = new ToolbarItem();
                configView.Text = MIVATIXUtility.Translate("iPadSystemButtons", "btnConfigure", "Configure");
                configView.Command = new Command(() =>
                {
                    this.ListingView.ConfigureButtonClicked(this, EventArgs.Empty);
                });
                configView.Order = ToolbarItemOrder.Secondary;
                shell.ToolbarItems.Add(configView);
            }
            // The add button appears only when the listing allows new items, the page is in edit
            // mode and IsMGo is set; its Clicked event calls the listing's handler directly.
            if ((this.ListingView.CanAddNew) && (this.IsEditMode) && (MIVATIXUtility.IsMGo))
            {
                var addItem = new ToolbarItem();
                addItem.IconImageSource = "add_white.png";
                addItem.Clicked += this.ListingView.NewButtonClicked;
                addItem.Order = ToolbarItemOrder.Primary;
                shell.ToolbarItems.Add(addItem);
            }
            // Extra items are appended after the built-in ones.
            if (shell.AdditionalToolbarItems != null)
            {
                foreach (var additional in shell.AdditionalToolbarItems)
                {
                    shell.ToolbarItems.Add(additional);
                }
            }

            // Raised once the toolbar is complete.
            this.AfterShellSetupCompletedEventInvoke();
        }
    }
}
