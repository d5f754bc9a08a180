/*
 * A message-composer bar: the user types into an entry, then submits text, sends a photo or taps
 * like, and each action is raised as a public event for the owner to handle. A three-state machine
 * (Ready, Focused, Sending) is driven by the entry's focus handlers and the submit and like
 * handlers. The XAML binds to computed visibility flags, and every state change re-announces all
 * of them. The owner sets CurrentState back after a send completes, because unfocusing does not
 * leave Sending.
 */
using OrbiterApp.Controls;
using OrbiterApp.Extensions;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrbiterApp.Fragments
{
    public partial class EditorSubmitView : ContentView
    {
        public enum DisplayModeTypes { Messaging, Commenting }

        public enum States { Ready, Focused, Sending }

        public event EventHandler EntryFocused;
        public event EventHandler EntryTextChanged;
        public event EventHandler Submit;
        public event EventHandler SendPhoto;
        public event EventHandler LikeTap;

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            "Text", typeof(string), typeof(EditorSubmitView), null, BindingMode.TwoWay, null, OnTextChanged);

        public static readonly BindableProperty EntryPlaceholderProperty = BindableProperty.Create(
            "EntryPlaceholder", typeof(string), typeof(EditorSubmitView), null, BindingMode.TwoWay);

        public static readonly BindableProperty DisplayModeProperty = BindableProperty.Create(
            "DisplayMode", typeof(DisplayModeTypes), typeof(EditorSubmitView), DisplayModeTypes.Messaging, BindingMode.TwoWay);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string EntryPlaceholder
        {
            get => (string)GetValue(EntryPlaceholderProperty);
            set => SetValue(EntryPlaceholderProperty, value);
        }

        public DisplayModeTypes DisplayMode
        {
            get => (DisplayModeTypes)GetValue(DisplayModeProperty);
            set => SetValue(DisplayModeProperty, value);
        }

        /// <summary>
        /// Starts as Ready, since Ready is the enum's first (zero) value.
        /// </summary>
        States _state;

        public States CurrentState
        {
            get => _state;
            // The flags below are computed and have no notifications of their own, so the setter
            // announces each of them. It does this even when the value is unchanged.
            set
            {
                _state = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(PhotoButtonVisible));
                OnPropertyChanged(nameof(LikeButtonVisible));
                OnPropertyChanged(nameof(SendAreaVisible));
                OnPropertyChanged(nameof(IsSending));
                OnPropertyChanged(nameof(IsSendAvail));
            }
        }

        public bool PhotoButtonVisible => CurrentState == States.Ready && DisplayMode == DisplayModeTypes.Messaging;
        /// <summary>
        /// Reads the entry control's text directly rather than Text. For example, in Ready and
        /// Messaging with an empty entry, the like button shows.
        /// </summary>
        public bool LikeButtonVisible => CurrentState == States.Ready && DisplayMode == DisplayModeTypes.Messaging && string.IsNullOrEmpty(TextEntry.Text);
        /// <summary>
        /// In Commenting mode LikeButtonVisible is always false, so the send area is always shown.
        /// In Messaging mode, Ready with an empty entry hides it and the like button shows instead.
        /// </summary>
        public bool SendAreaVisible => CurrentState == States.Focused || CurrentState == States.Sending || !string.IsNullOrEmpty(TextEntry.Text) || !LikeButtonVisible;
        public bool IsSending => CurrentState == States.Sending;

        public bool IsSendAvail => !IsSending;

        public EditorSubmitView()
        {
            InitializeComponent();

            // Setting the context on Content rather than on the view itself means the inner XAML
            // binds to these properties. The view's own BindingContext stays free for outside
            // bindings to Text and DisplayMode.
            Content.BindingContext = this;
        }

        public void FocusEntry() => TextEntry.Focus();
        public void UnfocusEntry() => TextEntry.Unfocus();

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Changing DisplayMode through its bindable property reaches this override and resets
            // the state, which refreshes every flag for the new mode. The nested calls from the
            // CurrentState setter use other names, so they do not loop.
            if (propertyName == nameof(DisplayMode))
                CurrentState = States.Ready;
        }

        void OnEntryFocused(object sender, FocusEventArgs e)
        {
            CurrentState = States.Focused;

            EntryFocused?.Invoke(sender, e);
        }

        /// <summary>
        /// Losing focus returns to Ready, except while Sending, where input stays locked until the
        /// owner sets CurrentState.
        /// </summary>
        void OnEntryUnfocused(object sender, FocusEventArgs e)
        {
            if (CurrentState != States.Sending)
                CurrentState = States.Ready;
        }

        void OnSubmit(object sender, EventArgs e)
        {
            // Null or empty text does nothing: the state stays as it is and no event is raised.
            if (string.IsNullOrEmpty(Text))
                return;

            CurrentState = States.Sending;
            Submit?.Invoke(sender, e);
        }

        void OnLikeTap(object sender, EventArgs e)
        {
            // Unlike submit, a like needs no text.
            CurrentState = States.Sending;
            LikeTap?.Invoke(sender, e);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            EntryTextChanged?.Invoke(sender, e);
        }

        void OnSendPhoto(object sender, EventArgs e)
        { 
            SendPhoto?.Invoke(sender, e);
        }

        /// <summary>
        /// Only the flags that depend on text are refreshed here. PhotoButtonVisible does not
        /// depend on text.
        /// </summary>
        static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as EditorSubmitView).OnPropertyChanged(nameof(LikeButtonVisible));
            (bindable as EditorSubmitView).OnPropertyChanged(nameof(SendAreaVisible));
        }

    }
}
