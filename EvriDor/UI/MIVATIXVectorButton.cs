/*
 * A button that carries an icon source string and a bindable ExtraData slot. It raises a change
 * notification for Source so observers see each new value, and it defaults to 16 by 16.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace EvriDor.UI
{
	public class MIVATIXVectorButton : Xamarin.Forms.Button, INotifyPropertyChanged
	{
		string _source;

		public static readonly BindableProperty ExtraDataProperty =
			BindableProperty.Create("ExtraData",
									typeof(object),
									typeof(ButtonWithData), null,
									BindingMode.TwoWay, null, null, null, null,
									bindable => null);
		public object ExtraData
		{
			get { return GetValue(ExtraDataProperty); }
			set { SetValue(ExtraDataProperty, value); }
		}
		public MIVATIXVectorButton()
		{
			WidthRequest = 16;
			HeightRequest = 16;
		}
		public bool ShouldSuppressAutoDisable { get; set; }
		public string Source
		{
			get { return _source; }
			set
			{
				_source = value;
				this.OnPropertyChanged("Source");
			}
		}
	}
}
