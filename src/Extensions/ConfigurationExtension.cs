/*
 * Lets XAML read a public static property of Helpers.Configuration by name, using reflection at
 * the time the markup value is provided.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Extensions
{
    [ContentProperty("Key")]
    public class ConfigurationExtension : IMarkupExtension
    {
        public string Key
        {
            get;
            set;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // If Key names no public property, GetProperty returns null and the chained GetValue
            // call throws. The null target only works for static properties.
            return typeof(Helpers.Configuration)
                .GetProperty(Key)
                .GetValue(null);
        }
    }
}
