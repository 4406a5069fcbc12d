/*
 * Edits a work order together with a task, trade, schedule and comment, each held in its own
 * business-object view. SetupBasicRelationships links the task to the work order and the other
 * three records to the task, and adds each one to AdditionalManagedObjects. InitializeFromMWI
 * copies tag data onto the work order. On save, child records that are still empty are removed
 * from that set before the base save runs, and then AfterSaveEvent is raised; going back raises
 * AfterCancelEvent. MoreLoading fills in the work order's location, but only when the network is
 * reachable, either from the tagged item or from the room record.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor.DataModel;
using EvriDor.UI;

using PelroDex.DataModel;
using EvriDor;
using Plugin.Media.Abstractions;
using Plugin.Media;

namespace PelroDex.Screens.GeneralInspection
{

    [XamlFilePath("Screens/GeneralInspection/ConvertToWorkOrder.xaml")]
    public partial class ConvertToWorkOrder : MIVATIXDetailPage
    {
        public event EventHandler AfterSaveEvent;
        public event EventHandler AfterCancelEvent;
        /// <summary>
        /// Search options shared by every LiveSearch call in MoreLoading; one instance is reused,
        /// so a change here affects all of those searches.
        /// </summary>
        readonly Dictionary<string, object> Opts = new Dictionary<string, object>
        {
            {"hydrated", true},
            {"rawConstraints", true },
            { "searchIfEmpty", true }
        };

        public ConvertToWorkOrder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base back handling finishes first, and only then is AfterCancelEvent raised, with
        /// the page as sender.
        /// </summary>
        public override async Task NavigationBackButtonWasPressed()
        {
            await base.NavigationBackButtonWasPressed();
            this.AfterCancelEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each child is removed only when the user left it empty: the trade when it has no trade
        /// id, the comment when its text is null or whitespace, and the schedule only when both
        /// WosWkId and WosShftId are null, so setting either one keeps it. This pruning must happen
        /// before base.SaveClicked.
        /// </summary>
        public override void SaveClicked(object o, EventArgs evtargs)
        {


            if (!this.WorkOrderTaskTrade.WotradeFtrId.HasValue)
            {
                this.AdditionalManagedObjects.Remove(this.WorkOrderTaskTrade);
            }

            if (string.IsNullOrWhiteSpace(this.WorkOrderTaskComment.WotComment))
            {
                this.AdditionalManagedObjects.Remove(this.WorkOrderTaskComment);
            }

            if (!this.WorkOrderTaskSchedule.WosWkId.HasValue && !this.WorkOrderTaskSchedule.WosShftId.HasValue)
            {
                this.AdditionalManagedObjects.Remove(this.WorkOrderTaskSchedule);
            }

            base.SaveClicked(o, evtargs);
            // The sender here is the work order, not the page, so handlers must cast it to
            // MIVATIXWorkOrder.
            this.AfterSaveEvent?.Invoke(this.WorkOrder, EventArgs.Empty);




        }

        /// <summary>
        /// These read the views through "as", so each returns null when its view holds nothing or a
        /// different type. SaveClicked dereferences the trade, comment and schedule, so
        /// SetupBasicRelationships must have run before a save.
        /// </summary>
        public MIVATIXWorkOrder WorkOrder => this.BusinessObject as MIVATIXWorkOrder;
        public MIVATIXWorkOrderTask WorkOrderTask => this.wotask_bov.BusinessObject as MIVATIXWorkOrderTask;
        public MIVATIXWorkOrderTaskTrade WorkOrderTaskTrade => this.Trade_bov.BusinessObject as MIVATIXWorkOrderTaskTrade;
        public MIVATIXWorkOrderTaskSchedule WorkOrderTaskSchedule => this.Schedule_bov.BusinessObject as MIVATIXWorkOrderTaskSchedule;
        public MIVATIXWorkOrderTaskComment WorkOrderTaskComment => this.ActComment_bov.BusinessObject as MIVATIXWorkOrderTaskComment;

        public MIVATIXGenInspectionCheckResult CheckResult { get; set; }

        /// <summary>
        /// The tag number becomes null when mwi is null. The tag id and item type are copied only
        /// when mwi is also a MIVATIXBusinessObject.
        /// </summary>
        public void InitializeFromMWI(ITMAMWI mwi)
        {
            var wo = this.WorkOrder;
            var wotask = this.WorkOrderTask;


            //just set the wo
            wo.WoTagNumber = mwi?.MWITagNumber;
            if (mwi is MIVATIXBusinessObject mwibo)
            {
                wo.WoTagId = mwibo.Id;
                wo.WoItemTypeId = mwibo.ItemTypeId;
            }
        }

        /// <summary>
        /// Each child copies its parent's Id at the moment of the call, so the work order and task
        /// ids must already be assigned. The trade is supplied by the caller, while the schedule
        /// and comment are created fresh here.
        /// </summary>
        public void SetupBasicRelationships(MIVATIXWorkOrder wo, MIVATIXWorkOrderTask tsk, MIVATIXWorkOrderTaskTrade trade)
        {
            //Work order task

            tsk.WoNumber = wo.WoNumber;
            tsk.CurrentWorkOrder = wo;
            tsk.WotaskWoId = wo.Id;
            this.AdditionalManagedObjects.Add(tsk);
            this.wotask_bov.BusinessObject = tsk;

            //Work order task trade
            trade.WotradeWotaskId = tsk.Id;
            this.Trade_bov.BusinessObject = trade;

            this.AdditionalManagedObjects.Add(trade);


            //Work order schedule
            var sked = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderTaskSchedule>();
            sked.WosWotaskId = tsk.Id;
            this.Schedule_bov.BusinessObject = sked;
            this.AdditionalManagedObjects.Add(sked);

            //Work order schedule comment
            var comment = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderTaskComment>();
            comment.WotWotaskId = tsk.Id;
            this.ActComment_bov.BusinessObject = comment;

            this.AdditionalManagedObjects.Add(comment);

        }


        /// <summary>
        /// When offline nothing is changed. A null WoItemTypeId fails every comparison and falls
        /// through to the room branch. For example, type 8 passes the &gt;= 0 test but fails both
        /// &lt;= 6 and &gt; 10, so it also takes the room branch, while type 11 takes the tag
        /// branch.
        /// </summary>
        async Task MoreLoading()
        {


            EvriDor.DataModel.MIVATIXDbConnection db = MIVATIXUtility.SharedDbConnection;
            //get the work order
            var wo = this.BusinessObject as MIVATIXWorkOrder;





            if (MIVATIXUtility.IsNetworkReachable()) //We dont want to load frrom the server if we are offline
            {


                if (wo.WoItemTypeId >= 0 && wo.WoItemTypeId <= 6 || wo.WoItemTypeId > 10)
                {
                    //Loading the data for MWI is required only for these locations, all others we just take the location from
                    //the location id

                    if (wo.WoTagId != null && wo.WoItemTypeId != null)
                    {
                        // Each item type selects the class to search and the key column to match
                        // against WoTagId. A type with no matching case leaves the work order
                        // unchanged.
                        switch (wo.WoItemTypeId)
                        {
                            case (long)WoItemTypes.Equipment:
                                LoadLocationDataIfMWIExists(await VStatic.For<MIVATIXEquipment>().LiveSearch(GenerateRawConstraints(wo, "fm_pk"), this.Opts));
                                break;


                            case (long)WoItemTypes.Vehicle:
                                LoadLocationDataIfMWIExists(await VStatic.For<MIVATIXVehicle>().LiveSearch(GenerateRawConstraints(wo, "fv_pk"), this.Opts));
                                break;

                            case (long)WoItemTypes.Cable:
                                LoadLocationDataIfMWIExists(await VStatic.For<MIVATIXAsset>().LiveSearch(GenerateRawConstraints(wo, "p_pk"), this.Opts));
                                break;

                            case (long)WoItemTypes.RougingGroup:
                                LoadLocationDataIfMWIExists(await VStatic.For<MIVATIXGroup>().LiveSearch(GenerateRawConstraints(wo, "grp_pk"), this.Opts));
                                break;

                            case (long)WoItemTypes.ToolCrib:
                                LoadLocationDataIfMWIExists(await VStatic.For<MIVATIXToolCrib>().LiveSearch(GenerateRawConstraints(wo, "cr_pk"), this.Opts));
                                break;

                            case (long)WoItemTypes.Entity:
                                LoadLocationDataIfMWIExists(await VStatic.For<MIVATIXEntity>().LiveSearch(GenerateRawConstraints(wo, "ns_pk"), this.Opts));
                                break;

                            case (long)WoItemTypes.ConditionEquipment:
                                LoadLocationDataIfMWIExists(await VStatic.For<TMACEEquipment>().LiveSearch(GenerateRawConstraints(wo, "ce_pk"), this.Opts));
                                break;

                            case (long)WoItemTypes.ITEquipment:
                                LoadLocationDataIfMWIExists(await VStatic.For<TMAITEquipment>().LiveSearch(GenerateRawConstraints(wo, "itfm_pk"), this.Opts));
                                break;

                        }//switch

                    }//if tag and type


                }//if

                else
                {

                    //Load the room
                    if (!string.IsNullOrWhiteSpace(wo.FuUnitNumber) && wo.WoFuId != null && wo.WoFdId == null && wo.WoFbId == null)
                    {
                        //Load the room
                        var raw = new Dictionary<string, object>
                    {
                    { "fu_pk", wo.WoFuId },
                    {"constraints", "fu_pk" }
                };
                        // Reached only when a unit number and room id are set but WoFdId and
                        // WoFbId are both still null. The search is keyed on fu_pk using the room
                        // id.
                        var lst = await VStatic.For<MIVATIXArea>().LiveSearch(raw, Opts);
                        if (lst.Count > 0)
                        {
                            // Only the first match is used. It supplies the ids and names of the
                            // parent records, and it also refreshes the room's own id, room number
                            // and unit number on the work order.
                            var room = lst[0] as MIVATIXArea;
                            wo.WoFdId = room.FuFdId;
                            wo.WoFbId = room.FuFbId;
                            wo.WoFfId = room.FuFfId;

                            wo.FdName = room.FdName;
                            wo.FbName = room.FbName;
                            wo.FfDescription = room.FfDescription;


                            wo.WoFuId = room.Id;
                            wo.FuRoomNumber = room.FuRoomNumber;
                            wo.FuUnitNumber = room.FuUnitNumber;
                        }
                    }

                }

            } //Network check
        }

        /// <summary>
        /// Only the first search result is passed to LoadLocationDataFromItem. A null or empty list
        /// leaves the location as it was.
        /// </summary>
        void LoadLocationDataIfMWIExists(List<MIVATIXBusinessObject> objLst)
        {
            if (objLst != null && objLst.Count > 0)
            {
                var item = objLst[0];
                this.BusinessObject.LoadLocationDataFromItem(item, false);

            }
        }

        /// <summary>
        /// Returns true only for a list that is non-null and has at least one item.
        /// </summary>
        bool NotZero(List<MIVATIXBusinessObject> objList)
        {

            if (objList != null && objList.Count > 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// For example, a WoTagId of 42 with pk "fm_pk" gives {"fm_pk": 42, "constraints":
        /// "fm_pk"}, the same shape MoreLoading builds by hand for the room search.
        /// </summary>
        Dictionary<string, object> GenerateRawConstraints(MIVATIXWorkOrder wo, string pk)
        {
            var raw = new Dictionary<string, object>
                                {
                                { pk, wo.WoTagId },
                                {"constraints", pk }
                                };

            return raw;
        }
    }
}
