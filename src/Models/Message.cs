/*
 * Models one message thread entry for a list view, with display helpers derived from its read
 * state.
 */
using System;
using OrbiterApp.Helpers;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace OrbiterApp.Models
{
    public class Message : BasePropertyNotify
    {
        #region Properties

        public int Id { get; set; }
        public Guid Guid { get; set; }
        public DateTime DateCreated { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public Member Member { get; set; }
        public bool IsRead { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsFlirt { get; set; }
        public DateTime LastUpdate { get; set; }
        public string LastText { get; set; }
        public bool HasReplies { get; set; }

        #endregion

        #region Accessories

        /// <summary>
        /// These derived display values are excluded from JSON serialization. They are computed
        /// from the stored fields on each read.
        /// </summary>
        [JsonIgnore]
        public bool IsNotRead => !IsRead;
        [JsonIgnore]
        public string LastTextHtmlDecoded => LastText.FromHtmlToText();
        [JsonIgnore]
        public FontAttributes FontAttributes => IsRead ? FontAttributes.None : FontAttributes.Bold;

        [JsonIgnore]
        public Color LastTextColor => IsRead ?
            Configuration.GetResource(nameof(AccountService.Theme.ColorTextGray), Color.Gray) :
            Configuration.GetResource(nameof(AccountService.Theme.ColorText), Color.Black);

        [JsonIgnore]
        public string LastUpdateHumanized => LastUpdate.Simplify();

        [JsonIgnore]
        public string MarkReadUnreadLabel => IsRead ? "Mark as Unread" : "Mark as Read";

        /// <summary>
        /// This reads Member.UserName directly, so it needs Member to be set.
        /// </summary>
        [JsonIgnore]
        public string BlockMemberLabel => "Block " + Member.UserName;

        #endregion

        /// <summary>
        /// With no argument the read state is flipped; otherwise it is set to the given value.
        /// IsRead is a plain auto-property that raises nothing itself, so this method raises it
        /// together with every display property derived from it. A change made to IsRead elsewhere
        /// does not refresh the view.
        /// </summary>
        public void ReadToggle(bool? isRead = null)
        {
            if (!isRead.HasValue)
            {
                IsRead = !IsRead;
            }
            else
            {
                IsRead = isRead.Value;
            }
            OnPropertyChanged(nameof(IsRead));
            OnPropertyChanged(nameof(IsNotRead));
            OnPropertyChanged(nameof(FontAttributes));
            OnPropertyChanged(nameof(MarkReadUnreadLabel));
            OnPropertyChanged(nameof(LastTextColor));
        }
    }
}
