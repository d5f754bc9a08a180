/*
 * Defines attached bindable properties that any BindableObject can carry to describe one profile
 * field. They cover the field's choices (EnumDictionary maps int keys to labels, with SelectedKey
 * for one pick and SelectedKeys for many), its texts (Caption, Title, Placeholder,
 * PropertyToUpdate), its text-entry limits and which EditorType it uses. Each property follows the
 * attached-property pattern: a static XxxProperty field plus static GetXxx and SetXxx methods.
 * XAML finds all three by the name passed to CreateAttached, so renaming one of them without the
 * others breaks markup that uses the property. The class only stores these values and applies none
 * of them itself.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace OrbiterApp.Controls
{
    public static class ProfileField
    {
        /// <summary>
        /// Keys are the int values the selection properties hold, and values are their display
        /// strings. The default is null, so a view with no dictionary set reads back null.
        /// </summary>
        public static readonly BindableProperty EnumDictionaryProperty =
            BindableProperty.CreateAttached(
                "EnumDictionary",
                typeof(Dictionary<int, string>),
                typeof(ProfileField),
                null);

        public static Dictionary<int, string> GetEnumDictionary(BindableObject view)
        {
            return (Dictionary<int, string>)view.GetValue(EnumDictionaryProperty);
        }

        public static void SetEnumDictionary(BindableObject view, Dictionary<int, string> value)
        {
            view.SetValue(EnumDictionaryProperty, value);
        }

        /// <summary>
        /// The type is nullable int, so null means nothing is selected, and it is also the default.
        /// TwoWay is the default binding mode, so a binding declared without a mode also writes
        /// changes back to its source.
        /// </summary>
        public static readonly BindableProperty SelectedKeyProperty =
            BindableProperty.CreateAttached(
                "SelectedKey",
                typeof(int?),
                typeof(ProfileField),
                null,
                BindingMode.TwoWay);

        /// <summary>
        /// The cast to int? succeeds for both a stored null and a boxed int.
        /// </summary>
        public static int? GetSelectedKey(BindableObject view)
        {
            return (int?)view.GetValue(SelectedKeyProperty);
        }

        public static void SetSelectedKey(BindableObject view, int? value)
        {
            view.SetValue(SelectedKeyProperty, value);
        }

        /// <summary>
        /// The whole array is the stored value. Changing its elements in place never calls
        /// SetValue, so no change notification or TwoWay write-back happens; assign a new array to
        /// have the change seen.
        /// </summary>
        public static readonly BindableProperty SelectedKeysProperty =
            BindableProperty.CreateAttached(
                "SelectedKeys",
                typeof(int[]),
                typeof(ProfileField),
                null,
                BindingMode.TwoWay);

        public static int[] GetSelectedKeys(BindableObject view)
        {
            return (int[])view.GetValue(SelectedKeysProperty);
        }

        public static void SetSelectedKeys(BindableObject view, int[] value)
        {
            view.SetValue(SelectedKeysProperty, value);
        }

        /// <summary>
        /// Defaults to false. The flag is only stored here; choosing between SelectedKey and
        /// SelectedKeys is left to the code that reads it.
        /// </summary>
        public static readonly BindableProperty IsSingleSelectProperty =
            BindableProperty.CreateAttached(
                "IsSingleSelect",
                typeof(bool),
                typeof(ProfileField),
                false);

        public static bool GetIsSingleSelect(BindableObject view)
        {
            return (bool)view.GetValue(IsSingleSelectProperty);
        }

        public static void SetIsSingleSelect(BindableObject view, bool value)
        {
            view.SetValue(IsSingleSelectProperty, value);
        }

        public static readonly BindableProperty CaptionProperty =
            BindableProperty.CreateAttached(
                "Caption",
                typeof(string),
                typeof(ProfileField),
                null);

        public static string GetCaption(BindableObject view)
        {
            return (string)view.GetValue(CaptionProperty);
        }

        public static void SetCaption(BindableObject view, string value)
        {
            view.SetValue(CaptionProperty, value);
        }

        /// <summary>
        /// Holds a property name as plain text. Nothing here checks that the name exists on any
        /// object.
        /// </summary>
        public static readonly BindableProperty PropertyToUpdateProperty =
            BindableProperty.CreateAttached(
                "PropertyToUpdate",
                typeof(string),
                typeof(ProfileField),
                null);

        public static string GetPropertyToUpdate(BindableObject view)
        {
            return (string)view.GetValue(PropertyToUpdateProperty);
        }

        public static void SetPropertyToUpdate(BindableObject view, string value)
        {
            view.SetValue(PropertyToUpdateProperty, value);
        }

        public static readonly BindableProperty TitleProperty =
            BindableProperty.CreateAttached(
                "Title",
                typeof(string),
                typeof(ProfileField),
                null);

        public static string GetTitle(BindableObject view)
        {
            return (string)view.GetValue(TitleProperty);
        }

        public static void SetTitle(BindableObject view, string value)
        {
            view.SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Defaults to 4000 when no value has been set on the view.
        /// </summary>
        public static readonly BindableProperty TextMaxLengthProperty =
            BindableProperty.CreateAttached(
                "TextMaxLength",
                typeof(int),
                typeof(ProfileField),
                4000);

        /// <summary>
        /// The stored value is cast to a non-nullable int.
        /// </summary>
        public static int GetTextMaxLength(BindableObject view)
        {
            return (int)view.GetValue(TextMaxLengthProperty);
        }

        public static void SetTextMaxLength(BindableObject view, int? value)
        {
            view.SetValue(TextMaxLengthProperty, value);
        }

        /// <summary>
        /// Defaults to false, as NumbersOnly below also does.
        /// </summary>
        public static readonly BindableProperty TextPreventNewLineProperty =
            BindableProperty.CreateAttached(
                "TextPreventNewLine",
                typeof(bool),
                typeof(ProfileField),
                false);

        public static bool GetTextPreventNewLine(BindableObject view)
        {
            return (bool)view.GetValue(TextPreventNewLineProperty);
        }

        public static void SetTextPreventNewLine(BindableObject view, bool value)
        {
            view.SetValue(TextPreventNewLineProperty, value);
        }

        public static readonly BindableProperty NumbersOnlyProperty =
            BindableProperty.CreateAttached(
                "NumbersOnly",
                typeof(bool),
                typeof(ProfileField),
                false);

        public static bool GetNumbersOnly(BindableObject view)
        {
            return (bool)view.GetValue(NumbersOnlyProperty);
        }

        public static void SetNumbersOnly(BindableObject view, bool value)
        {
            view.SetValue(NumbersOnlyProperty, value);
        }

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.CreateAttached(
                "Placeholder",
                typeof(string),
                typeof(ProfileField),
                null);

        public static string GetPlaceholder(BindableObject view)
        {
            return (string)view.GetValue(PlaceholderProperty);
        }

        public static void SetPlaceholder(BindableObject view, string value)
        {
            view.SetValue(PlaceholderProperty, value);
        }

        /// <summary>
        /// When unset, GetEditorType returns EditorType.TextEditor.
        /// </summary>
        public static readonly BindableProperty EditorTypeProperty =
            BindableProperty.CreateAttached(
                "EditorType",
                typeof(EditorType),
                typeof(ProfileField),
                EditorType.TextEditor);

        public static EditorType GetEditorType(BindableObject view)
        {
            return (EditorType)view.GetValue(EditorTypeProperty);
        }

        public static void SetEditorType(BindableObject view, EditorType value)
        {
            view.SetValue(EditorTypeProperty, value);
        }
    }
}
