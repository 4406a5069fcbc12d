/*
 * A frame used as a tappable button: a single tap briefly shows PushedBackgroundColor, then raises
 * Activated.
 */
using System;
using Xamarin.Forms;

namespace EvriDor.UI
{
	public class MIVATIXViewButton : Frame
	{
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
		public Color? PushedBackgroundColor { get; set; } = Color.FromHex("#176DC1");
		public event EventHandler Activated;

		public MIVATIXViewButton()
		{
			var tapper = new TapGestureRecognizer();
			tapper.NumberOfTapsRequired = 1;
			this.GestureRecognizers.Add(tapper);
			tapper.Tapped += (o, e) =>
			{
				// The pressed color is shown and the prior background is restored 100 ms later on
				// the main thread. A null PushedBackgroundColor skips the flash, but Activated
				// still fires, and it fires before the color is restored.
				if (PushedBackgroundColor != null)
				{
					var original_color = (Color)PushedBackgroundColor;
					var oldcolor = this.BackgroundColor;
					this.BackgroundColor = original_color;
					MIVATIXUtility.RunOnMainThreadAfterDelay(100, () =>
					{
						this.BackgroundColor = oldcolor;
					});
				}

				Activated?.Invoke(this, e);
			};
		}
	}
}
