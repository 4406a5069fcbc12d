/*
 * Shows a work order task's detail tabs, hiding some depending on the task's data. The constructor
 * records the tabs declared in XAML. Each time a business object is assigned, the tabs are
 * re-evaluated for that task by the static routine, which decides visibility one tab at a time.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor.UI;
using PelroDex.DataModel;


namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
    public partial class DetailScreen : MIVATIXTabbedPage
    {
        /// <summary>
        /// Tab list fixed at construction; every re-evaluation walks this list, not the current
        /// Children.
        /// </summary>
        private List<MIVATIXContentPage> all_tabs;

        public DetailScreen()
        {
            InitializeComponent();

            // Built right after InitializeComponent, while Children still holds every tab declared
            // in XAML. Pages that aren't MIVATIXContentPage are left out and never shown or
            // hidden here.
            List<MIVATIXContentPage> l = new List<MIVATIXContentPage>();
            foreach(Page pg in Children)
            {
                MIVATIXContentPage cnt = pg as MIVATIXContentPage;
                if(cnt != null)
                {
                    l.Add(cnt);
                }
            }
            all_tabs = l;
        }

        public override void AfterBusinessObjectAssignment()
        {
            base.AfterBusinessObjectAssignment();
            // Runs after the base assignment, so visibility reflects the newly assigned task.
            ResetupTabs();
        }

        public void ResetupTabs()
        {
            ResetupTabsForTask(this, BusinessObject as MIVATIXWorkOrderTask, all_tabs);
        }

        public static void ResetupTabsForTask(MIVATIXTabbedPage pg, MIVATIXWorkOrderTask tsk, List<MIVATIXContentPage> tabs)
        {
            foreach(MIVATIXContentPage cnt in tabs)
            {
                TaskSheetTab task_sheet = cnt as TaskSheetTab;
                if (task_sheet != null)
                {
                    // Shown only when FoPMTaskSheet has non-whitespace text; null, "" or "  "
                    // hides it.
                    pg.EnsureTabShown(task_sheet, !string.IsNullOrWhiteSpace(tsk.FoPMTaskSheet));
                    continue;
                }

                ChecklistTab checklist = cnt as ChecklistTab;
                if (checklist != null)
                {
                    // A null JobLibrary or Checks makes the lifted comparison false, hiding the
                    // tab; one or more checks shows it.
                    pg.EnsureTabShown(checklist, tsk.JobLibrary?.Checks?.Count > 0);
                    continue;
                }

                else
                {
                    // Tabs of any other type are always shown.
                    pg.EnsureTabShown(cnt, true);
                }

            }
        }

    }





}
