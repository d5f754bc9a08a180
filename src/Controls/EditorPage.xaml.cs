/*
 * A modal page edits either a text value (plain or email) or a date, depending on the editor type
 * given to the constructor. The page is its own binding source, and its setters raise change
 * notifications. The first value given to Text or DateValue is kept as a baseline. On Done, the
 * matching callback runs under a loading dialog only when the value differs from that baseline,
 * and then the page pops itself. OnAppearing picks the keyboard, focuses the editor and ends
 * baseline capture for Text.
 */
using System;
using Acr.UserDialogs;
using Humanizer;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace OrbiterApp.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditorPage : SmartContentPage
    {
        public EditorPage(EditorType editorType= EditorType.TextEditor)
        {
            this.EditorType = editorType;
            // The email editor shares the text editor. These flags raise no notifications, so they
            // must be set before InitializeComponent builds the bindings.
            this.IsTextEditorVisible = editorType == EditorType.TextEditor || editorType == EditorType.EmailEditor;
            this.IsDatePickerVisible = editorType == EditorType.DatePicker;

            BindingContext = this;
            InitializeComponent();

            if (Device.RuntimePlatform == Device.Android)
            {
                ToolbarItems.Remove(CancelButton);                
            }
        }

        bool initialized;
        string _text;
        private string _entryPlaceholder;
        private string _caption;
        private string _doneButtonLabel = "Done";
        private int _textMaxLength = 4000;
        private DateTime _dateValue;

        public Func<string,Task<bool>> OnDoneAsync;
        public Action<DateTime> OnDateValueDone;


        string InitialText { get; set; }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged();

                // Only values set before OnAppearing finishes count as the baseline. For example,
                // setting "abc" and then typing "abd" leaves InitialText as "abc". If Text stays
                // null until then, InitialText stays null, so any later text counts as changed.
                if (InitialText == null && !initialized)
                {
                    InitialText = value;
                }
            }
        }

        public int TextMaxLength
        {
            get
            {
                return _textMaxLength;
            }
            set
            {
                _textMaxLength = value;
                this.OnPropertyChanged();
            }
        }

        public string DoneButtonLabel
        {
            get { return _doneButtonLabel; }
            set
            {
                _doneButtonLabel = value;
                OnPropertyChanged();
            }
        }

        public string EntryPlaceholder
        {
            get { return _entryPlaceholder; }
            set
            {
                _entryPlaceholder = value;
                OnPropertyChanged();
            }
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ShowCaption));
            }
        }

        public bool ShowCaption => !String.IsNullOrEmpty(Caption);

        DateTime? initialDateValue { get; set; }

        public DateTime DateValue
        {
            get
            {
                return _dateValue;
            }
            set
            {
                _dateValue = value;

                OnPropertyChanged();

                // Unlike Text, the date baseline is captured on the first assignment whenever it
                // happens. If DateValue is never set, the null baseline differs from the default
                // date.
                if (!initialDateValue.HasValue)
                {
                    initialDateValue = value;
                }
            }
        }

        public EditorType EditorType { get; set; }

        public bool IsTextEditorVisible { get; set; }

        public bool IsDatePickerVisible { get; set; }

        public bool PreventNewLine { get; set; }

        public bool NumbersOnly { get; set; }

        public DateTime MaxDate
        {
            get
            {
                // This gives the current UTC date moved back 18 years, then one day earlier.
                var date = DateTime.UtcNow;
                date = date.AddYears(-18);

                return date.AddDays(-1);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android, keyboard setup and focus wait 300 ms after the page appears.
                await Task.Delay(300);
            }

            if (NumbersOnly)
            {
                this.TextEditor.Keyboard = Keyboard.Numeric;
            }

            // This check comes after the numeric one, so an email editor with NumbersOnly set
            // still gets the email keyboard.
            if (this.EditorType == EditorType.EmailEditor)
            {
                this.TextEditor.Keyboard = Keyboard.Email;
            }

            if (this.EditorType == EditorType.DatePicker)
            {
                this.DateEditor.Focus();
            }
            else
            {
                this.TextEditor.Focus();
            }

            // Any Text assignment made during the Android delay still updates the baseline.
            initialized = true;
        }

        private async void OnDoneActivated(object sender, EventArgs e)
        {
            //Avoid updating the DateValue if it didn't change
            if (this.EditorType == EditorType.DatePicker && initialDateValue != this.DateValue)
            {
                using (UserDialogs.Instance.Loading(""))
                {
                    OnDateValueDone?.Invoke(this.DateValue);
                }
            }
            else if (InitialText != Text)
            {
                using (UserDialogs.Instance.Loading(""))
                {
                    var result = await OnDoneAsync?.Invoke(Text);

                    // A false result keeps the page open. The using block still disposes the
                    // loading dialog.
                    if (!result)
                        return;
                }
            }

            try
            {
                await Navigation.PopModalAsync();
            }
            catch (ArgumentOutOfRangeException)
            {
            }

        }

        private async void OnCancelActivated(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (PreventNewLine)
            {
                // After the delay, newlines become spaces, so "a\nb" becomes "a b". Setting Text
                // fires this handler again, and that second pass finds no newline.
                await Task.Delay(300);

                if (Text.Contains("\n"))
                    Text = Text.Replace("\n", " ");
            }
        }
    }
}
