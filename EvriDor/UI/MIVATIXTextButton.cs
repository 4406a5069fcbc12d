/*
 * Button whose content is a single centered text label, exposed through TextLabel so callers can
 * set its text and style.
 */
using Xamarin.Forms;

namespace EvriDor.UI
{
	public class MIVATIXTextButton : MIVATIXViewButton
	{
        public Label TextLabel
        {
            get;
            set;
        }

		public MIVATIXTextButton()
		{
            TextLabel = new Label();
			TextLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
			TextLabel.HorizontalOptions = LayoutOptions.Center;
			Content = TextLabel;
		}
	}
}
