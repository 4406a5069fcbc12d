/*
 * Gives a StackLayout default padding of 5 on the left, top and right and 10 at the bottom, holds
 * translation and form-field metadata, and passes change notifications down to its direct
 * children.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvriDor.UI
{
    /// <summary>
    /// A StackLayout with default values and translation and notification abilities built in
    /// </summary>
    public class MIVATIXStackLayout : StackLayout, ITMAUsesLangstring, ITMANotificationListener
    {
        public MIVATIXStackLayout() : base()
        {
            Padding = new Thickness(5, 5, 5, 10);
        }

        public string ScreenName { get; set; }
        public string ControlName { get; set; }
        public DataModel.MIVATIXLangstring Langstring { get; set; }

        public string FieldName { get; set; }
        public bool IsRequired { get; set; }

        /// <summary>
        /// Sends the notification unchanged to each direct child that is a listener and skips the
        /// others. Deeper descendants hear it only if their parent passes it on, and overrides may
        /// choose not to.
        /// </summary>
        public virtual void ReceiveChangeNotification(object o, object selectedObject, object selectedValue, string selectedLabel, MIVATIXNotificationListenerEntry n)
        {
            foreach (View c in Children)
            {
                ITMANotificationListener listen = c as ITMANotificationListener;
                if (listen != null)
                {
                    listen.ReceiveChangeNotification(o, selectedObject, selectedValue, selectedLabel, n);
                }
            }
        }
    }
}
