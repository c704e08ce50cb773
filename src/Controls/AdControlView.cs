/*
 * Defines a Xamarin.Forms view with no content of its own, exposing one bindable string property,
 * AdUnitId, which defaults to null.
 */
using Xamarin.Forms;

namespace Encrypt_Files.Controls
{
    public class AdControlView : View
    {
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create(
    propertyName: "AdUnitId",
    returnType: typeof(string),
    declaringType: typeof(AdControlView),
    defaultValue: default(string));

        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set { SetValue(AdUnitIdProperty, value); }
        }
    }
}
