/*
 * A comment model deserialized from JSON, with display-only properties marked [JsonIgnore]. Only
 * Text raises notifications from its own setter, so LikeToggle announces its dependent properties
 * by hand. UIEditCommitAsync edits the comment in a modal editor and writes the server's text
 * back.
 */
using System;
using System.Threading.Tasks;
using Humanizer;
using Newtonsoft.Json;
using Xamarin.Forms;
using OrbiterApp.Backend;
using OrbiterApp.Controls;
using OrbiterApp.Helpers;

// ReSharper disable InconsistentNaming

namespace OrbiterApp.Models
{
    [JsonObject]
    public class Comment : BasePropertyNotify
    {
        private string _text;

        public int Id { get; set; }

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                OnPropertyChanged();
            }
        }

        public DateTime DateCreated { get; set; }

        public Member Member { get; set; }
        public int LikesCount { get; set; }
        public bool IsAuthor { get; set; }
        public bool IsLiked { get; set; }

        // derived properties

        [JsonIgnore]
        public string Heading => IsAuthor ? "Your Comment" : $"Comment From {Member.UserName}";

        /// <summary>
        /// True for any non-null text, including an empty string.
        /// </summary>
        [JsonIgnore]
        public bool HasText => Text != null;

        [JsonIgnore]
        public string DateCreatedAsAgo => DateCreated.HumanizeToTiny();

        [JsonIgnore]
        public bool HasLikes => LikesCount > 0;

        [JsonIgnore]
        public bool IsSeparatorVisible => HasLikes;

        /// <summary>
        /// Humanizer pairs the count with the word, so 1 gives "1 like" and 3 gives "3 likes".
        /// </summary>
        [JsonIgnore]
        public string LikesAsHumanized => "likes".ToQuantity(LikesCount);

        [JsonIgnore]
        public string FeedLikeImage => IsLiked ? "IcLikeGray24F" : "IcLikeGray24O";

        [JsonIgnore]
        public FormattedString UserAndStatus => new FormattedString
        {
            Spans =
            {
                new Span
                {
                    Text = Member.UserName,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Configuration.ResTextSizeBody
                },
                new Span
                {
                    Text = " " + Text
                }
            }
        };

        /// <summary>
        /// Flips IsLiked and moves LikesCount one step in the same direction; for example, unliked
        /// with 4 likes becomes liked with 5. Both are plain auto-properties, so each dependent
        /// property must be announced here for bindings to refresh.
        /// </summary>
        public void LikeToggle()
        {
            IsLiked = !IsLiked;
            LikesCount = IsLiked ? LikesCount + 1 : LikesCount - 1;
            OnPropertyChanged(nameof(IsLiked));
            OnPropertyChanged(nameof(FeedLikeImage));
            OnPropertyChanged(nameof(LikesCount));
            OnPropertyChanged(nameof(HasLikes));
            OnPropertyChanged(nameof(IsSeparatorVisible));
            OnPropertyChanged(nameof(LikesAsHumanized));
        }

        public async Task UIEditCommitAsync(Page page, Action callback = null)
        {
            // The editor is shown the text without the " (Edited)" marker. Replace removes every
            // occurrence of it, not only the trailing one.
            var textNoEdited = Text;
            if (textNoEdited.EndsWith(" (Edited)"))
                textNoEdited = textNoEdited.Replace(" (Edited)", "");

            await page.Navigation.PushModalAsync(new SmartNavigationPage(
                new EditorPage(EditorType.TextEditor)
                {
                    Title = "Edit Comment",
                    Text = textNoEdited,
                    OnDoneAsync = async newText =>
                    {
                        try
                        {
                            // Sends a new Comment that carries only the edited text for this Id.
                            // The returned text, not newText, becomes Text.
                            var result = await Data.Update(api => api.EditComment(Id, new Comment
                            {
                                Text = newText
                            }));
                            Text = result.Text;
                            callback?.Invoke();
                            return true;
                        }
                        catch (Exception ex)
                        {
                            // DisplayAlert returns true for its accept button, labelled "Cancel"
                            // here, and false for "Keep Editing".
                            return await page.DisplayAlert("Oops...", ex.Message, "Cancel", "Keep Editing");
                        }
                    }
                }));
        }
    }
}
