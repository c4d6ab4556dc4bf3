/*
 * The attached properties Text and TextFormat let XAML fill one of an element's own dependency
 * properties from a resource in the dictionary at Source. Text has the form Name(Key), for example
 * Content(AppTitle): Key is looked up in that dictionary, and the public static field NameProperty
 * on the element's type or a base type names the target property. The resource is formatted with
 * TextFormat when one is set, otherwise converted with ToString. Source must be set before these
 * attached properties, since changing Source later reapplies nothing.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;

namespace Wellevia.Windows
{
    public static class Customization
    {
        /// <summary>
        /// Group 1 is the property name and group 2 the resource key; text with spaces, dots or
        /// anything else fails to match and leaves the element unchanged.
        /// </summary>
        private static Regex m_Regex = new Regex(@"^([A-Za-z_][A-Za-z_0-9]*)\(([A-Za-z_][A-Za-z_0-9]*)\)$");

        /// <summary>
        /// Both attached properties call this, so setting either one applies the text again. Without
        /// Text there is nothing to apply yet.
        /// </summary>
        private static void OnTextChanged(DependencyObject obj)
        {
            Match match = m_Regex.Match(GetText(obj) ?? string.Empty);
            if (match.Success)
            {
                var resource = FindResource(match.Groups[2].Value);
                if (resource != null)
                {
                    // FlattenHierarchy finds inherited registrations, so Content(...) on a Button
                    // resolves ContentControl.ContentProperty.
                    FieldInfo fi = obj.GetType().GetField(match.Groups[1].Value + "Property", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                    if (fi != null)
                    {
                        DependencyProperty dp = fi.GetValue(null) as DependencyProperty;
                        if (dp != null)
                        {
                            string format = GetTextFormat(obj);
                            // For example, TextFormat "Hello {0}" with the resource "World" sets
                            // "Hello World".
                            obj.SetValue(dp, format != null ? string.Format(format, resource) : resource.ToString());
                        }
                    }
                }
            }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string), typeof(Customization), new PropertyMetadata((d, e) => OnTextChanged(d)));

        public static string GetText(DependencyObject obj)
        {
            return (string)obj.GetValue(TextProperty);
        }

        public static void SetText(DependencyObject obj, string value)
        {
            obj.SetValue(TextProperty, value);
        }

        public static readonly DependencyProperty TextFormatProperty =
            DependencyProperty.RegisterAttached("TextFormat", typeof(string), typeof(Customization), new PropertyMetadata((d, e) => OnTextChanged(d)));

        public static string GetTextFormat(DependencyObject obj)
        {
            return (string)obj.GetValue(TextFormatProperty);
        }

        public static void SetTextFormat(DependencyObject obj, string value)
        {
            obj.SetValue(TextFormatProperty, value);
        }

        public static Uri Source { get; set; }

        private static object FindResource(object resourceKey)
        {
            if (Source != null)
            {
                try
                {
                    // A fresh dictionary is loaded from Source on every lookup; a failed load is
                    // swallowed and a missing key yields null, so nothing is set.
                    return new ResourceDictionary { Source = Source }[resourceKey];
                }
                catch
                {
                }
            }

            return null;
        }
    }
}
