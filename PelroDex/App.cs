/*
 * Configures the shared framework state before anything else runs. It sets the assembly name, the
 * list of business object types, and the delegate that builds the menu. It then loads any stored
 * sign-in, boots, and picks the first page from that sign-in. The menu shows fixed entries,
 * entries gated by module flags, and system actions that act only when the current page is the
 * Dashboard.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.Screens;

namespace PelroDex
{
	/// <summary>
	/// The application: registers the app's business objects and menu with the framework, boots
	/// it, and opens the login screen, or the Dashboard when a sign-in is stored.
	/// </summary>
	public class App : Application
	{
		public App()
		{
			// A name that was already set is kept.
			if (MIVATIXUtility.ApplicationAssemblyName == null)
			{
				MIVATIXUtility.ApplicationAssemblyName = "PelroDex";
			}
			// Takes every concrete MIVATIXBusinessObject subclass in PelroDex.DataModel, sorted by
			// full name so the order is the same on every run. MIVATIXEmail and MIVATIXSignature
			// are then appended last.
			MIVATIXUtility.ApplicationDataTypes = typeof(App).Assembly.GetTypes()
				.Where(t => t.Namespace == "PelroDex.DataModel" && !t.IsAbstract && t.IsSubclassOf(typeof(MIVATIXBusinessObject)))
				.OrderBy(t => t.FullName)
				.Concat(new[] { typeof(MIVATIXEmail), typeof(MIVATIXSignature) })
				.ToList();
			// Passed as a delegate, so the module flags are read whenever the menu is built rather
			// than now.
			MIVATIXUtility.NavigationItemRetriever = MenuItems;

			// Read before Boot. Its result chooses the first page below.
			bool signedIn = MIVATIXUtility.LoadUserdataFromProperties();
			MIVATIXUtility.Boot(this);

			if (signedIn)
			{
				// The stored sign-in's langstrings come from the local table.
				MIVATIXUtility.LoadLangstrings(MIVATIXUtility.LanguageCode);
				// A stored sign-in goes straight to the Dashboard through SetupMainPage, while a
				// new session gets the login screen in a NavigationPage.
				MIVATIXUtility.SetupMainPage(new MIVATIXDashboard());
			}
			else
			{
				MainPage = new NavigationPage(new MIVATIXLoginScreen());
			}
		}

		/// <summary>
		/// The time the assembly was built, in UTC.
		/// </summary>
		public static DateTime GetBuildDate(Assembly assembly)
		{
			// Uses the last write time of the assembly file, so copying or touching the file
			// changes the result.
			return File.GetLastWriteTimeUtc(assembly.Location);
		}

		/// <summary>
		/// One menu item per screen; modules the sign-in didn't grant are left out.
		/// </summary>
		static List<MIVATIXNavigationItem> MenuItems()
		{
			// Home and the system entries set ShouldShowAlways. Entries made by Item instead carry
			// ScreenNameForMenuAccess, the name menu access is checked against.
			var items = new List<MIVATIXNavigationItem>
			{
				new MIVATIXNavigationItem { Title = "Home", ScreenName = "mGOHome", ControlName = "title", ShouldShowAlways = true },
				Item("Work Orders", "mGOWorkOrderBrowse", "mGOWorkOrder", typeof(Screens.WorkOrder.WorkOrder.ListingScreen)),
				Item("WO Task Queue", "mGOWorkOrderTaskQueueBrowse", "mGOWorkOrderTaskQueue", typeof(Screens.WorkOrder.Queue.ListingScreen)),
				Item("WO History", "mGOWorkOrderHistoryBrowse", "mGOWorkOrderHistory", typeof(Screens.WorkOrder.History.ListingScreen)),
				Item("Labor", "mGOLaborBrowse", "mGOLabor", typeof(Screens.QuickPost.Labor.ListingScreen)),
				Item("Parts", "mGOPartsBrowse", "mGOParts", typeof(Screens.QuickPost.Material.ListingScreen)),
				Item("Other Charges", "mGOOtherBrowse", "mGOOther", typeof(Screens.QuickPost.Other.ListingScreen)),
				Item("Test Items", "mGOTestItemsBrowse", "mGOTestItems", typeof(Screens.QuickPost.TestItem.ListingScreen)),
				Item("Meter Readings", "mGOMetersIdentity", "mGOMeters", typeof(Screens.QuickPost.Meter.ListingScreen)),
				Item("Utility Meter Readings", "mGOQPUtilityMeterBrowse", "mGOQPUtilityMeter", typeof(Screens.QuickPost.UtilityMeter.ListingScreen))
			};
			// Each module flag counts as granted when it is above zero. For example,
			// HasMobileGeneralInspection 0 leaves the General Inspections entry out.
			if (MIVATIXUtility.HasMobileGeneralInspection > 0)
			{
				items.Add(Item("General Inspections", "mGOGenInspectionBrowse", "mGOGenInspection", typeof(Screens.GeneralInspection.ListingScreen)));
			}
			if (MIVATIXUtility.HasMobileRoomInspections > 0)
			{
				items.Add(Item("Room Inspections", "mGORoomInspectionsBrowse", "mGORoomInspections", typeof(Screens.RoomInspection.ListingScreen)));
			}
			if (MIVATIXUtility.HasMobileCustodial > 0)
			{
				items.Add(Item("Custodial Inspections", "mGOCDCustodialInspectionBrowse", "mGOCDCustodialInspection",
					MIVATIXUtility.IsRefresh ? typeof(Screens.CDCustodialRefresh.CDListRefresh) : typeof(Screens.CDCustodialInspection.ListingScreen)));
			}
			items.Add(Item("Equipment", "mGOEquipmentBrowse", "mGOEquipment", typeof(Screens.Inventory.Equipment.ListingScreen)));
			items.Add(Item("Assets", "mGOAssetBrowse", "mGOAsset", typeof(Screens.Inventory.Asset.ListingScreen)));
			items.Add(Item("Vehicles", "mGOVehicleBrowse", "mGOVehicle", typeof(Screens.Inventory.Vehicle.ListingScreen)));
			if (MIVATIXUtility.HasBiomed > 0)
			{
				items.Add(Item("Biomed Equipment", "mGOBiomedBrowse", "mGOBiomed", typeof(Screens.Inventory.BiomedEquipment.ListingScreen)));
			}
			if (MIVATIXUtility.HasIT > 0)
			{
				items.Add(Item("IT Equipment", "mGOITEquipmentBrowse", "mGOITEquipment", typeof(Screens.Inventory.ITEquipment.ListingScreen)));
			}
			items.Add(Item("Areas", "mGOAreaBrowse", "mGOArea", typeof(Screens.Inventory.Area.ListingScreen)));
			items.Add(Item("Buildings", "mGOBuildingBrowse", "mGOBuilding", typeof(Screens.Building.ListingScreen)));
			// One flag adds all three materials entries together.
			if (MIVATIXUtility.HasMaterialsMgmt > 0)
			{
				items.Add(Item("Part Inventory", "mGOPartInventoryBrowse", "mGOPartInventory", typeof(Screens.PartInventory.ListingScreen)));
				items.Add(Item("Part Disbursement", "mGOPartDisbursementBrowse", "mGOPartDisbursement", typeof(Screens.PartDisbursement.ListingScreen)));
				items.Add(Item("PO Receiving", "mGOPOReceivingBrowse", "mGOPOReceiving", typeof(Screens.POReceiving.ListingScreen)));
			}
			items.Add(new MIVATIXNavigationItem { Title = "Data Manager", ScreenName = "iPadDataManager", ControlName = "windowTitle", ShouldShowAlways = true, PageType = typeof(MIVATIXDataManagerScreen) });
			// These entries run an action instead of opening a page. The "as" cast with "?." means
			// the click does nothing unless the current page is the Dashboard.
			items.Add(new MIVATIXNavigationItem { Title = "Reload Static Data", ScreenName = "iPadSystemButtons", ControlName = "btnRefreshStaticData", ShouldShowAlways = true,
				ClickAction = (page, item) => (page as MIVATIXDashboard)?.ReloadStaticDataClicked(item, EventArgs.Empty) });
			items.Add(new MIVATIXNavigationItem { Title = "Pause / Resume Sync", ScreenName = "iPadSystemButtons", ControlName = "btnToggleBackgroundQueue", ShouldShowAlways = true,
				ClickAction = (page, item) => (page as MIVATIXDashboard)?.ToggleBackgroundQueueClicked(item, EventArgs.Empty) });
			items.Add(new MIVATIXNavigationItem { Title = "About", ScreenName = "mGOAbout", ControlName = "title", ShouldShowAlways = true, PageType = typeof(Screens.About.AboutPage) });
			items.Add(new MIVATIXNavigationItem { Title = "Log Out", ScreenName = "iPadSystemButtons", ControlName = "btnLogout", ShouldShowAlways = true,
				ClickAction = (page, item) => (page as MIVATIXDashboard)?.LogoutButtonClicked(item, EventArgs.Empty) });
			return items;
		}

		/// <summary>
		/// Entries built here use the "title" control name and are not marked ShouldShowAlways.
		/// </summary>
		static MIVATIXNavigationItem Item(string title, string screenName, string menuAccess, Type pageType)
		{
			return new MIVATIXNavigationItem { Title = title, ScreenName = screenName, ControlName = "title", ScreenNameForMenuAccess = menuAccess, PageType = pageType };
		}
	}
}
