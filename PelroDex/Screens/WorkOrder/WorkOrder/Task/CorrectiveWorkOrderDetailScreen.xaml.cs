using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
	public partial class CorrectiveWorkOrderDetailScreen : MIVATIXDetailPage
	{
		/// <summary>
		/// When this technician preference has IntValue 1, a task must carry a trade. A missing
		/// preference imposes no requirement.
		/// </summary>
		const long ForceTradesPreferenceId = 1165L;

		/// <summary>
		/// These codes are matched against WoItemTypeId. 7 has no constant, and 300 falls in the
		/// "above Location" range that PullLocationInfo searches by tag.
		/// </summary>
		const long ItemTypeEquipment = 0L;
		const long ItemTypeVehicle = 1L;
		const long ItemTypeAsset = 2L;
		const long ItemTypeGroup = 3L;
		const long ItemTypeToolCrib = 4L;
		const long ItemTypeEntity = 5L;
		const long ItemTypeCEEquipment = 6L;
		const long ItemTypeFloor = 8L;
		const long ItemTypeBuilding = 9L;
		const long ItemTypeLocation = 10L;
		const long ItemTypeITEquipment = 300L;

		public override void SaveClicked(object o, EventArgs evtargs)
		{
			// An empty alert string means every save rule passed.
			if (GetAlertString().Equals(""))
			{
				// A trade row with no trade chosen is left out of the save rather than stored
				// empty.
				if (!WorkOrderTaskTrade.WotradeFtrId.HasValue)
					AdditionalManagedObjects.Remove(WorkOrderTaskTrade);
				// The work order is saved ahead of the base handler.
				WorkOrder.SaveBusinessObject(true);
				base.SaveClicked(o, evtargs);
			}
            else
                ShowNotSavableAlert();
		}

        /// <summary>
        /// The rules are checked in order, and the first failure's message is returned. The
        /// location rule needs a facility, floor, building or unit id, or a non-blank tag number.
        /// </summary>
        string GetAlertString()
        {
            MIVATIXWorkOrder wo = WorkOrder;
            if (!wo.WoFdId.HasValue && !wo.WoFfId.HasValue && !wo.WoFbId.HasValue && !wo.WoFuId.HasValue && string.IsNullOrWhiteSpace(wo.WoTagNumber))
                return MIVATIXUtility.Translate("iPadSystemMessages/msgLocationTagRequired", "Location or Tag is required");

            // When the work order has local errors, only transient errors block the save. Without
            // any, the task and trade checks below are not run.
            if (wo.HasLocalErrors)
            {
                if (wo.GetTransientErrors().Count() >= 1)
                    return MIVATIXUtility.Translate("iPadSystemMessages/msgMissingRequiredData", "Missing required data. See status for details.");
            }
            else
            {
                // The task checks apply only when there is exactly one task. With zero or several
                // tasks, nothing here blocks the save.
                if (wo.WorkOrderTasks.Count() == 1 && !wo.WorkOrderTasks[0].WotaskFoId.HasValue)
                    return MIVATIXUtility.Translate("iPadSystemMessages/msgConvertWOTaskRequired", "Cannot save a work order without a task");
                if (wo.WorkOrderTasks.Count() == 1 && wo.WorkOrderTasks[0].WotaskFoId.HasValue)
                {
                    var wot = wo.WorkOrderTasks[0];
                    if (wot.TaskTrades.Count() >= 1)
                    {
                        // Only the first trade of the task is checked.
                        if (!wot.TaskTrades[0].WotradeFtrId.HasValue)
                        {
                            var ptrade = MIVATIXTechnicianPref.GetPreferenceById(ForceTradesPreferenceId);
                            if (ptrade?.IntValue == 1)
                                return MIVATIXUtility.Translate("iPadSystemMessages/msgConvertWOTaskTradeRequired", "Cannot save a work order without a trade");
                        }
                    }
                    else
                    {
                        var ptrade = MIVATIXTechnicianPref.GetPreferenceById(ForceTradesPreferenceId);
                        if (ptrade?.IntValue == 1)
                            return MIVATIXUtility.Translate("iPadSystemMessages/msgConvertWOTaskTradeRequired", "Cannot save a work order without a trade");
                    }
                }
            }
            return "";
        }

        void ShowNotSavableAlert()
        {
            // The rules are evaluated again to get the message to show.
            DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/msgErrorSaving", "Error Saving"), GetAlertString(), MIVATIXUtility.OK_BUTTON_TITLE);
        }

		public CorrectiveWorkOrderDetailScreen()
		{
			InitializeComponent();
        }

        /// <summary>
        /// Prepares a new work order around the given task. It gives the order a temporary number,
        /// links the task, and adds a trade row taken from the job library.
        /// </summary>
        public void InitializeFromCorrectiveTask(MIVATIXWorkOrderTask correctiveTsk)
		{
			MIVATIXWorkOrder wo = WorkOrder;
			wo.AutogenerateTemporaryWONumber();
			wo.SkipTaskCheck = true;
			MIVATIXWorkOrderTask wot = correctiveTsk;
			taskBOV.BusinessObject = wot;
			wot.WoNumber = wo.WoNumber;
            wot.CurrentWorkOrder = wo;
			wot.WotaskWoId = wo.Id;
			wot.WotaskFoId = correctiveTsk.WotaskFoId;
            wot.FoDescription = correctiveTsk.JobLibrary?.FoDescription;
			AdditionalManagedObjects.Add(wot);
			// Counted in wo.WorkOrderTasks before it is saved, so the task check on save sees it.
			wo.AddToHMTemps("WotaskWoId", wot);

			MIVATIXWorkOrderTaskTrade wott = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderTaskTrade>();
			wott.WotradeWotaskId = wot.Id;
			// The trade defaults to the job library's trade. If that is null, SaveClicked drops
			// the trade row.
			wott.WotradeFtrId = wot.JobLibrary?.FoFtrID;
			tradeBOV.BusinessObject = wott;
			AdditionalManagedObjects.Add(wott);

            // Not awaited: location fields may be filled in after this method returns.
            PullLocationInfo(wo);
		}

        /// <summary>
        /// Fills location ids and names on the work order from the item it refers to, resolved
        /// online or from local tables.
        /// </summary>
        async System.Threading.Tasks.Task PullLocationInfo(MIVATIXWorkOrder wo)
        {
            MIVATIXDbConnection con = MIVATIXUtility.SharedDbConnection;
            Dictionary<string, object> pullTmp;

            if (MIVATIXUtility.IsNetworkReachable())
            {
                Dictionary<string, object> pull = new Dictionary<string, object>()
                {
                    { "hydrated", true }, { "rawConstraints", true }, { "searchIfEmpty", true }
                };
                pullTmp = pull;
                // Types 0–6 and anything above 10 (e.g. 300) are looked up live by tag. Types 8, 9
                // and 10 go to the location branches below.
                if ((wo.WoItemTypeId >= ItemTypeEquipment && wo.WoItemTypeId <= ItemTypeCEEquipment) || wo.WoItemTypeId > ItemTypeLocation)
                {
                    if (wo.WoTagId.HasValue && wo.WoItemTypeId.HasValue)
                    {
                        switch (wo.WoItemTypeId)
                        {
                            case ItemTypeEquipment:
                                await VStatic.For<MIVATIXEquipment>().LiveSearch(GenerateRawConstraints(wo, "fm_pk"), pullTmp);
                                break;
                            case ItemTypeVehicle:
                                await VStatic.For<MIVATIXVehicle>().LiveSearch(GenerateRawConstraints(wo, "fv_pk"), pullTmp);
                                break;
                            case ItemTypeAsset:
                                await VStatic.For<MIVATIXAsset>().LiveSearch(GenerateRawConstraints(wo, "p_pk"), pullTmp);
                                break;
                            case ItemTypeGroup:
                                await VStatic.For<MIVATIXGroup>().LiveSearch(GenerateRawConstraints(wo, "grp_pk"), pullTmp);
                                break;
                            case ItemTypeToolCrib:
                                await VStatic.For<MIVATIXToolCrib>().LiveSearch(GenerateRawConstraints(wo, "cr_pk"), pullTmp);
                                break;
                            case ItemTypeEntity:
                                await VStatic.For<MIVATIXEntity>().LiveSearch(GenerateRawConstraints(wo, "ns_pk"), pullTmp);
                                break;
                            case ItemTypeCEEquipment:
                                await VStatic.For<TMACEEquipment>().LiveSearch(GenerateRawConstraints(wo, "ce_pk"), pullTmp);
                                break;
                            case ItemTypeITEquipment:
                                await VStatic.For<TMAITEquipment>().LiveSearch(GenerateRawConstraints(wo, "itfm_pk"), pullTmp);
                                break;
                        }
                    }
                }
                else if (!string.IsNullOrWhiteSpace(wo.FuUnitNumber) && wo.WoFuId.HasValue)
                {
                    // Area details are copied only when neither facility nor building is set, so a
                    // location already chosen is kept.
                    if (!wo.WoFdId.HasValue && !wo.WoFbId.HasValue)
                    {
                        var a = await VStatic.For<MIVATIXArea>().LiveSearch(GenerateRawConstraints(wo, "fu_pk"), pullTmp);
                        // When several areas match, only the first is used.
                        if (a.Count() > 0)
                        {
                            MIVATIXArea area = a[0] as MIVATIXArea;
                            wo.WoFdId = area.FuFdId;
                            wo.WoFbId = area.FuFbId;
                            wo.WoFfId = area.FuFfId;
                            wo.FdName = area.FdName;
                            wo.FbName = area.FbName;
                            wo.FfDescription = area.FfDescription;
                        }
                    }
                }
                else if (wo.WoItemTypeId == ItemTypeLocation && wo.WoFdId.HasValue)
                {
                    // Even online, facility, building and floor come from the local database.
                    MIVATIXFacility tmpFac = con.FindById<MIVATIXFacility>(wo.WoFdId);
                    if (tmpFac != null)
                    {
                        wo.WoFdId = tmpFac.Id;
                        wo.FdName = tmpFac.FdName;
                    }
                }
                else if (wo.ItemTypeId == ItemTypeBuilding && wo.WoFbId.HasValue)
                {
                    MIVATIXBuilding tmpBuilding = con.FindById<MIVATIXBuilding>(wo.WoFbId);
                    if (tmpBuilding != null)
                    {
                        wo.WoFdId = tmpBuilding.FbFdId;
                        wo.FdName = tmpBuilding.FdName;
                    }
                }
                else if (wo.WoItemTypeId == ItemTypeFloor && wo.WoFfId.HasValue)
                {
                    MIVATIXFloor tmpFloor = con.FindById<MIVATIXFloor>(wo.WoFfId);
                    if (tmpFloor != null)
                    {
                        wo.WoFdId = tmpFloor.FdId;
                        wo.WoFbId = tmpFloor.FfFbId;
                        wo.FdName = tmpFloor.FdName;
                        wo.FbName = tmpFloor.FbName;
                    }
                }
            }
            else
            {
                // Offline, tagged items and areas are not resolved; only local location lookups
                // run.
                if (wo.WoItemTypeId == ItemTypeLocation && wo.WoFdId.HasValue)
                {
                    MIVATIXFacility tmpFac = con.FindById<MIVATIXFacility>(wo.WoFdId);
                    if (tmpFac != null)
                    {
                        wo.WoFdId = tmpFac.Id;
                        wo.FdName = tmpFac.FdName;
                    }
                }
                else if (wo.WoItemTypeId == ItemTypeBuilding && wo.WoFbId.HasValue)
                {
                    MIVATIXBuilding tmpBuilding = con.FindById<MIVATIXBuilding>(wo.WoFbId);
                    if (tmpBuilding != null)
                    {
                        wo.WoFdId = tmpBuilding.FbFdId;
                        wo.FdName = tmpBuilding.FdName;
                    }
                }
                else if (wo.WoItemTypeId == ItemTypeFloor && wo.WoFfId.HasValue)
                {
                    MIVATIXFloor tmpFloor = con.FindById<MIVATIXFloor>(wo.WoFfId);
                    if (tmpFloor != null)
                    {
                        wo.WoFdId = tmpFloor.FdId;
                        wo.WoFbId = tmpFloor.FfFbId;
                        wo.FdName = tmpFloor.FdName;
                        wo.FbName = tmpFloor.FbName;
                    }
                }
            }
        }

        /// <summary>
        /// For pk "fm_pk" and tag id 42 this gives { "fm_pk": 42, "constraints": "fm_pk" }.
        /// </summary>
        Dictionary<string, object> GenerateRawConstraints(MIVATIXWorkOrder wo, string pk)
        {
            return new Dictionary<string, object>
            {
                { pk, wo.WoTagId },
                { "constraints", pk }
            };
        }

        /// <summary>
        /// Null when the bound business object is not a work order.
        /// </summary>
        public MIVATIXWorkOrder WorkOrder
        {
            get { return BusinessObject as MIVATIXWorkOrder; }
        }

        public MIVATIXWorkOrderTask WorkOrderTask
        {
            get { return taskBOV.BusinessObject as MIVATIXWorkOrderTask; }
        }

        public MIVATIXWorkOrderTaskTrade WorkOrderTaskTrade
        {
            get { return tradeBOV.BusinessObject as MIVATIXWorkOrderTaskTrade; }
            set { tradeBOV.BusinessObject = value; }
        }
    }
}
