namespace PelroDex.Screens.GeneralInspection
{
    /// <summary>
    /// The item types a work order can be written against, as numbered in WoItemTypeId.
    /// </summary>
    public enum WoItemTypes : long
    {
        Equipment = 0,
        Vehicle = 1,
        Cable = 2,
        RougingGroup = 3,
        ToolCrib = 4,
        Entity = 5,
        ConditionEquipment = 6,
        ITEquipment = 300
    }

    /// <summary>
    /// Technician preferences of the general inspection screens, read by id.
    /// </summary>
    public enum MIVATIXPrefs : long
    {
        GiEntityHeaderDisplay = 1471
    }
}
