/*
 * Abstract base for quick-post detail pages whose business object is a work-order labor, part,
 * charge or item-link record. Subclasses supply the lookup controls, and the Active properties
 * read the objects currently selected in them. PopulateDefaultValues, shaped as an event handler,
 * first picks a task from the selected work order when none is chosen, then fills account, shift,
 * position and trade from the selected technician. LoadDefaultFromTech fills only fields that are
 * still empty, while LoadDefaultTradeFromTask pushes trade, account and shift for labor whether or
 * not they are already set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using PelroDex.DataModel;
using EvriDor.UI;
using EvriDor;

namespace PelroDex.UI
{
    public abstract class QuickPostTaskDetailPage : MIVATIXDetailPage
    {
        public virtual MIVATIXTextFieldLookup WorkOrderLookup { get; set; }
        public virtual MIVATIXTextFieldLookup WorkOrderTaskLookup { get; set; }
        public virtual MIVATIXTextFieldLookup TimeTypeLookup { get; set; }
        public virtual MIVATIXTextFieldLookup TechLookup { get; set; }
        public virtual MIVATIXTextFieldLookup TradeLookup { get; set; }
        public virtual MIVATIXTextFieldLookup ShiftLookup { get; set; }
        public virtual MIVATIXTextFieldLookup AccountLookup { get; set; }
        public virtual MIVATIXStackLayout StackLayout { get; set; }

        public MIVATIXWorkOrder ActiveWorkOrder
        {
            get
            {
                // Null when the lookup is absent or its selection is not a work order.
                return WorkOrderLookup?.SelectedObject as MIVATIXWorkOrder; 
            }
        }

        public MIVATIXWorkOrderTask ActiveWorkOrderTask
        {
            get
            {
                return WorkOrderTaskLookup?.SelectedObject as MIVATIXWorkOrderTask;
            }
        }

        public MIVATIXPersonnel ActiveTech
        {
            get
            {
                return TechLookup.SelectedObject as MIVATIXPersonnel;
            }
        }

        public void PopulateDefaultValues(object o, EventArgs e)
        {
            // Task defaulting runs only while no task is chosen but a work order is; the tech
            // defaults below run on every call.
            if (ActiveWorkOrderTask == null && ActiveWorkOrder != null)
            {
                LoadDefaultTaskFromWO();
            }
            LoadDefaultFromTech();
        }

        public void LoadDefaultFromTech()
        {
            if (TechLookup == null)
            {
                return;
            }
            if (!(TechLookup.SelectedObject is MIVATIXPersonnel tech))
            {
                return;
            }
            // Only one record type matches: labor gets account, shift, position and trade, while
            // the other three get account only.
            if (BusinessObject is MIVATIXWorkOrderLabor labor)
            {
                // Each default applies only when the record's own field is empty and the tech has
                // a value, so choices already made are kept.
                if (!labor.FworCstId.HasValue && tech.WkCstId.HasValue)
                {
                    labor.FworCstId = tech.WkCstId;
                    labor.CstCode = tech.CstCode;
                    // The account id is written onto the record directly, so the lookup is
                    // reloaded to show it.
                    AccountLookup.ReloadControl();
                }
                if (!labor.FworShftId.HasValue && tech.WkShftId.HasValue)
                {
                    labor.FworShftId = tech.WkShftId;
                    // Shift is also pushed into ShiftLookup so the control shows the new value.
                    ShiftLookup.ExternalChangeValueToObject(this, tech.WkShftId);
                }
                // Position has no control on this page and is set only when the server API version
                // check passes.
                if (MIVATIXUtility.ApiVersionAtLeast("1.5.45"))
                {
                    if (!labor.FworPosId.HasValue && tech.DefaultPositionId.HasValue)
                    {
                        labor.FworPosId = tech.DefaultPositionId;
                    }
                }
                //if nothing has been set the user didn't customize this field before selecting a tech
                //because of how this particular selection behaves, we can also tell if a user has pressed the "blank" button they're allowed to choose
                if (TradeLookup.SelectedObject == null)
                {
                    // When that API version check passes, the tech's own default trade is taken
                    // first and written onto the record directly.
                    if (MIVATIXUtility.ApiVersionAtLeast("5.1.45"))
                    {
                        if (tech.DefaultTradeId.HasValue)
                        {

                            labor.FworFtrId = tech.DefaultTradeId;
                            labor.FtrDescription = tech.DefaultTradeDescription;
                        }
                    }
                    // Otherwise trade comes from the tech's trade links: a sole link is used
                    // whatever its flag, else the first preferred one. Links [A, B preferred] give
                    // B; several links with none preferred set nothing.
                    if (!labor.FworFtrId.HasValue)
                    {
                        List<MIVATIXPersonnelTradeLink> links = tech.PersonnelTradeLinks;
                        foreach (MIVATIXPersonnelTradeLink link in links)
                        {
                            if (links.Count == 1)
                            {
                                TradeLookup.ExternalChangeValueToObject(this, link.WkftrFtrId);
                                break;
                            }
                            if (link.WkftrPreferred)
                            {
                                TradeLookup.ExternalChangeValueToObject(this, link.WkftrFtrId);
                                break;
                            }
                        }
                    }
                }
            }
            else if (BusinessObject is MIVATIXWorkOrderPart part)
            {
                if (!part.FCstId.HasValue && tech.WkCstId.HasValue)
                {
                    part.FCstId = tech.WkCstId;
                    part.CstCode = tech.CstCode;
                    AccountLookup.ReloadControl();
                }
            }
            else if (BusinessObject is MIVATIXWorkOrderCharge charge)
            {
                if (!charge.ExCstId.HasValue && tech.WkCstId.HasValue)
                {
                    charge.ExCstId = tech.WkCstId;
                    charge.CstCode = tech.CstCode;
                    AccountLookup.ReloadControl();
                }
            }
            else if (BusinessObject is MIVATIXWorkOrderItemLink expense)
            {
                if (!expense.ExCstId.HasValue && tech.WkCstId.HasValue)
                {
                    expense.ExCstId = tech.WkCstId;
                    expense.CstCode = tech.CstCode;
                    AccountLookup.ReloadControl();
                }
            }
        }

        public void LoadDefaultTradeFromTask()
        {
            // Charges and item links are skipped; of the remaining types only labor receives the
            // defaults below.
            if (BusinessObject is MIVATIXWorkOrderCharge || BusinessObject is MIVATIXWorkOrderItemLink)
            {
                return;
            }
            MIVATIXWorkOrder wo = ActiveWorkOrder;
            MIVATIXWorkOrderTask task = ActiveWorkOrderTask;
            MIVATIXPersonnel tech = ActiveTech;

            if (task != null && tech != null)
            {
                if (BusinessObject is MIVATIXWorkOrderLabor labor)
                {
                    // Unlike LoadDefaultFromTech, these values are pushed whether or not the
                    // record already had them, and each lookup is reloaded after the change.
                    MIVATIXTrade t_default = task.GetDefaultTradeForTech(tech);
                    if (t_default != null)
                    {
                        TradeLookup.ExternalChangeValueToObject(this, t_default.Id);
                        TradeLookup.ReloadControl();
                    }
                    if (tech.WkCstId != 0)
                    {
                        AccountLookup.ExternalChangeValueToObject(this, tech.WkCstId);
                        AccountLookup.ReloadControl();
                    }
                    if (tech.WkShftId != 0)
                    {
                        ShiftLookup.ExternalChangeValueToObject(this, tech.WkShftId);
                        ShiftLookup.ReloadControl();
                    }
                    if (MIVATIXUtility.ApiVersionAtLeast("5.1.45"))
                    {
                        if (!labor.FworPosId.HasValue && tech.DefaultPositionId.HasValue)
                        {
                            labor.FworPosId = tech.DefaultPositionId;
                        }
                    }
                    // Time type is filled only when the lookup has no value, taken from the work
                    // order's repair center.
                    if (TimeTypeLookup.SelectedValue == null)
                    {
                        TimeTypeLookup.ExternalChangeValueToObject(this, wo.RepairCenter?.RcTiId);
                        TimeTypeLookup.ReloadControl();
                    }
                }
            }
            // ToString is compared with a screen type name, so the whole layout is disabled only
            // on that labor screen and only for labor that did not originate on the device.
            if (BusinessObject is MIVATIXWorkOrderLabor qpLabor &&
                !qpLabor.OriginatedOnDevice && ToString() == "PelroDex.Screens.QuickPost.Labor.DetailScreen")
            {
                StackLayout.IsEnabled = false;
            }

        }

        public void LoadDefaultTaskFromWO()
        {
            // Returns only when both lookups are missing; with just one of them present, the code
            // below still runs.
            if (WorkOrderLookup == null && WorkOrderTaskLookup == null)
            {
                return;
            }
            MIVATIXWorkOrderTask task = ActiveWorkOrderTask;
            if (task == null)
            {
                MIVATIXWorkOrder wo = ActiveWorkOrder;
                if (wo != null)
                {
                    List<MIVATIXWorkOrderTask> tasks = wo.WorkOrderTasks;

                    // Work orders with a negative id keep all their tasks, while others count only
                    // postable ones. In both branches a task is chosen only when exactly one
                    // remains, and its id is passed as a string.
                    if (wo.Id < 0)
                    {
                        if (tasks.Count == 1)
                        {
                            //v4 only lets you create a wo with 1 task, so we can select that automatically
                            task = tasks.Last();
                            WorkOrderTaskLookup.ExternalChangeValueToObject(this, task.Id.ToString());
                        }
                    }
                    else
                    {
                        tasks = tasks.Where(t => t.IsPostable).ToList();
                        if (tasks.Count == 1)
                        {
                            task = tasks.Last();
                            WorkOrderTaskLookup.ExternalChangeValueToObject(this, task.Id.ToString());
                        }
                    }

                    // Time type is set from the repair center even when no task could be chosen.
                    if (TimeTypeLookup != null)
                    {
                        MIVATIXRepairCenter rc = wo.RepairCenter;
                        // A work order without a repair center passes no time type.
                        TimeTypeLookup.ExternalChangeValueToObject(this, rc?.RcTiId);
                        TimeTypeLookup.ReloadControl();
                    }

                }
            }
            // Reloaded at the end whether or not a task was picked, so the control reflects any
            // change made above.
            WorkOrderTaskLookup.ReloadControl();
            
        }
    }
}
