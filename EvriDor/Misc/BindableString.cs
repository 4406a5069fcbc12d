/*
 * Holds one string as a Xamarin.Forms bindable property, so bindings can observe changes to it.
 */
using Xamarin.Forms;

namespace EvriDor.Misc
{
    public class BindableString: BindableObject
    {
        public BindableString()
        {
        }

        public BindableString(string val)
        {
            Value = val;
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The default is null, so the parameterless constructor leaves Value null; OneWay is the
        /// default binding mode.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(
                "Value", typeof(string), typeof(BindableString), default(string),
                BindingMode.OneWay
                );

    }

}
