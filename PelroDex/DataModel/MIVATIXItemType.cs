namespace PelroDex.DataModel
{
	/// <summary>
	/// Item type ids of the classes that take theirs from a name. Equipment, biomed equipment,
	/// building and facility keep the numbers of the work order item types; the others take ids
	/// no other class uses.
	/// </summary>
	public enum MIVATIXItemType : long
	{
		Equipment = 0,
		CEEquipment = 6,
		Building = 9,
		Facility = 10,
		EquipmentType = 11,
		CCEquipmentType = 12,
		Estimate = 13,
		BuildingType = 18,
		RoomInspection = 444
	}

	/// <summary>
	/// Item types of what a task schedule line is assigned to.
	/// </summary>
	public enum ItemTypeMapValue : long
	{
		Technician = 51,
		Crew = 52
	}

	/// <summary>
	/// Technician preferences read by id.
	/// </summary>
	public enum MIVATIXTechnicianPrefIDs : long
	{
		Mwi_ShowWorkCompletionScreenCLV = 1470
	}
}
