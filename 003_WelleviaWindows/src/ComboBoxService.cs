/*
 * Lets XAML set a maximum length and a character casing on a ComboBox through two attached
 * properties, whose values are copied onto the TextBox named PART_EditableTextBox inside the combo
 * box's template. Each property's change callback looks up that text box and assigns the value to
 * it. When the template is still null, the callback hooks Loaded instead, and the Loaded handler
 * re-reads the current attached value, applies it and unhooks itself. If the template has no text
 * box of that name, nothing is applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Wellevia.Windows
{
    public static class ComboBoxService
    {
        /// <summary>
        /// No default is given, so the default is 0. As with any dependency property, the callback
        /// runs only when the value changes, so setting 0 on a fresh ComboBox applies nothing.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.RegisterAttached( "MaxLength", typeof( Int32 ), typeof( ComboBoxService ),
                new PropertyMetadata( ( d, e ) => OnMaxLengthChanged( ( ComboBox ) d, ( Int32 ) e.NewValue ) ) );


        public static readonly DependencyProperty CharacterCasingProperty =
            DependencyProperty.RegisterAttached( "CharacterCasing", typeof( CharacterCasing ), typeof( ComboBoxService ),
                new PropertyMetadata( ( d, e ) => OnCharacterCasingChanged( ( ComboBox ) d, ( CharacterCasing ) e.NewValue ) ) );


        private static void OnMaxLengthChanged( ComboBox comboBox, Int32 newValue )
        {
            // A null template means the visual parts are not built yet, so applying the value
            // waits for Loaded.
            if ( comboBox.Template == null )
            {
                comboBox.Loaded += comboBox_LoadedForMaxLength;
                return;
            }
            TextBox textBox = comboBox.Template.FindName( "PART_EditableTextBox", comboBox ) as TextBox;
            if ( textBox != null ) { textBox.MaxLength = newValue; }
        }

        private static void comboBox_LoadedForMaxLength( object sender, RoutedEventArgs e )
        {
            // The value is read again here rather than captured. For example, SetMaxLength(cb, 5)
            // and then SetMaxLength(cb, 10) before load ends with 10 on the text box.
            ComboBox comboBox = ( ComboBox ) e.Source;
            OnMaxLengthChanged( comboBox, GetMaxLength( comboBox ) );
            // Unhooking makes the deferral one-shot, so later Loaded events, such as after
            // re-adding the control to a tree, do not reapply it.
            comboBox.Loaded -= comboBox_LoadedForMaxLength;
        }


        private static void OnCharacterCasingChanged( ComboBox comboBox, CharacterCasing newValue )
        {
            if ( comboBox.Template == null )
            {
                comboBox.Loaded += comboBox_LoadedForCharacterCasing;
                return;
            }
            TextBox textBox = comboBox.Template.FindName( "PART_EditableTextBox", comboBox ) as TextBox;
            if ( textBox != null ) { textBox.CharacterCasing = newValue; }
        }

        /// <summary>
        /// Kept separate from comboBox_LoadedForMaxLength so that each deferred property detaches
        /// only its own handler.
        /// </summary>
        private static void comboBox_LoadedForCharacterCasing( object sender, RoutedEventArgs e )
        {
            ComboBox comboBox = ( ComboBox ) e.Source;
            OnCharacterCasingChanged( comboBox, GetCharacterCasing( comboBox ) );
            comboBox.Loaded -= comboBox_LoadedForCharacterCasing;
        }


        public static Int32 GetMaxLength( ComboBox comboBox )
        {
            return ( Int32 ) comboBox.GetValue( MaxLengthProperty );
        }
        public static void SetMaxLength( ComboBox comboBox, Int32 value )
        {
            comboBox.SetValue( MaxLengthProperty, value );
        }


        public static CharacterCasing GetCharacterCasing( ComboBox comboBox )
        {
            return ( CharacterCasing ) comboBox.GetValue( CharacterCasingProperty );
        }
        public static void SetCharacterCasing( ComboBox comboBox, CharacterCasing value )
        {
            comboBox.SetValue( CharacterCasingProperty, value );
        }
    }
}
