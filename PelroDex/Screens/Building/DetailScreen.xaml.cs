/*
 * A building detail page that shows a primary "show on map" toolbar item only when the assigned
 * building allows it, and pushes a map page for that building when the item is selected. SetupUI
 * runs from AfterBusinessObjectAssignment, so the toolbar updates whenever a business object is
 * assigned.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor;
using EvriDor.UI;
using PelroDex.DataModel;

namespace PelroDex.Screens.Building
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailScreen : MIVATIXDetailPage
    {
        public DetailScreen()
        {
            InitializeComponent();
        }

        public void SetupUI()
        {
            // Removing the item first means repeated assignments never add it twice, and it stays
            // hidden when the flag is not true.
            AdditionalToolbarItems.Remove(showonmap);
            if ((BusinessObject as MIVATIXBuilding).CanViewShowOnMap == true)
            {
                showonmap.Order = ToolbarItemOrder.Primary;
                AdditionalToolbarItems.Add(showonmap);
            }
        }

        public override void AfterBusinessObjectAssignment()
        {
            base.AfterBusinessObjectAssignment();
            SetupUI();
        }

        public async void ShowOnMapSelected(object o, EventArgs e)
        {
            MIVATIXBuilding building = this.BusinessObject as MIVATIXBuilding;
            // This builds a three-line address: street, then "City, State Zip", then country.
            string address = string.Concat(building.FbAddress1, "\n", building.FbCity, ", ", building.FbStateCode, " ",
                                           building.FbZip, "\n", building.CountryName);
            MIVATIXMapPage mapPage = await MIVATIXUtility.ShowOnMap(building.FbName, building.FbXCoordinate, building.FbYCoordinate, address);
            // If ShowOnMap returns no page, nothing is pushed.
            if (mapPage != null)
            {
                await this.Navigation.PushAsync(mapPage);
            }
        }
    }
}
