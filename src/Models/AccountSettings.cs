/*
 * Ten on/off account preferences, stored as booleans and serialized by Newtonsoft.Json under the
 * property names. Each setter stores the value and then raises PropertyChanged, with the name
 * filled in by CallerMemberName. A bound switch or checkbox therefore refreshes whenever its
 * setting is assigned.
 */
using Newtonsoft.Json;

namespace OrbiterApp.Models
{
    [JsonObject]
    public class AccountSettings : BasePropertyNotify
    {
        private bool _birthdayList;
        private bool _anonymousViewing;
        private bool _inboundMessagePhotos;
        private bool _emailNotifications;
        private bool _photosInNewsfeed;
        private bool _notifyOnNewMessage;
        private bool _notifyOnNewFollower;
        private bool _notifyOnNewPhotoComment;
        private bool _notifyOnNewPostComment;
        private bool _notifyOnNewWallPost;

        /// <summary>
        /// The setters do not compare the old and new values, so assigning the same value still
        /// raises PropertyChanged.
        /// </summary>
        public bool BirthdayList { get => _birthdayList; set { _birthdayList = value; OnPropertyChanged(); } }
        public bool AnonymousViewing { get => _anonymousViewing; set { _anonymousViewing = value; OnPropertyChanged(); } }
        public bool InboundMessagePhotos { get => _inboundMessagePhotos; set { _inboundMessagePhotos = value; OnPropertyChanged(); } }
        public bool EmailNotifications { get => _emailNotifications; set { _emailNotifications = value; OnPropertyChanged(); } }
        public bool PhotosInNewsfeed { get => _photosInNewsfeed; set { _photosInNewsfeed = value; OnPropertyChanged(); } }
        public bool NotifyOnNewMessage { get => _notifyOnNewMessage; set { _notifyOnNewMessage = value; OnPropertyChanged(); } }
        public bool NotifyOnNewFollower { get => _notifyOnNewFollower; set { _notifyOnNewFollower = value; OnPropertyChanged(); } }
        public bool NotifyOnNewPhotoComment { get => _notifyOnNewPhotoComment; set { _notifyOnNewPhotoComment = value; OnPropertyChanged(); } }
        public bool NotifyOnNewPostComment { get => _notifyOnNewPostComment; set { _notifyOnNewPostComment = value; OnPropertyChanged(); } }
        public bool NotifyOnNewWallPost { get => _notifyOnNewWallPost; set { _notifyOnNewWallPost = value; OnPropertyChanged(); } }
    }
}
