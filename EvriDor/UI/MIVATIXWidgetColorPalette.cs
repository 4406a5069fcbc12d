/*
 * Central colors and sizes for widgets. Instance palettes bundle border, background, text,
 * separator and button text colors, while static fields hold app-wide colors and dimensions that
 * other widgets read, such as EnabledTextColor in lookup rows.
 */
using Xamarin.Forms;

namespace EvriDor.UI
{
	public class MIVATIXWidgetColorPalette
	{
		public Color BorderColor { get; set; } = Color.FromHex("9A9A9A");
		public Color BackgroundColor { get; set; } = Color.LightGray;
		public Color TextColor { get; set; } = Color.Black;
		public Color SeparatorColor { get; set; } = Color.WhiteSmoke;
		public Color ButtonTextColor { get; set; } = Color.White;

		public static Color ERROR_COLOR = Color.FromHex("E80000");
		public static Color EDITOR_TOOLBAR_COLOR = Color.FromHex("212121");
		public static Color PRIMARY_BLUE = Color.FromHex("#167CBC");
		public static Color PRIMARY_BLUE_DARK = Color.FromHex("#1169A0");
		public static Color ICON_COLOR = Color.FromHex("404246");
		public static Color DISABLED_ICON_COLOR = Color.FromHex("8c95a0");
		public static Color SWITCH_TRACK_ON_COLOR = Color.FromHex("ABC5DE");
		public static Color SWITCH_TRACK_OFF_COLOR = Color.FromHex("959696");
		public static Color SWITCH_THUMB_ON_COLOR = Color.FromHex("1976D2");
		public static Color SWITCH_THUMB_OFF_COLOR = Color.FromHex("DEDEDE");
		/// <summary>
		/// Color is a struct, so this copies PRIMARY_BLUE's value at type initialization;
		/// reassigning PRIMARY_BLUE later does not change it.
		/// </summary>
		public static Color TAB_BAR_BACKGROUND_COLOR = PRIMARY_BLUE;
		public static Color UNSELECTED_TAB_COLOR = Color.FromHex("90CAF9");
		public static int WIDGET_CORNER_RADIUS = 5;
		public static int WIDGET_HEIGHT = 40;
		public static int WIDGET_INTERNAL_PADDING = 3;

		public static Color PUSHED_BACKGROUND_COLOR = Color.WhiteSmoke;

		public static Color? ContentPageBackgroundColor = Color.FromHex("FCFCFC");

		public static Color ListingViewEvenRowColor = Color.WhiteSmoke;
		public static Color ListingViewOddRowColor = Color.White;
		/// <summary>
		/// No value is assigned, so this stays null unless set elsewhere.
		/// </summary>
		public static Color? ListingViewSelectedRowColor;

		public static Color DisabledFieldBackgroundColor = Color.FromHex("e6e8eb");
		public static Color EnabledFieldBackgroundColor = Color.White;
		public static Color EnabledTextColor = Color.FromHex("333333");
		public static Color DisabledTextColor = Color.FromHex("53585f");

		public static Color LabelTextColor = Color.FromHex("4A4B4B");
		public static Color ListDataColor = Color.FromHex("333333");
		/// <summary>
		/// Like the tab bar color, these copy the current values of fields declared above them, in
		/// declaration order.
		/// </summary>
		public static Color MIVATIXButtonTextColor = LabelTextColor;
		public static Color MIVATIXButtonBorderColor = Color.FromHex("cccfd3");
		public static Color MIVATIXButtonBackgroundColor = EnabledFieldBackgroundColor;

		/// <summary>
		/// Preset palettes are built once and shared. Since the palette is a class, changing a
		/// property on one preset changes it for every widget using that preset.
		/// </summary>
		public static MIVATIXWidgetColorPalette EnabledEnterable = new MIVATIXWidgetColorPalette
		{
			BackgroundColor = EnabledFieldBackgroundColor,
			TextColor = EnabledTextColor,
			ButtonTextColor = Color.DarkGray
		};

		public static MIVATIXWidgetColorPalette EnabledNonEnterable = new MIVATIXWidgetColorPalette
		{
			BackgroundColor = EnabledFieldBackgroundColor,
			TextColor = EnabledTextColor,
			ButtonTextColor = LabelTextColor
		};

		public static MIVATIXWidgetColorPalette Disabled = new MIVATIXWidgetColorPalette
		{
			BackgroundColor = DisabledFieldBackgroundColor,
			TextColor = DisabledTextColor,
			SeparatorColor = Color.Transparent,
			ButtonTextColor = Color.LightGray
		};

		public static Color RPBlue = Color.FromHex("2F6F95");
	}

}
