/*
 * Extension methods that give focusable controls a shared keyboard toolbar and next/done
 * navigation. On focus, when IsMGo holds, AfterFocusActions waits briefly, claims the containing
 * page's toolbar slot and fades the toolbar in. Unfocus, Close and Done give the slot back through
 * ReleaseToolbar. PerformNextActionDefault moves focus to an explicit Next element, or, without
 * one, to the next usable control that the container manages in edit mode.
 */
using Xamarin.Forms;
using System.Collections.Generic;
using EvriDor.DataModel;
using System.Threading.Tasks;

namespace EvriDor.UI
{
    public static class MIVATIXFocusableControlUtil
    {
        public static bool IsFullyVisible(this ITMAFocusableControl ctrl)
        {
            // Controls that are not visual elements count as not visible, so next-focus cycling
            // skips them.
            if (!(ctrl is VisualElement))
            {
                return false;
            }
            return MIVATIXUtility.IsFullyVisible((VisualElement)ctrl);
        }
        public static View GenerateStandardFocusToolbar(this ITMAFocusableControl ctrl, List<View> toolbar_items)
        {
            StackLayout toolbar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = MIVATIXWidgetColorPalette.EDITOR_TOOLBAR_COLOR,
                Padding = new Thickness(5, 5, 5, 5)
            };
            foreach (View v in toolbar_items)
            {
                toolbar.Children.Add(v);
            }
            // The Close button always goes after the caller's items, at the end of the row.
            toolbar.Children.Add(ctrl.GetFocusToolbarCloseButton());
            if (ctrl is ITMADataControl)
            {
                // A data control's toolbar is wrapped in a business-object view bound to the same
                // container and object, and that view is initialized. The toolbar's data-control
                // setup then runs against the control's own object.
                MIVATIXBusinessObjectView boview = new MIVATIXBusinessObjectView();
                boview.Content = toolbar;
                if (ctrl.BusinessObjectContainer != null)
                {
                    boview.BusinessObjectContainer = ctrl.BusinessObjectContainer;
                    boview.BusinessObject = ctrl.BusinessObjectContainer.BusinessObject;
                }
                boview.DataControlInit();
                return boview;
            }
            return toolbar;
        }
        public static View GetFocusToolbarCloseButton(this ITMAFocusableControl ctrl)
        {
            Button rButton = new Button { Text = "Close", HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.Transparent, TextColor = Color.White, Padding = new Thickness(0, 0, 0, 4), HeightRequest = 35 };
            rButton.Clicked += (s, e) =>
            {
                VisualElement element = ctrl as VisualElement;
                MIVATIXContentPage tmap = (element == null ? null : MIVATIXUtility.FindContainingPage(element)) as MIVATIXContentPage;
                if (tmap != null)
                {
                    // Close releases the slot with true, while AfterUnfocusActions releases it
                    // with false.
                    tmap.ReleaseToolbar(true);
                }
                ctrl.UnfocusEvriDor();
            };

            ContentView v = new ContentView();
            v.HorizontalOptions = LayoutOptions.EndAndExpand;
            v.Content = rButton;
            return v;
        }
        public static void AfterFocusActions(this ITMAFocusableControl ctrl, View toolbar = null)
        {
            if (MIVATIXUtility.IsMGo)
            {
                VisualElement element = ctrl as VisualElement;
                MIVATIXContentPage cp = (element == null ? null : MIVATIXUtility.FindContainingPage(element)) as MIVATIXContentPage;
                if (cp != null)
                {
                    // The background task exists only to wait; the UI changes are sent back to the
                    // main thread.
                    Task.Run(async () =>
                    {
                        await Task.Delay(300); //We need to wait for the keyboard to show up first so the toolbar shows up at the right height
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // When TakeToolbar returns null, nothing is shown. A toolbar that was
                            // not passed in is built only once a slot exists.
                            ContentView v = cp.TakeToolbar(ctrl);
                            if (v != null)
                            {
                                if (toolbar == null)
                                {
                                    toolbar = ctrl.GetFocusToolbar();
                                }
                                MIVATIXEntry entry = ctrl as MIVATIXEntry;
                                if (entry != null && !entry.ShouldShowKeyboardToolbar)
                                {
                                    //We don't show the toolbar if this entry says otherwise (but we still reserve space for it on screen)
                                    v.IsVisible = false;
                                }
                                else
                                {
                                    // The toolbar starts transparent and fades to full opacity
                                    // over 150 ms.
                                    toolbar.Opacity = 0;
                                    v.Content = toolbar;
                                    toolbar.FadeTo(1, 150);
                                }
                            }
                        });
                    }
                    );
                }
            }
        }
        public static void AfterUnfocusActions(this ITMAFocusableControl ctrl)
        {
            if (MIVATIXUtility.IsMGo)
            {
                VisualElement element = ctrl as VisualElement;
                MIVATIXContentPage cp = (element == null ? null : MIVATIXUtility.FindContainingPage(element)) as MIVATIXContentPage;
                if (cp != null)
                {
                    cp.ReleaseToolbar(false);
                }
            }
        }
        public static void PerformNextActionDefault(this ITMAFocusableControl ctrl)
        {
            if (ctrl.Next == null)
            {
                // Without an explicit Next, focus cycles through the container's edit-mode
                // controls, starting just after this one and wrapping round.
                IList<ITMADataControl> editorControls = ctrl.BusinessObjectContainer?.EditModeManagedControls;
                int? currentIndex = editorControls?.IndexOf(ctrl);
                // A null container or list leaves currentIndex null, and nothing happens. A
                // control missing from the list gets -1, so the scan starts at index 0.
                if (currentIndex != null)
                {
                    int index = (int)currentIndex;
                    for (int i = 0; i < editorControls.Count; i++)
                    {
                        // Example with 5 controls and this one at index 3: the order tried is 4,
                        // 0, 1, 2 and finally 3 itself.
                        int counter = (i + index + 1) % editorControls.Count;
                        ITMAFocusableControl ctrlToFocus = editorControls[counter] as ITMAFocusableControl;
                        // The first candidate that is focusable, fully visible and enabled, and
                        // that accepts focus, ends the scan. If none qualifies, nothing further is
                        // done.
                        if (ctrlToFocus != null && ctrlToFocus.IsFullyVisible() && ctrlToFocus.IsEnabledEvriDor && ctrlToFocus.FocusEvriDor())
                        {
                            break;
                        }
                    }
                }

            }
            else
            {
                // An explicit Next gets the project's own focus call when it supports one, and the
                // standard Xamarin.Forms Focus otherwise.
                if (ctrl.Next is ITMAFocusableControl)
                {
                    ((ITMAFocusableControl)ctrl.Next).FocusEvriDor();
                }
                else
                {
                    ctrl.Next.Focus();
                }
            }
        }
        public static void PerformDoneActionDefault(this ITMAFocusableControl ctrl)
        {
            VisualElement element = ctrl as VisualElement;
            // Done releases the page toolbar with true and then unfocuses, the same steps as the
            // Close button.
            MIVATIXContentPage tmap = (element == null ? null : MIVATIXUtility.FindContainingPage(element)) as MIVATIXContentPage;
            if (tmap != null)
            {
                tmap.ReleaseToolbar(true);
            }
            ctrl.UnfocusEvriDor();
        }
    }
}
