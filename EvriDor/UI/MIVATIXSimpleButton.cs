/*
 * Builds a button whose only content is one centered label: white 14-point text on a blue
 * background 36 high, with a transparent border. The text, screen name, control name and
 * Langstring properties all read and write that inner label, so translating the button really
 * translates the label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvriDor.UI
{
    /// <summary>
    /// A version of MIVATIXButton that has just a label inside it
    /// </summary>
    public class MIVATIXSimpleButton : MIVATIXViewButton, ITMAUsesLangstring
    {
        public MIVATIXLabel TextLabel { get; set; }

        public MIVATIXSimpleButton()
        {
            TextLabel = new MIVATIXLabel();
            TextLabel.VerticalOptions = LayoutOptions.Center;
            TextLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            TextLabel.TextColor = Color.White;
            TextLabel.FontSize = 14;
            this.BackgroundColor = Color.FromHex("167CBC");
            this.BorderColor = Color.Transparent;
            this.HeightRequest = 36;
            // The label is styled before it becomes Content; if Content is later replaced, the
            // forwarding properties still change TextLabel, but it is no longer shown.
            this.Content = TextLabel;
        }

        public bool ShouldSuppressAutoDisable { get; set; }

        //Forwards to TextLabel
        public string Text { get { return TextLabel.Text; } set { TextLabel.Text = value; } }
        public string ScreenName { get { return TextLabel.ScreenName; } set { TextLabel.ScreenName = value; } }
        public string ControlName { get { return TextLabel.ControlName; } set { TextLabel.ControlName = value; } }
        public DataModel.MIVATIXLangstring Langstring { get { return TextLabel.Langstring; } set { TextLabel.Langstring = value; } }
    }
}
