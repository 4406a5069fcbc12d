/*
 * Button that carries an arbitrary object in a bindable ExtraData property, so a click handler can
 * read data attached to the button.
 */
using Xamarin.Forms;
namespace EvriDor.UI
{
	internal class ButtonWithData : Button
    {
    	public ButtonWithData ()
    	{
    	}
    	public static readonly BindableProperty ExtraDataProperty =
          BindableProperty.Create (
            propertyName: "ExtraData",
            returnType: typeof (object),
            declaringType: typeof (ButtonWithData),
            defaultValue: default (object),
            defaultBindingMode: BindingMode.TwoWay);
        /// <summary>
        /// Goes through GetValue/SetValue so bindings, which default to two-way, see each change.
        /// </summary>
        public object ExtraData {
          get {
            return GetValue (ExtraDataProperty);
          }
          set {
            SetValue (ExtraDataProperty, value);
          }
    	}
    }
}
