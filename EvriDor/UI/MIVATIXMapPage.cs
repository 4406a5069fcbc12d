/*
 * Builds a map page centred on the Lat and Lon values, which must be set before PageDidLoad runs.
 * It places one pin labelled with the page title and the address.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace EvriDor.UI
{
	public class MIVATIXMapPage : MIVATIXContentPage
	{
		public double Lat { get; set; }
		public double Lon { get; set; }
		public string Address { get; set; }
	

		public override void PageDidLoad()
		{
			var pos = new Position(Lat, Lon);

			// The view spans 0.3 miles around the pin. FillAndExpand lets the map grow past its
			// 100-unit height request to fill the stack.
			var map = new Xamarin.Forms.Maps.Map(MapSpan.FromCenterAndRadius(pos, Distance.FromMiles(0.3)))
			{ IsShowingUser = true, HeightRequest = 100, WidthRequest = 960, VerticalOptions = LayoutOptions.FillAndExpand };

			var pin = new Pin
			{
				Position = pos,
				Label = Title,
				Address = (Address ?? "")
			};
			map.Pins.Add(pin);

			var sl = new StackLayout { Spacing = 0 };
			sl.Children.Add(map);

			Content = sl; 
		}
	}
}
