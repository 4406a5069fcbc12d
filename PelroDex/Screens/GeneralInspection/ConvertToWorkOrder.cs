/*
 * Fills in location details on a work order through live server searches. When the order's item
 * type falls in the tagged ranges, it searches that kind's records by tag and passes the results
 * to an overload of the same name. Otherwise it looks up the area of the order's unit and copies
 * that area's ids and names onto the order. Nothing happens when the network cannot be reached.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using EvriDor;
using EvriDor.UI;
using EvriDor.DataModel;
using PelroDex.DataModel;

namespace PelroDex.Screens.GeneralInspection
{
    public partial class ConvertToWorkOrder
    {
        private async Task LoadLocationDataIfMWIExists()
        {
            var dao = MIVATIXUtility.SharedDbConnection;
            MIVATIXWorkOrder item = BusinessObject as MIVATIXWorkOrder;

            // Every lookup below is a live search, so without a network the method returns early
            // and leaves the order unchanged.
            if (!MIVATIXUtility.IsNetworkReachable()) // this does make them all activity dependent
                return;

            var item_type = item.WoItemTypeId;
            
            // Types 0 through 6 and above 10 take the tag branch, while 7 through 10 take the area
            // branch; for example, type 8 goes to the else. A null type fails both comparisons and
            // also falls to the area branch.
            if ((item_type >= 0 && item_type <= 6)
                        || item_type > 10)
            {
                if (item.WoTagId != null && item.WoItemTypeId != null)
                {

                    // Each case searches one record kind and names that kind's own key column for
                    // the tag constraint. A type without a case, such as one above 10 that is not
                    // listed, reaches the default and does nothing.
                    switch (item.WoItemTypeId)
                    {
                        case (long)WoItemTypes.Equipment:
                            LoadLocationDataIfMWIExists(await VStatic.For<MIVATIXEquipment>().LiveSearch(GenerateRawConstraints(item, "fm_pk"), Opts));
                            break;
                        case (long)WoItemTypes.Vehicle:
                            LoadLocationDataIfMWIExists(await VStatic.For<MIVATIXVehicle>().LiveSearch(GenerateRawConstraints(item, "fv_pk"), Opts));
                            break;
                        case (long)WoItemTypes.Cable:
                            LoadLocationDataIfMWIExists(await VStatic.For<MIVATIXAsset>().LiveSearch(GenerateRawConstraints(item, "p_pk"), Opts));
                            break;
                        case (long)WoItemTypes.RougingGroup:
                            LoadLocationDataIfMWIExists(await VStatic.For<MIVATIXGroup>().LiveSearch(GenerateRawConstraints(item, "grp_pk"), Opts));
                            break;
                        case (long)WoItemTypes.ToolCrib:
                            LoadLocationDataIfMWIExists(await VStatic.For<MIVATIXToolCrib>().LiveSearch(GenerateRawConstraints(item, "cr_pk"), Opts));
                            break;
                        case (long)WoItemTypes.Entity:
                            LoadLocationDataIfMWIExists(await VStatic.For<MIVATIXEntity>().LiveSearch(GenerateRawConstraints(item, "ns_pk"), Opts));
                            break;
                        case (long)WoItemTypes.ConditionEquipment:
                            LoadLocationDataIfMWIExists(await VStatic.For<TMACEEquipment>().LiveSearch(GenerateRawConstraints(item, "ce_pk"), Opts));
                            break;
                        case (long)WoItemTypes.ITEquipment:
                            LoadLocationDataIfMWIExists(await VStatic.For<TMAITEquipment>().LiveSearch(GenerateRawConstraints(item, "itfm_pk"), Opts));
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                // Only an order that has a unit but no floor or building id yet is filled, so
                // floor and building ids that are already set are never overwritten.
                if (!string.IsNullOrWhiteSpace(item.FuUnitNumber)
                    && item.WoFuId != null && item.WoFdId == null && item.WoFbId == null)
                {
                    // The unit id is passed as the search value, and its key name is also given as
                    // the constraint to match on.
                    List<MIVATIXBusinessObject> areas = await VStatic.For<MIVATIXArea>().LiveSearch(
                        new Dictionary<string, object> {
                                    { "fu_pk", item.WoFuId },
                                    { "constraints", "fu_pk" },
                        },
                        Opts
                    );
                    if (areas.Count > 0)
                    {
                        // Only the first match is used, and an empty result leaves the order
                        // untouched. The unit id and unit number are replaced with the area's own
                        // values.
                        MIVATIXArea result = areas[0] as MIVATIXArea;
                        item.WoFdId = result.FuFdId;
                        item.WoFbId = result.FuFbId;
                        item.WoFfId = result.FuFfId;
                        item.FdName = result.FdName;
                        item.FbName = result.FbName;
                        item.FfDescription = result.FfDescription;
                        item.WoFuId = result.Id;
                        item.FuRoomNumber = result.FuRoomNumber;
                        item.FuUnitNumber = result.FuUnitNumber;
                    }
                }
            }
        }
    }
}
