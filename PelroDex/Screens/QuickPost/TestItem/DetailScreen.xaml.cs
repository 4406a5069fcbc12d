/*
 * Keeps a work-order item link's charge fields (unit, unit cost, quantity, flat rate and account)
 * in step with the chosen item and with the chargeable and flat-rate checkboxes. Each event
 * handler reads the page's BusinessObject as a MIVATIXWorkOrderItemLink, writes to it, and then
 * routes into PopulateUsageFields, ClearUsageFields or HandleFlatRate. PopulateUsageFields uses
 * WolnkItemTypeId to pick the lookup whose selected object supplies the usage values. Every write
 * to the object is followed by ReloadControl on the affected controls, since the controls only
 * show the new values after a reload.
 */
using System;

using Xamarin.Forms;

using EvriDor.UI;
using EvriDor;

using PelroDex.UI;
using PelroDex.DataModel;

namespace PelroDex.Screens.QuickPost.TestItem
{
    public partial class DetailScreen : QuickPostTaskDetailPage
    {
        public DetailScreen()
        {
            // InitializeComponent creates the named controls, so it must run before woLookup and
            // tskLookup are handed to the base-class properties, or those properties would receive
            // null.
            InitializeComponent();

            WorkOrderLookup = woLookup;
            WorkOrderTaskLookup = tskLookup;

        }

        /// <summary>
        /// Repopulates usage fields when the item lookup now holds a value or a non-blank label,
        /// and clears them when it holds neither. Population also requires WolnkItemTypeId to be
        /// set and the lookup for that type to hold an object of the expected class.
        /// </summary>
        public void ItemLookupSelected(object o, EventArgs e)
        {
            MIVATIXWorkOrderItemLink j = this.BusinessObject as MIVATIXWorkOrderItemLink;

            MIVATIXTextFieldLookup lookup = o as MIVATIXTextFieldLookup;
            string label = (o as MIVATIXTextFieldLookup).SelectedLabel;

            // A null value with the label "Pump" still counts as a choice. A null value with a
            // blank label goes to ClearUsageFields.
            if (lookup.SelectedValue != null || !String.IsNullOrWhiteSpace(label))
            {
                if (j.WolnkItemTypeId.HasValue)
                {
                    switch (j.WolnkItemTypeId.Value)
                    {
                        // The check reads the type-specific lookup's SelectedObject, not the
                        // sender. If a label is typed but no object of the matching class is
                        // selected, nothing changes here.
                        case 0:
                            if (this.equipmentLookup.SelectedObject is MIVATIXEquipment)
                            {
                                this.PopulateUsageFields();
                            }
                            break;

                        case 1:
                            if (this.vehicleLookup.SelectedObject is MIVATIXVehicle)
                            {
                                this.PopulateUsageFields();
                            }
                            break;

                        case 2:
                            if (this.assetLookup.SelectedObject is MIVATIXAsset)
                            {
                                this.PopulateUsageFields();
                            }
                            break;

                        case 4:
                            if (this.toolLookup.SelectedObject is MIVATIXToolCrib)
                            {
                                this.PopulateUsageFields();
                            }
                            break;

                        case 5:
                            if (this.entityLookup.SelectedObject is MIVATIXEntity)
                            {
                                this.PopulateUsageFields();
                            }
                            break;

                        case 6:
                            if (this.biomedLookup.SelectedObject is TMACEEquipment)
                            {
                                this.PopulateUsageFields();
                            }
                            break;

                        case 300:
                            if (this.itEquipmentLookup.SelectedObject is TMAITEquipment)
                            {
                                this.PopulateUsageFields();
                            }
                            break;
                    }
                }
            }
            else
            {
                this.ClearUsageFields();
            }

        }

        /// <summary>
        /// Acts on the ExChargeable value already stored on the link, not on the event arguments.
        /// Charge type is reloaded in both branches.
        /// </summary>
        public void ChargeableSelected(object o, EventArgs e)
        {
            MIVATIXWorkOrderItemLink j = this.BusinessObject as MIVATIXWorkOrderItemLink;

            if (j.ExChargeable)
            {
                accountField.IsEnabled = true;

                // The flat-rate option is offered only once the link has an item type.
                if (j.WolnkItemTypeId.HasValue)
                {
                    flatRateCheckbox.IsEnabled = true;
                }
                else
                {
                    flatRateCheckbox.IsEnabled = false;
                }

                PopulateUsageFields();
            }
            else
            {
                // The account id is nulled and the field reloaded before it is disabled, so the
                // disabled field shows no stale account.
                j.ExCstId = null;
                accountField.ReloadControl();

                accountField.IsEnabled = false;

                ClearUsageFields();
            }

            chargeTypeLookup.ReloadControl();
        }

        /// <summary>
        /// Turns the flat rate into a one-unit charge. For example, a flat rate of 50 gives
        /// ExUnitCost 50 and ExQuantity 1, and quantity is locked. ExUnit is left unchanged, and
        /// callers check that UsageFlateRate is not null before calling.
        /// </summary>
        public void HandleFlatRate()
        {
            MIVATIXWorkOrderItemLink j = this.BusinessObject as MIVATIXWorkOrderItemLink;

            j.ExUnitCost = j.UsageFlateRate;
            j.ExQuantity = 1;

            quantityField.IsEnabled = false;
            quantityField.ReloadControl();
            unitCostField.ReloadControl();

        }

        /// <summary>
        /// With flat rate on and a rate cached, the rate is applied. Otherwise PopulateUsageFields
        /// restores the per-unit cost from the item and, for a chargeable link, re-enables
        /// quantity.
        /// </summary>
        public void FlatRateSelected(object o, EventArgs e)
        {
            MIVATIXWorkOrderItemLink j = this.BusinessObject as MIVATIXWorkOrderItemLink;

            if (j.UseFlatRate == true)
            {
                if (j.UsageFlateRate != null)
                {
                    this.HandleFlatRate();
                }
                else
                {
                    this.PopulateUsageFields();
                }
            }
            else
            {
                this.PopulateUsageFields();
            }
        }

        /// <summary>
        /// For the current item type, copies the selected item's id and usage values onto the link.
        /// Ex* charge fields are set only when chargeable. With no selection, the cached Usage*
        /// values are used instead. The method then sets which charge controls are enabled.
        /// </summary>
        public void PopulateUsageFields()
        {
            MIVATIXWorkOrderItemLink j = this.BusinessObject as MIVATIXWorkOrderItemLink;

            // A null WolnkItemTypeId matches none of these comparisons, so only the control-state
            // section below runs.
            if (j.WolnkItemTypeId == 0)
            {
                MIVATIXEquipment v = this.equipmentLookup.SelectedObject as MIVATIXEquipment;

                if (v != null)
                {
                    j.WolnkItemId = v.Id;

                    // The calibration date is filled only when empty, so an existing date is not
                    // overwritten. Only the equipment (0) and tool-crib (4) branches do this.
                    if (j.WolnkLastCalibrate == null)
                    {
                        j.WolnkLastCalibrate = v.FmLastCalibrationDate;
                        this.lastCalibrationDateField.ReloadControl();
                    }

                    if (j.ExChargeable == true)
                    {
                        j.ExUnit = v.UsageUnit;
                        j.ExUnitCost = v.UsageUnitCost;
                    }

                    // Usage values are cached whether or not the link is chargeable. Turning
                    // chargeable on later can then fill the Ex* fields from the else branch
                    // without a selected object.
                    j.UsageFlateRate = v.UsageFlatRate;
                    j.UsageUnit = v.UsageUnit;
                    j.UsageUnitCost = v.UsageUnitCost;
                }
                else
                {
                    // Without a selected object, the charge falls back to the usage values cached
                    // on the link by an earlier selection.
                    if (j.ExChargeable == true)
                    {
                        j.ExUnit = j.UsageUnit;
                        j.ExUnitCost = j.UsageUnitCost;
                    }
                }
            }
            else if (j.WolnkItemTypeId == 1)
            {
                MIVATIXVehicle v = this.vehicleLookup.SelectedObject as MIVATIXVehicle;

                if (v != null)
                {
                    j.WolnkItemId = v.Id;

                    if (j.ExChargeable == true)
                    {
                        j.ExUnit = v.UsageUnit;
                        j.ExUnitCost = v.UsageUnitCost;
                    }

                    j.UsageFlateRate = v.UsageFlatRate;
                    j.UsageUnit = v.UsageUnit;
                    j.UsageUnitCost = v.UsageUnitCost;
                }
                else
                {
                    if (j.ExChargeable == true)
                    {
                        j.ExUnit = j.UsageUnit;
                        j.ExUnitCost = j.UsageUnitCost;
                    }
                }
            }
            else if (j.WolnkItemTypeId == 2)
            {
                MIVATIXAsset v = this.assetLookup.SelectedObject as MIVATIXAsset;

                if (v != null)
                {
                    j.WolnkItemId = v.Id;

                    if (j.ExChargeable == true)
                    {
                        j.ExUnit = v.UsageUnit;
                        j.ExUnitCost = v.UsageUnitCost;
                    }

                    j.UsageFlateRate = v.UsageFlatRate;
                    j.UsageUnit = v.UsageUnit;
                    j.UsageUnitCost = v.UsageUnitCost;
                }
                else
                {
                    if (j.ExChargeable == true)
                    {
                        j.ExUnit = j.UsageUnit;
                        j.ExUnitCost = j.UsageUnitCost;
                    }
                }
            }
            else if (j.WolnkItemTypeId == 4)
            {
                MIVATIXToolCrib v = this.toolLookup.SelectedObject as MIVATIXToolCrib;

                if (v != null)
                {
                    j.WolnkItemId = v.Id;

                    if (j.WolnkLastCalibrate == null)
                    {
                        j.WolnkLastCalibrate = v.CrLastCalibration;
                        this.lastCalibrationDateField.ReloadControl();
                    }

                    if (j.ExChargeable == true)
                    {
                        j.ExUnit = v.UsageUnit;
                        j.ExUnitCost = v.UsageUnitCost;
                    }

                    j.UsageFlateRate = v.UsageFlatRate;
                    j.UsageUnit = v.UsageUnit;
                    j.UsageUnitCost = v.UsageUnitCost;
                }
                else
                {
                    if (j.ExChargeable == true)
                    {
                        j.ExUnit = j.UsageUnit;
                        j.ExUnitCost = j.UsageUnitCost;
                    }
                }
            }
            else if (j.WolnkItemTypeId == 5)
            {
                MIVATIXEntity v = this.entityLookup.SelectedObject as MIVATIXEntity;

                if (v != null)
                {
                    j.WolnkItemId = v.Id;

                    if (j.ExChargeable == true)
                    {
                        j.ExUnit = v.UsageUnit;
                        j.ExUnitCost = v.UsageUnitCost;
                    }

                    j.UsageFlateRate = v.UsageFlatRate;
                    j.UsageUnit = v.UsageUnit;
                    j.UsageUnitCost = v.UsageUnitCost;
                }
                else
                {
                    if (j.ExChargeable == true)
                    {
                        j.ExUnit = j.UsageUnit;
                        j.ExUnitCost = j.UsageUnitCost;
                    }
                }
            }
            else if (j.WolnkItemTypeId == 6)
            {
                TMACEEquipment v = this.biomedLookup.SelectedObject as TMACEEquipment;

                if (v != null)
                {
                    j.WolnkItemId = v.Id;

                    if (j.ExChargeable == true)
                    {
                        j.ExUnit = v.UsageUnit;
                        j.ExUnitCost = v.UsageUnitCost;
                    }

                    j.UsageFlateRate = v.UsageFlatRate;
                    j.UsageUnit = v.UsageUnit;
                    j.UsageUnitCost = v.UsageUnitCost;
                }
                else
                {
                    if (j.ExChargeable == true)
                    {
                        j.ExUnit = j.UsageUnit;
                        j.ExUnitCost = j.UsageUnitCost;
                    }
                }
            }
            else if (j.WolnkItemTypeId == 300)
            {
                TMAITEquipment v = this.itEquipmentLookup.SelectedObject as TMAITEquipment;

                if (v != null)
                {
                    j.WolnkItemId = v.Id;

                    if (j.ExChargeable == true)
                    {
                        j.ExUnit = v.UsageUnit;
                        j.ExUnitCost = v.UsageUnitCost;
                    }

                    j.UsageFlateRate = v.UsageFlatRate;
                    j.UsageUnit = v.UsageUnit;
                    j.UsageUnitCost = v.UsageUnitCost;
                }
                else
                {
                    if (j.ExChargeable == true)
                    {
                        j.ExUnit = j.UsageUnit;
                        j.ExUnitCost = j.UsageUnitCost;
                    }
                }
            }


            chargeableCheckbox.ReloadControl();

            // Example: chargeable, flat rate ticked and a cached rate of 25 gives unit cost 25,
            // quantity 1 and quantity locked. If the rate were null, quantity stays editable at
            // the per-unit cost.
            if (j.ExChargeable == true)
            {
                this.flatRateCheckbox.IsEnabled = true;

                if (j.UseFlatRate == true && j.UsageFlateRate != null)
                {
                    this.HandleFlatRate();
                }
                else
                {
                    quantityField.IsEnabled = true;
                    quantityField.ReloadControl();
                }
            }
            else
            {
                // When not chargeable, quantity and flat rate are locked, but the Ex* values
                // already on the link are left as they are.
                quantityField.IsEnabled = false;
                flatRateCheckbox.IsEnabled = false;
            }

            // Reloads run after all writes so each control shows the final values.
            unitField.ReloadControl();
            unitCostField.ReloadControl();
            flatRateCheckbox.ReloadControl();
            chargeableCheckbox.ReloadControl();

        }

        /// <summary>
        /// Always empties the Ex* charge fields. The cached Usage* values are dropped only when no
        /// item id is linked, so a still-linked item keeps its rates. Chargeable and flat rate are
        /// reset and both checkboxes disabled.
        /// </summary>
        public void ClearUsageFields()
        {
            MIVATIXWorkOrderItemLink j = this.BusinessObject as MIVATIXWorkOrderItemLink;

            j.ExQuantity = null;
            j.ExUnit = null;
            j.ExUnitCost = null;

            if (j.WolnkItemId == null)
            {
                j.UsageFlateRate = null;
                j.UsageUnit = null;
                j.UsageUnitCost = null;
            }

            j.ExChargeable = false;
            j.UseFlatRate = false;
            chargeableCheckbox.IsEnabled = false;
            flatRateCheckbox.IsEnabled = false;
            // This clears CstCode, while unticking chargeable clears ExCstId. The account field
            // reload below refreshes the display after either.
            j.CstCode = null;

            quantityField.ReloadControl();
            unitField.ReloadControl();
            unitCostField.ReloadControl();
            chargeableCheckbox.ReloadControl();
            flatRateCheckbox.ReloadControl();
            accountField.ReloadControl();
        }

        /// <summary>
        /// A new item type invalidates the previous item, so its id, number and description are
        /// nulled. Each child lookup is reloaded so it drops its old selection.
        /// </summary>
        public void ItemStaticLookupChanged(object o, EventArgs e)
        {
            MIVATIXWorkOrderItemLink j = this.BusinessObject as MIVATIXWorkOrderItemLink;

            j.WolnkItemId = null;
            j.WolnkItemNumber = null;
            j.WolnkItemDescription = null;

            WolnkItemDescriptionField.ReloadControl();

            foreach (MIVATIXLookupEntry entry in this.itemTypeStaticLookup.Entries)
            {
                // Entries whose child control is not an ITMADataControl are skipped.
                ITMADataControl dataControl = entry.ChildControl as ITMADataControl;
                if (dataControl != null)
                {
                    dataControl.ReloadControl();
                }
            }

            // Because WolnkItemId was nulled above, this call also drops the cached Usage* values.
            // Running it before the nulling would keep the old item's rates.
            this.ClearUsageFields();

        }

        /// <summary>
        /// Acts only when the item-code lookup has been emptied, and does nothing when a code is
        /// chosen. WolnkItemId is not nulled here, so ClearUsageFields keeps the cached usage
        /// values for any item still linked.
        /// </summary>
        public void ItemCodeSelected(object o, EventArgs e)
        {
            MIVATIXTextFieldLookup lookup = o as MIVATIXTextFieldLookup;

            if (lookup != null)
            {
                if (lookup.HasSomeValue == false)
                {
                    MIVATIXWorkOrderItemLink j = this.BusinessObject as MIVATIXWorkOrderItemLink;
                    j.WolnkItemDescription = null;
                    WolnkItemDescriptionField.ReloadControl();
                    this.ClearUsageFields();
                }
            }
        }
    }
}
