/*
 * Builds the form that turns a general inspection into a work order. Every named control is
 * created up front, then each is set up and added in display order to one stack layout, which is
 * wrapped in a scroll view and set as the page's InteriorContent. Controls with no
 * BusinessObjectContainer bind their FieldName to the page's own object. Task, trade, schedule and
 * task-comment fields instead bind into one of four hidden business object views. Notification
 * listeners copy values from one control into another: item descriptions into the tag description
 * field, repair-center defaults into type and priority, and a technician's shift into the shift
 * field.
 */
using Xamarin.Forms;
using EvriDor.UI;

namespace PelroDex.Screens.GeneralInspection
{
    public partial class ConvertToWorkOrder : MIVATIXDetailPage
    {
		// The named controls that InitializeComponent builds.
		MIVATIXBusinessObjectView wotask_bov;
		/// <summary>
		/// Hidden container that only the trade lookup binds through.
		/// </summary>
		MIVATIXBusinessObjectView Trade_bov;
		/// <summary>
		/// Hidden container shared by the technician and shift lookups, so both values land on the
		/// same schedule object.
		/// </summary>
		MIVATIXBusinessObjectView Schedule_bov;
		/// <summary>
		/// Hidden container shared by the task comment action lookup and the comment text entry.
		/// </summary>
		MIVATIXBusinessObjectView ActComment_bov;
		/// <summary>
		/// The four location lookups are fields, not locals, because the location ID field keeps
		/// references to all of them as well as laying them out.
		/// </summary>
		MIVATIXTextFieldLookup lkpFacility;
		MIVATIXTextFieldLookup lkpBuilding;
		MIVATIXTextFieldLookup lkpFloor;
		MIVATIXTextFieldLookup lkpArea;
		/// <summary>
		/// A single drop-down whose chosen entry decides which of the eight hidden item lookups
		/// below is shown, and which item type value is stored.
		/// </summary>
		MIVATIXStaticLookup itemTypeStaticLookup;
		/// <summary>
		/// All eight item lookups from here down write the same WoTagId field, so only the lookup
		/// for the chosen item type supplies the tag id.
		/// </summary>
		MIVATIXTextFieldLookup equipmentLookup;
		MIVATIXTextFieldLookup assetLookup;
		MIVATIXTextFieldLookup entityLookup;
		MIVATIXTextFieldLookup groupLookup;
		MIVATIXTextFieldLookup toolLookup;
		MIVATIXTextFieldLookup vehicleLookup;
		MIVATIXTextFieldLookup biomedLookup;
		MIVATIXTextFieldLookup itEquipmentLookup;
		/// <summary>
		/// Read-only description of the chosen item. Each item lookup's listener fills it, and the
		/// Select Item entry hides it.
		/// </summary>
		MIVATIXEntry WoTagDescriptionField;
		/// <summary>
		/// Picking a repair center pushes default values into typeField and priField, which is why
		/// those two are fields as well.
		/// </summary>
		MIVATIXTextFieldLookup repairCenterLookup;
		MIVATIXTypeField typeField;
		MIVATIXSubtypeField subTypeField;
		MIVATIXTextFieldLookup priField;
		MIVATIXEntry task_description;
		/// <summary>
		/// Picking a technician pushes that technician's shift into shiftField, and shiftField
		/// names this control as its parent.
		/// </summary>
		MIVATIXTextFieldLookup techField;
		MIVATIXTextFieldLookup shiftField;

		/// <summary>
		/// Every named control is constructed before any is configured because some are referenced
		/// before their own setup. The location field links lkpFacility before lkpFacility is
		/// configured, and the repair center listeners target typeField and priField before those
		/// are configured. The order of the Children.Add calls is the order of the controls on
		/// screen.
		/// </summary>
		private void InitializeComponent () {
			wotask_bov = new MIVATIXBusinessObjectView ();
			Trade_bov = new MIVATIXBusinessObjectView ();
			Schedule_bov = new MIVATIXBusinessObjectView ();
			ActComment_bov = new MIVATIXBusinessObjectView ();
			lkpFacility = new MIVATIXTextFieldLookup ();
			lkpBuilding = new MIVATIXTextFieldLookup ();
			lkpFloor = new MIVATIXTextFieldLookup ();
			lkpArea = new MIVATIXTextFieldLookup ();
			itemTypeStaticLookup = new MIVATIXStaticLookup ();
			equipmentLookup = new MIVATIXTextFieldLookup ();
			assetLookup = new MIVATIXTextFieldLookup ();
			entityLookup = new MIVATIXTextFieldLookup ();
			groupLookup = new MIVATIXTextFieldLookup ();
			toolLookup = new MIVATIXTextFieldLookup ();
			vehicleLookup = new MIVATIXTextFieldLookup ();
			biomedLookup = new MIVATIXTextFieldLookup ();
			itEquipmentLookup = new MIVATIXTextFieldLookup ();
			WoTagDescriptionField = new MIVATIXEntry ();
			repairCenterLookup = new MIVATIXTextFieldLookup ();
			typeField = new MIVATIXTypeField ();
			subTypeField = new MIVATIXSubtypeField ();
			priField = new MIVATIXTextFieldLookup ();
			task_description = new MIVATIXEntry ();
			techField = new MIVATIXTextFieldLookup ();
			shiftField = new MIVATIXTextFieldLookup ();

			// One vertical stack holds every control. The scroll view wrapping it lets the long
			// form scroll.
			var stackLayout = new MIVATIXStackLayout ();
			var scrollView = new ScrollView ();

			// The same screen name string is given again to itemTypeStaticLookup below, while two
			// labels further down carry other screen names.
			ScreenName = "mGOGenInspectionConvertToWO";
			ControlName = "title";
			ShouldShowCancelButton = false;

			// The four containers are placed in the layout but hidden, so they take no room on
			// screen.
			wotask_bov.IsVisible = false;
			stackLayout.Children.Add (wotask_bov);
			Trade_bov.IsVisible = false;
			stackLayout.Children.Add (Trade_bov);
			Schedule_bov.IsVisible = false;
			stackLayout.Children.Add (Schedule_bov);
			ActComment_bov.IsVisible = false;
			stackLayout.Children.Add (ActComment_bov);

			var lblLocationID = new MIVATIXLabel ();
			lblLocationID.SetValue (Label.TextProperty, "_Location ID");
			lblLocationID.ControlName = "lblLocationID";
			stackLayout.Children.Add (lblLocationID);

			// The location ID is entered into FuUnitNumber and is linked to the facility,
			// building, floor and area lookups. It is enabled only when the work order is neither
			// a group nor an entity work order.
			var txtLocationID = new PelroDex.UI.MIVATIXLocationField ();
			txtLocationID.FieldName = "FuUnitNumber";
			txtLocationID.ControlName = "txtLocationID";
			txtLocationID.FacilityField = lkpFacility;
			txtLocationID.BuildingField = lkpBuilding;
			txtLocationID.FloorField = lkpFloor;
			txtLocationID.AreaField = lkpArea;
			txtLocationID.EnableIf = "(IsGroupWorkOrder != true) and (IsEntityWorkOrder != true)";
			stackLayout.Children.Add (txtLocationID);

			var lblFacility = new MIVATIXLabel ();
			lblFacility.SetValue (Label.TextProperty, "_Facility");
			lblFacility.ControlName = "lblFacility";
			stackLayout.Children.Add (lblFacility);

			// Lists only active facilities, showing FdName with FdCode as notes. Unlike building,
			// floor and area, it has no EnableIf, so it stays editable for group and entity work
			// orders.
			lkpFacility.ControlName = "txtFacilityName";
			lkpFacility.EntityTypeName = "PelroDex.DataModel.MIVATIXFacility";
			lkpFacility.FieldName = "WoFdId";
			lkpFacility.LabelFieldName = "FdName";
			lkpFacility.EntityLabelFieldName = "FdName";
			lkpFacility.EntityNotesFieldName = "FdCode";
			lkpFacility.AdditionalPredicateString = "FdActive == 1";
			// Facility is required only outside group work orders and only while no location ID is
			// set. For example, with IsGroupWorkOrder false and FuUnitNumber null it is required;
			// once a location ID is entered it is not.
			lkpFacility.AlwaysRequireIf = "((IsGroupWorkOrder != true) and (FuUnitNumber == null))";
			stackLayout.Children.Add (lkpFacility);

			var lblBuilding = new MIVATIXLabel ();
			lblBuilding.SetValue (Label.TextProperty, "_Building");
			lblBuilding.ControlName = "lblBuilding";
			stackLayout.Children.Add (lblBuilding);

			lkpBuilding.ControlName = "txtBuilding";
			lkpBuilding.EntityTypeName = "PelroDex.DataModel.MIVATIXBuilding";
			lkpBuilding.FieldName = "WoFbId";
			lkpBuilding.LabelFieldName = "FbName";
			lkpBuilding.EntityLabelFieldName = "FbName";
			lkpBuilding.EntityNotesFieldName = "FbCode";
			// Candidates are filtered by the parent control's value through the %@ placeholder,
			// and the parent value must be present first. The extra predicate also requires the
			// facility to be active.
			lkpBuilding.PredicateStringFromParent = "FbFdId == %@";
			lkpBuilding.IsParentControlValueRequired = true;
			lkpBuilding.AdditionalPredicateString = "FbActive == 1 and FdActive == 1";
			lkpBuilding.EnableIf = "((IsGroupWorkOrder != true) and (IsEntityWorkOrder != true))";
			stackLayout.Children.Add (lkpBuilding);

			var lblFloor = new MIVATIXLabel ();
			lblFloor.SetValue (Label.TextProperty, "_Floor");
			lblFloor.ControlName = "lblFloor";
			stackLayout.Children.Add (lblFloor);

			lkpFloor.ControlName = "txtFloor";
			lkpFloor.EntityTypeName = "PelroDex.DataModel.MIVATIXFloor";
			lkpFloor.FieldName = "WoFfId";
			lkpFloor.LabelFieldName = "FfCode";
			lkpFloor.EntityLabelFieldName = "FfCode";
			lkpFloor.EntityNotesFieldName = "FfDescription";
			// Same parent-filtered pattern as the building lookup: a parent value is needed, and
			// only active floors are offered.
			lkpFloor.PredicateStringFromParent = "FfFbId == %@";
			lkpFloor.IsParentControlValueRequired = true;
			lkpFloor.AdditionalPredicateString = "FfActive == 1";
			lkpFloor.EnableIf = "((IsGroupWorkOrder != true) and (IsEntityWorkOrder != true))";
			stackLayout.Children.Add (lkpFloor);

			var lblArea = new MIVATIXLabel ();
			lblArea.SetValue (Label.TextProperty, "_Area");
			lblArea.ControlName = "lblArea";
			stackLayout.Children.Add (lblArea);

			lkpArea.ControlName = "txtArea";
			lkpArea.EntityTypeName = "PelroDex.DataModel.MIVATIXArea";
			lkpArea.FieldName = "WoFuId";
			lkpArea.LabelFieldName = "FuRoomNumber";
			lkpArea.EntityLabelFieldName = "FuRoomNumber";
			// Unlike the other three location lookups, area sets an explicit value field of Id. It
			// also searches only remotely.
			lkpArea.EntityValueFieldName = "Id";
			lkpArea.EntityNotesFieldName = "FuDescription";
			lkpArea.PredicateStringFromParent = "FuFbId == %@";
			lkpArea.IsParentControlValueRequired = true;
			lkpArea.SearchRemoteOnly = true;
			lkpArea.AdditionalPredicateString = "FullActive == 1";
			lkpArea.EnableIf = "((IsGroupWorkOrder != true) and (IsEntityWorkOrder != true))";
			stackLayout.Children.Add (lkpArea);

			// Bound to WoItemTypeId and enabled only when CanEditSpecialFields is 1. Deselection
			// is disabled, and a null value falls back to a selected index.
			itemTypeStaticLookup.FieldName = "WoItemTypeId";
			itemTypeStaticLookup.ControlName = "ddlItemType";
			itemTypeStaticLookup.ScreenName = "mGOGenInspectionConvertToWO";
			itemTypeStaticLookup.DisableDeselection = true;
			itemTypeStaticLookup.UseSelectIndexIfNull = true;
			itemTypeStaticLookup.EnableIf = "CanEditSpecialFields == 1";

			// Placeholder entry with value -1. It names a control to hide rather than one to show,
			// so choosing it hides the tag description field.
			var selectItemEntry = new MIVATIXLookupEntry ();
			selectItemEntry.Label = "_Select Item";
			selectItemEntry.DisplayLabel = "Select Item";
			selectItemEntry.HideChildControl = WoTagDescriptionField;
			selectItemEntry.ControlName = "ddlItemType-1";
			selectItemEntry.Value = -1L;
			itemTypeStaticLookup.Entries.Add (selectItemEntry);

			// In each real entry, ChildControl is the hidden lookup shown for that type, and Value
			// is the number stored in WoItemTypeId. Entries are added in value order -1, 0, 2, 5,
			// 3, 4, 1, 6, 300, so list position does not match Value.
			var equipmentEntry = new MIVATIXLookupEntry ();
			equipmentEntry.Label = "_Equipment";
			equipmentEntry.ChildControl = equipmentLookup;
			equipmentEntry.ControlName = "ddlItemType0";
			// DependentFieldName names the same description field that this type's lookup listener
			// copies into WoTagDescriptionField, here FmDescription.
			equipmentEntry.DependentFieldName = "FmDescription";
			equipmentEntry.Value = 0L;
			itemTypeStaticLookup.Entries.Add (equipmentEntry);

			var assetEntry = new MIVATIXLookupEntry ();
			assetEntry.Label = "_Asset";
			assetEntry.ChildControl = assetLookup;
			assetEntry.ControlName = "ddlItemType2";
			assetEntry.DependentFieldName = "PDescription";
			assetEntry.Value = 2L;
			itemTypeStaticLookup.Entries.Add (assetEntry);

			var entityEntry = new MIVATIXLookupEntry ();
			entityEntry.Label = "_Entity";
			entityEntry.ChildControl = entityLookup;
			entityEntry.ControlName = "ddlItemType5";
			entityEntry.DependentFieldName = "NsName";
			entityEntry.Value = 5L;
			itemTypeStaticLookup.Entries.Add (entityEntry);

			var groupEntry = new MIVATIXLookupEntry ();
			groupEntry.Label = "_Group";
			groupEntry.ChildControl = groupLookup;
			groupEntry.ControlName = "ddlItemType3";
			groupEntry.DependentFieldName = "GrpDescription";
			groupEntry.Value = 3L;
			itemTypeStaticLookup.Entries.Add (groupEntry);

			var toolEntry = new MIVATIXLookupEntry ();
			toolEntry.Label = "_Tool";
			toolEntry.ChildControl = toolLookup;
			toolEntry.ControlName = "ddlItemType4";
			toolEntry.DependentFieldName = "CrToolName";
			toolEntry.Value = 4L;
			itemTypeStaticLookup.Entries.Add (toolEntry);

			var vehicleEntry = new MIVATIXLookupEntry ();
			vehicleEntry.Label = "_Vehicle";
			vehicleEntry.ChildControl = vehicleLookup;
			vehicleEntry.ControlName = "ddlItemType1";
			vehicleEntry.DependentFieldName = "FvDescription";
			vehicleEntry.Value = 1L;
			itemTypeStaticLookup.Entries.Add (vehicleEntry);

			var biomedEntry = new MIVATIXLookupEntry ();
			biomedEntry.Label = "_Biomed";
			biomedEntry.ChildControl = biomedLookup;
			biomedEntry.ControlName = "ddlItemType6";
			biomedEntry.DependentFieldName = "CeName";
			// Only the biomed and IT equipment entries carry an access key, HasBiomed here and
			// HasIT below. The other entries have none.
			biomedEntry.AccessUserDefaultsKey = "HasBiomed";
			biomedEntry.Value = 6L;
			itemTypeStaticLookup.Entries.Add (biomedEntry);

			var itEquipmentEntry = new MIVATIXLookupEntry ();
			itEquipmentEntry.Label = "_IT Equipment";
			itEquipmentEntry.ChildControl = itEquipmentLookup;
			itEquipmentEntry.ControlName = "ddlItemType300";
			itEquipmentEntry.DependentFieldName = "ItfmDescription";
			itEquipmentEntry.AccessUserDefaultsKey = "HasIT";
			itEquipmentEntry.Value = 300L;
			itemTypeStaticLookup.Entries.Add (itEquipmentEntry);

			stackLayout.Children.Add (itemTypeStaticLookup);

			// Starts hidden and appears through its drop-down entry. It offers only active,
			// non-disposed equipment, searched remotely, filtered by location, with exact
			// tag-number matches sorted first. The shown label comes from WoTagNumber, the same
			// label field all eight item lookups use.
			equipmentLookup.IsVisible = false;
			equipmentLookup.FieldName = "WoTagId";
			equipmentLookup.EntityTypeName = "PelroDex.DataModel.MIVATIXEquipment";
			equipmentLookup.EntityLabelFieldName = "FmTagNumber";
			equipmentLookup.EntityLabelSortExactMatchFirst = true;
			equipmentLookup.EntityNotesFieldName = "FmDescription";
			equipmentLookup.LabelFieldName = "WoTagNumber";
			equipmentLookup.AdditionalPredicateString = "((FullActive == 1) and (Disposed == 0))";
			equipmentLookup.SearchRemoteOnly = true;
			equipmentLookup.ShouldFilterByLocation = true;
			equipmentLookup.NeedsHydratedSearch = true;
			// When equipment is picked, its FmDescription is copied into WoTagDescriptionField.
			// Every other item lookup has a matching listener keyed to its own description field.
			var equipmentListener = new MIVATIXNotificationListenerEntry ();
			equipmentListener.Target = WoTagDescriptionField;
			equipmentListener.ValueFieldName = "FmDescription";
			equipmentLookup.NotificationListeners.Add (equipmentListener);
			stackLayout.Children.Add (equipmentLookup);

			// Same setup as equipment, but against assets, keyed by PTagNumber with PDescription
			// copied into the tag description.
			assetLookup.IsVisible = false;
			assetLookup.FieldName = "WoTagId";
			assetLookup.EntityTypeName = "PelroDex.DataModel.MIVATIXAsset";
			assetLookup.EntityLabelFieldName = "PTagNumber";
			assetLookup.EntityLabelSortExactMatchFirst = true;
			assetLookup.EntityNotesFieldName = "PDescription";
			assetLookup.LabelFieldName = "WoTagNumber";
			assetLookup.AdditionalPredicateString = "((FullActive == 1) and (Disposed == 0))";
			assetLookup.SearchRemoteOnly = true;
			assetLookup.ShouldFilterByLocation = true;
			assetLookup.NeedsHydratedSearch = true;
			var assetListener = new MIVATIXNotificationListenerEntry ();
			assetListener.Target = WoTagDescriptionField;
			assetListener.ValueFieldName = "PDescription";
			assetLookup.NotificationListeners.Add (assetListener);
			stackLayout.Children.Add (assetLookup);

			// Same setup for entities: NsCode is the label and NsName feeds the tag description.
			entityLookup.IsVisible = false;
			entityLookup.FieldName = "WoTagId";
			entityLookup.EntityTypeName = "PelroDex.DataModel.MIVATIXEntity";
			entityLookup.EntityLabelFieldName = "NsCode";
			entityLookup.EntityLabelSortExactMatchFirst = true;
			entityLookup.EntityNotesFieldName = "NsName";
			entityLookup.LabelFieldName = "WoTagNumber";
			entityLookup.AdditionalPredicateString = "((FullActive == 1) and (Disposed == 0))";
			entityLookup.SearchRemoteOnly = true;
			entityLookup.ShouldFilterByLocation = true;
			entityLookup.NeedsHydratedSearch = true;
			var entityListener = new MIVATIXNotificationListenerEntry ();
			entityListener.Target = WoTagDescriptionField;
			entityListener.ValueFieldName = "NsName";
			entityLookup.NotificationListeners.Add (entityListener);
			stackLayout.Children.Add (entityLookup);

			// The group lookup differs from the other seven. It filters on GrpActive only and does
			// not set ShouldFilterByLocation, so groups are not narrowed by the chosen location.
			groupLookup.IsVisible = false;
			groupLookup.FieldName = "WoTagId";
			groupLookup.EntityTypeName = "PelroDex.DataModel.MIVATIXGroup";
			groupLookup.EntityLabelFieldName = "GrpTagNumber";
			groupLookup.EntityLabelSortExactMatchFirst = true;
			groupLookup.EntityNotesFieldName = "GrpDescription";
			groupLookup.LabelFieldName = "WoTagNumber";
			groupLookup.AdditionalPredicateString = "GrpActive == 1";
			groupLookup.SearchRemoteOnly = true;
			groupLookup.NeedsHydratedSearch = true;
			var groupListener = new MIVATIXNotificationListenerEntry ();
			groupListener.Target = WoTagDescriptionField;
			groupListener.ValueFieldName = "GrpDescription";
			groupLookup.NotificationListeners.Add (groupListener);
			stackLayout.Children.Add (groupLookup);

			// Same setup for tools, labelled by CrCode, with CrToolName copied into the tag
			// description.
			toolLookup.IsVisible = false;
			toolLookup.FieldName = "WoTagId";
			toolLookup.EntityTypeName = "PelroDex.DataModel.MIVATIXToolCrib";
			toolLookup.EntityLabelFieldName = "CrCode";
			toolLookup.EntityLabelSortExactMatchFirst = true;
			toolLookup.EntityNotesFieldName = "CrToolName";
			toolLookup.LabelFieldName = "WoTagNumber";
			toolLookup.AdditionalPredicateString = "((FullActive == 1) and (Disposed == 0))";
			toolLookup.SearchRemoteOnly = true;
			toolLookup.ShouldFilterByLocation = true;
			toolLookup.NeedsHydratedSearch = true;
			var toolListener = new MIVATIXNotificationListenerEntry ();
			toolListener.Target = WoTagDescriptionField;
			toolListener.ValueFieldName = "CrToolName";
			toolLookup.NotificationListeners.Add (toolListener);
			stackLayout.Children.Add (toolLookup);

			// Same setup for vehicles, labelled by FvTagNumber, with FvDescription copied into the
			// tag description.
			vehicleLookup.IsVisible = false;
			vehicleLookup.FieldName = "WoTagId";
			vehicleLookup.EntityTypeName = "PelroDex.DataModel.MIVATIXVehicle";
			vehicleLookup.EntityLabelFieldName = "FvTagNumber";
			vehicleLookup.EntityLabelSortExactMatchFirst = true;
			vehicleLookup.EntityNotesFieldName = "FvDescription";
			vehicleLookup.LabelFieldName = "WoTagNumber";
			vehicleLookup.AdditionalPredicateString = "((FullActive == 1) and (Disposed == 0))";
			vehicleLookup.SearchRemoteOnly = true;
			vehicleLookup.ShouldFilterByLocation = true;
			vehicleLookup.NeedsHydratedSearch = true;
			var vehicleListener = new MIVATIXNotificationListenerEntry ();
			vehicleListener.Target = WoTagDescriptionField;
			vehicleListener.ValueFieldName = "FvDescription";
			vehicleLookup.NotificationListeners.Add (vehicleListener);
			stackLayout.Children.Add (vehicleLookup);

			// Same setup for biomed items, labelled by CeControlNumber, with CeName copied into
			// the tag description.
			biomedLookup.IsVisible = false;
			biomedLookup.FieldName = "WoTagId";
			biomedLookup.EntityTypeName = "PelroDex.DataModel.TMACEEquipment";
			biomedLookup.EntityLabelFieldName = "CeControlNumber";
			biomedLookup.EntityLabelSortExactMatchFirst = true;
			biomedLookup.EntityNotesFieldName = "CeName";
			biomedLookup.LabelFieldName = "WoTagNumber";
			biomedLookup.AdditionalPredicateString = "((FullActive == 1) and (Disposed == 0))";
			biomedLookup.SearchRemoteOnly = true;
			biomedLookup.ShouldFilterByLocation = true;
			biomedLookup.NeedsHydratedSearch = true;
			var biomedListener = new MIVATIXNotificationListenerEntry ();
			biomedListener.Target = WoTagDescriptionField;
			biomedListener.ValueFieldName = "CeName";
			biomedLookup.NotificationListeners.Add (biomedListener);
			stackLayout.Children.Add (biomedLookup);

			// Same setup for IT equipment, labelled by ItfmTagNumber, with ItfmDescription copied
			// into the tag description.
			itEquipmentLookup.IsVisible = false;
			itEquipmentLookup.FieldName = "WoTagId";
			itEquipmentLookup.EntityTypeName = "PelroDex.DataModel.TMAITEquipment";
			itEquipmentLookup.EntityLabelFieldName = "ItfmTagNumber";
			itEquipmentLookup.EntityLabelSortExactMatchFirst = true;
			itEquipmentLookup.EntityNotesFieldName = "ItfmDescription";
			itEquipmentLookup.LabelFieldName = "WoTagNumber";
			itEquipmentLookup.AdditionalPredicateString = "((FullActive == 1) and (Disposed == 0))";
			itEquipmentLookup.SearchRemoteOnly = true;
			itEquipmentLookup.ShouldFilterByLocation = true;
			itEquipmentLookup.NeedsHydratedSearch = true;
			var itEquipmentListener = new MIVATIXNotificationListenerEntry ();
			itEquipmentListener.Target = WoTagDescriptionField;
			itEquipmentListener.ValueFieldName = "ItfmDescription";
			itEquipmentLookup.NotificationListeners.Add (itEquipmentListener);
			stackLayout.Children.Add (itEquipmentLookup);

			// Disabled, so WoTagDescription changes only through the item lookups' listeners.
			WoTagDescriptionField.FieldName = "WoTagDescription";
			WoTagDescriptionField.IsEnabled = false;
			stackLayout.Children.Add (WoTagDescriptionField);

			var lblRepairCenter = new MIVATIXLabel ();
			lblRepairCenter.SetValue (Label.TextProperty, "_Repair Center");
			lblRepairCenter.ControlName = "lblRepairCenter";
			stackLayout.Children.Add (lblRepairCenter);

			// Offers only active repair centers, bound to WoRcId.
			repairCenterLookup.EntityTypeName = "PelroDex.DataModel.MIVATIXRepairCenter";
			repairCenterLookup.FieldName = "WoRcId";
			repairCenterLookup.EntityLabelFieldName = "RcCode";
			repairCenterLookup.EntityNotesFieldName = "RcName";
			repairCenterLookup.AdditionalPredicateString = "RcActive == 1";
			repairCenterLookup.LabelFieldName = "RcName";
			// Copies the repair center's RcWcId into the work order type field. It is set to
			// notify even on blank values and to overwrite whatever type is already there.
			var typeListener = new MIVATIXNotificationListenerEntry ();
			typeListener.Target = typeField;
			typeListener.ValueFieldName = "RcWcId";
			typeListener.NotifyOnBlankValues = true;
			typeListener.ShouldOverwriteValue = true;
			repairCenterLookup.NotificationListeners.Add (typeListener);
			// Copies RcPriId into the priority field, with PriDescription as the shown label. It
			// too notifies on blanks and overwrites any existing priority. It is also flagged to
			// be treated as a manipulation of the target.
			var priorityListener = new MIVATIXNotificationListenerEntry ();
			priorityListener.Target = priField;
			priorityListener.ValueFieldName = "RcPriId";
			priorityListener.LabelFieldName = "PriDescription";
			priorityListener.TreatAsManipulation = true;
			priorityListener.NotifyOnBlankValues = true;
			priorityListener.ShouldOverwriteValue = true;
			repairCenterLookup.NotificationListeners.Add (priorityListener);
			stackLayout.Children.Add (repairCenterLookup);

			var lblRequestDate = new MIVATIXLabel ();
			lblRequestDate.SetValue (Label.TextProperty, "_Request Date");
			lblRequestDate.ControlName = "lblRequestDate";
			stackLayout.Children.Add (lblRequestDate);

			// The request date is stored on the page's own object, with time included.
			var txtRequestDate = new MIVATIXDatePicker ();
			txtRequestDate.FieldName = "WoRequestDate";
			txtRequestDate.ControlName = "txtRequestDate";
			txtRequestDate.IncludeTime = true;
			stackLayout.Children.Add (txtRequestDate);

			var lblFinishDate = new MIVATIXLabel ();
			lblFinishDate.SetValue (Label.TextProperty, "_Finish Date");
			lblFinishDate.ControlName = "lblFinishDate";
			stackLayout.Children.Add (lblFinishDate);

			// The finish date belongs to the task container, not the work order. It can be edited
			// only when CanSetFinishDateOnTask is true.
			var finishDatePicker = new MIVATIXDatePicker ();
			finishDatePicker.BusinessObjectContainer = wotask_bov;
			finishDatePicker.FieldName = "WotaskFinishDate";
			finishDatePicker.IncludeTime = true;
			finishDatePicker.EnableIf = "CanSetFinishDateOnTask == true";
			stackLayout.Children.Add (finishDatePicker);

			var lblCompletion = new MIVATIXLabel ();
			lblCompletion.SetValue (Label.TextProperty, "_Completion Date");
			lblCompletion.ControlName = "lblCompletion";
			stackLayout.Children.Add (lblCompletion);

			// The completion date is also a task value, gated by CanSetCloseDateOnTask, and it
			// rejects dates in the future.
			var completionDatePicker = new MIVATIXDatePicker ();
			completionDatePicker.BusinessObjectContainer = wotask_bov;
			completionDatePicker.FieldName = "WotaskCompletionDate";
			completionDatePicker.IncludeTime = true;
			completionDatePicker.EnableIf = "CanSetCloseDateOnTask == true";
			completionDatePicker.DisableFutureDates = true;
			stackLayout.Children.Add (completionDatePicker);

			var lblType = new MIVATIXLabel ();
			lblType.SetValue (Label.TextProperty, "_WO Type");
			lblType.ControlName = "lblType";
			stackLayout.Children.Add (lblType);

			// The type and subtype fields are linked in both directions: typeField names
			// subTypeField here, and subTypeField names typeField below. The type is stored in
			// WoWcCombinedId, and both fields are editable only when CanEditAllFields is 1.
			typeField.ControlName = "txtType";
			typeField.SubtypeField = subTypeField;
			typeField.FieldName = "WoWcCombinedId";
			typeField.EntityTypeName = "PelroDex.DataModel.MIVATIXWorkOrderType";
			typeField.EnableIf = "CanEditAllFields == 1";
			stackLayout.Children.Add (typeField);

			var lblSubType = new MIVATIXLabel ();
			lblSubType.SetValue (Label.TextProperty, "_WO Subtype");
			lblSubType.ControlName = "lblSubType";
			stackLayout.Children.Add (lblSubType);

			subTypeField.TypeField = typeField;
			subTypeField.EnableIf = "CanEditAllFields == 1";
			stackLayout.Children.Add (subTypeField);

			var lblStatus = new MIVATIXLabel ();
			lblStatus.SetValue (Label.TextProperty, "_Status");
			lblStatus.ControlName = "lblStatus";
			stackLayout.Children.Add (lblStatus);

			// The status lookup stores the status description itself in WoStatus, because the
			// value field is SsDescription, not an id. Free text is allowed, and only statuses
			// flagged for work orders are listed.
			var txtStatus = new MIVATIXTextFieldLookup ();
			txtStatus.FieldName = "WoStatus";
			txtStatus.ControlName = "txtStatus";
			txtStatus.EntityTypeName = "PelroDex.DataModel.MIVATIXStatus";
			txtStatus.EntityLabelFieldName = "SsDescription";
			txtStatus.EntityValueFieldName = "SsDescription";
			txtStatus.EntityNotesFieldName = "SsCode";
			txtStatus.LabelFieldName = "WoStatus";
			txtStatus.IsFreeformAllowed = true;
			txtStatus.AdditionalPredicateString = "SsWorkOrder == 1";
			stackLayout.Children.Add (txtStatus);

			var lblPriority = new MIVATIXLabel ();
			lblPriority.SetValue (Label.TextProperty, "_Priority");
			lblPriority.ControlName = "lblPriority";
			stackLayout.Children.Add (lblPriority);

			// Priority is stored by id in WoPriId and is editable only when CanEditAllFields is 1.
			// It can still receive a value from the repair center listener.
			priField.ControlName = "txtPriority";
			priField.FieldName = "WoPriId";
			priField.EntityTypeName = "PelroDex.DataModel.MIVATIXPriority";
			priField.EntityLabelFieldName = "PriDescription";
			priField.EntityNotesFieldName = "PriCode";
			priField.LabelFieldName = "PriDescription";
			priField.EnableIf = "CanEditAllFields == 1";
			stackLayout.Children.Add (priField);

			var lblTaskBrowse = new MIVATIXLabel ();
			lblTaskBrowse.SetValue (Label.TextProperty, "_Task");
			// This label carries the work order task screen name rather than this page's name.
			lblTaskBrowse.ScreenName = "mGOWorkOrderTask";
			lblTaskBrowse.ControlName = "lblTaskBrowse";
			stackLayout.Children.Add (lblTaskBrowse);

			// The task code is saved into the task container. The listener copies the chosen job's
			// FoDescription into task_description, which is bound to the same container under the
			// same field name.
			var txtTaskCode = new MIVATIXTextFieldLookup ();
			txtTaskCode.FieldName = "WotaskFoId";
			txtTaskCode.ControlName = "txtTaskCode";
			txtTaskCode.EntityTypeName = "PelroDex.DataModel.MIVATIXJobLibrary";
			txtTaskCode.EntityLabelFieldName = "FoCode";
			txtTaskCode.EntityValueFieldName = "Id";
			txtTaskCode.EntityNotesFieldName = "FoDescription";
			txtTaskCode.AdditionalPredicateString = "(FoActive == true)";
			txtTaskCode.LabelFieldName = "FoCode";
			txtTaskCode.BusinessObjectContainer = wotask_bov;
			var taskDescriptionListener = new MIVATIXNotificationListenerEntry ();
			taskDescriptionListener.Target = task_description;
			taskDescriptionListener.ValueFieldName = "FoDescription";
			txtTaskCode.NotificationListeners.Add (taskDescriptionListener);
			stackLayout.Children.Add (txtTaskCode);

			// The task description is read-only and filled only by the task code listener.
			task_description.FieldName = "FoDescription";
			task_description.IsEnabled = false;
			task_description.BusinessObjectContainer = wotask_bov;
			stackLayout.Children.Add (task_description);

			var lblTrade = new MIVATIXLabel ();
			lblTrade.SetValue (Label.TextProperty, "_trade");
			lblTrade.ControlName = "lblTrade";
			stackLayout.Children.Add (lblTrade);

			// The trade goes into its own container and becomes required whenever ForceTrades is
			// true.
			var txtTrade = new MIVATIXTextFieldLookup ();
			txtTrade.FieldName = "WotradeFtrId";
			txtTrade.ControlName = "txtTrade";
			txtTrade.EntityTypeName = "PelroDex.DataModel.MIVATIXTrade";
			txtTrade.EntityLabelFieldName = "FtrDescription";
			txtTrade.BusinessObjectContainer = Trade_bov;
			txtTrade.AlwaysRequireIf = "(ForceTrades == true)";
			stackLayout.Children.Add (txtTrade);

			var lblTechnician = new MIVATIXLabel ();
			lblTechnician.SetValue (Label.TextProperty, "_tech");
			lblTechnician.ControlName = "lblTechnician";
			stackLayout.Children.Add (lblTechnician);

			// The technician is stored in the schedule container.
			techField.FieldName = "WosWkId";
			techField.ControlName = "txtTechnician";
			techField.EntityTypeName = "PelroDex.DataModel.MIVATIXPersonnel";
			techField.EntityLabelFieldName = "WkLastFirstName";
			techField.EntityValueFieldName = "Id";
			techField.EntityNotesFieldName = "WkNumber";
			techField.AdditionalPredicateString = "(WkActive == true)";
			techField.BusinessObjectContainer = Schedule_bov;
			// Picking a technician copies their WkShftId into the shift field as its default.
			var shiftListener = new MIVATIXNotificationListenerEntry ();
			shiftListener.Target = shiftField;
			shiftListener.ValueFieldName = "WkShftId";
			techField.NotificationListeners.Add (shiftListener);
			stackLayout.Children.Add (techField);

			var lblShift = new MIVATIXLabel ();
			lblShift.SetValue (Label.TextProperty, "_shift");
			lblShift.ControlName = "lblShift";
			stackLayout.Children.Add (lblShift);

			// The shift is tied to the technician as its parent, needs a technician value first,
			// and is required once WosWkId is set. For example, choosing a technician fills in
			// that technician's shift and makes a shift mandatory; with no technician, no shift is
			// required.
			shiftField.ParentControl = techField;
			shiftField.FieldName = "WosShftId";
			shiftField.ControlName = "txtShift";
			shiftField.EntityTypeName = "PelroDex.DataModel.MIVATIXShifts";
			shiftField.EntityLabelFieldName = "ShftDescription";
			shiftField.EntityNotesFieldName = "ShftCode";
			shiftField.IsParentControlValueRequired = true;
			shiftField.AlwaysRequireIf = "(WosWkId != nil)";
			shiftField.BusinessObjectContainer = Schedule_bov;
			stackLayout.Children.Add (shiftField);

			// A task-level checkbox bound through the task container, with its own caption control
			// name.
			var chkAssignedToSelf = new MIVATIXCheckboxField ();
			chkAssignedToSelf.BusinessObjectContainer = wotask_bov;
			chkAssignedToSelf.FieldName = "WotaskAssignedToMyself";
			chkAssignedToSelf.ControlName = "chkAssignedToSelf";
			chkAssignedToSelf.Text = "_Assigned to Self";
			chkAssignedToSelf.TextControlName = "lblAssignedToSelf";
			stackLayout.Children.Add (chkAssignedToSelf);

			var lblRequest = new MIVATIXLabel ();
			lblRequest.SetValue (Label.TextProperty, "_request");
			lblRequest.ControlName = "lblRequest";
			stackLayout.Children.Add (lblRequest);

			// Free text for WoActionRequested on the page's own object.
			var txtRequest = new MIVATIXMultilineEntry ();
			txtRequest.FieldName = "WoActionRequested";
			txtRequest.ControlName = "txtRequest";
			stackLayout.Children.Add (txtRequest);

			// A styled section heading (bold, size 18, centered, with 10 units of space above and
			// below) that separates the task comment inputs from the fields above.
			var lblTaskComments = new MIVATIXLabel ();
			lblTaskComments.SetValue (Label.TextProperty, "_Task Comments");
			lblTaskComments.ControlName = "lblTaskComments";
			lblTaskComments.SetValue (Label.FontAttributesProperty, FontAttributes.Bold);
			lblTaskComments.SetValue (Label.FontSizeProperty, 18d);
			lblTaskComments.SetValue (Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
			lblTaskComments.SetValue (View.MarginProperty, new Thickness (0, 10, 0, 10));
			stackLayout.Children.Add (lblTaskComments);

			var lblAction = new MIVATIXLabel ();
			lblAction.SetValue (Label.TextProperty, "_Action");
			lblAction.ScreenName = "mGOWorkOrderTaskComments";
			lblAction.ControlName = "lblAction";
			stackLayout.Children.Add (lblAction);

			// The action lookup and the comment text below both bind through ActComment_bov, so
			// together they form one task comment.
			var txtTaskCommentAction = new MIVATIXTextFieldLookup ();
			txtTaskCommentAction.ControlName = "txtTaskCommentAction";
			txtTaskCommentAction.EntityTypeName = "PelroDex.DataModel.MIVATIXAction";
			txtTaskCommentAction.EntityLabelFieldName = "AtAction";
			txtTaskCommentAction.BusinessObjectContainer = ActComment_bov;
			stackLayout.Children.Add (txtTaskCommentAction);

			var txtTaskComments = new MIVATIXMultilineEntry ();
			txtTaskComments.FieldName = "WotComment";
			txtTaskComments.ControlName = "txtTaskComments";
			txtTaskComments.BusinessObjectContainer = ActComment_bov;
			stackLayout.Children.Add (txtTaskComments);

			// The page content is assigned only after every child has been added to the stack.
			scrollView.Content = stackLayout;
			InteriorContent = scrollView;
		}
	}
}
