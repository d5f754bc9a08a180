/*
 * Keeps the app's shared string constants in one static class: message keys for publish and
 * subscribe notifications, button and dialog text, section titles, and icon names. Each is a
 * const, so the C# compiler copies its value into every place that uses it. Code in another
 * assembly keeps the old value until it is rebuilt. Code that compares these strings, such as a
 * subscriber matching a message key, only agrees when both sides use the same constant.
 */
using OrbiterApp.Models;

namespace OrbiterApp
{
    public static class StaticStrings
    {

        //MESSAGING CENTER CONSTANTS

        public const string MC_UPDATE_MESSAGES_BADGE = "UpdateMessagesBadge";
        /// <summary>
        /// These values are message keys. A sender and a subscriber match only on the exact string,
        /// so the keys must stay distinct from one another. Editing a value changes the key for
        /// every user of that constant at once.
        /// </summary>
        public const string MC_UPDATE_CONVO = "UpdateConvo";
        public const string MC_MARK_MESSAGE_AS_READ = "MarkMessageAsRead";
        public const string MC_UPDATE_ALERTS_BADGE = "UpdateAlertsBadge";
        public const string MC_UPDATE_ALERTS = "UpdateAlerts";
        public const string MC_MEMBER_BLOCKED = "MemberBlocked";
        public const string MC_MEMBER_UNBLOCKED = "MemberUnblocked";
        public const string MC_MEMBER_FOLLOW_UNFOLLOW = "MemberFollowUnfollow";
        /// <summary>
        /// The value sent is "MePageUpdated", not the constant's name, so any code matching the
        /// literal must use that text.
        /// </summary>
        public const string MC_CURRENT_MEMBER_UPDATED = "MePageUpdated";
        public const string MC_GOTO_CONVO = "GoToConvo";
        public const string MC_OS_DARKMODE_CHANGED = "OsDarkModeChanged";

        //BUTTONS
        public const string UI_DISMISS = "Dismiss";
        /// <summary>
        /// Button and dialog labels, each a fixed English literal with no localization lookup.
        /// </summary>
        public const string UI_SUCCESS = "Success";
        public const string UI_CANCEL = "Cancel";
        public const string UI_KEEP_EDITING = "Keep Editing";
        public const string UI_DELETE = "Delete";
        public const string UI_REMOVE = "Remove";
        public const string UI_BLOCK = "Block";
        public const string UI_MARK_READ = "Mark as Read";
        public const string UI_MARK_UNREAD = "Mark as Unread";
        public const string UI_DELETE_POST = "Delete post";
        public const string UI_COPY = "Copy";
        public const string UI_CONFIRMATION = "Confirmation";
        public const string UI_OOPS = "Oops...";
        public const string UI_FOLLOW = "Follow";
        public const string UI_UNFOLLOW = "Unfollow";
        public const string UI_REPORT = "Report";
        public const string UI_HIDE_STICKY = "Hide This Announcement";
        public const string UI_GO_OFFLINE = "Appear Offline";
        public const string UI_SIGN_OUT = "Sign Out";
        public const string UI_VIEW_PROFILE = "View Profile";
        public const string UI_CHANGE_USERNAME = "Change Username";
        public const string UI_ALL_MESSAGES = "View All Messages";
        public const string UI_EDIT_CAPTION = "Edit Caption";
        public const string UI_SET_PROFILE_PHOTO = "Set as Profile Photo";
        public const string UI_REMOVE_PROFILE_PHOTO = "Remove Profile Photo";
        /// <summary>
        /// The name and the shown text differ: this label reads "Make Private", and UI_GO_OFFLINE
        /// likewise reads "Appear Offline".
        /// </summary>
        public const string UI_MOVE_TO_PRIVATE = "Make Private";
        public const string UI_REQUEST_REVIEW = "Request Review";
        public const string UI_EDIT = "Edit";
        public const string UI_ADD_FROM_CAMERA = "Take a Photo";
        public const string UI_ADD_FROM_LIBRARY = "Pick from Album";
        public const string UI_READ_PHOTO_POLICY = "Read our Photo Policy";

        /// <summary>
        /// Each public or private title is paired by name with the _MESSAGE constant that follows
        /// it.
        /// </summary>
        public const string UI_PUBLIC_PHOTO_TITLE = "ADD A PUBLIC PHOTO";
        public const string UI_PUBLIC_PHOTO_MESSAGE = "Public photos are subject to our photo policy. Non-compliant users will have their photo removed and risk being banned.";
        public const string UI_PRIVATE_PHOTO_TITLE = "ADD A PRIVATE PHOTO";
        public const string UI_PRIVATE_PHOTO_MESSAGE = "Private photos are visible only to people you unlock them to. You can unlock your private photos to someone after they send you a request.";

        /// <summary>
        /// Quota notice, placed next to the UI_GET_PREMIUM label.
        /// </summary>
        public const string UI_QUOTA_FULLSIZE_PHOTOS = "Sorry, your daily full-size photos limit has been reached";
        public const string UI_GET_PREMIUM = "Get Premium";

        //SECTIONS
        public const string UI_SECTION_GLOBAL = "Global";
        /// <summary>
        /// Section titles. UI_SECTION_WALL's text is "Posts", so when changing it, search for the
        /// constant rather than the word Wall.
        /// </summary>
        public const string UI_SECTION_ONLINE = "Online";
        public const string UI_SECTION_LOCAL = "Local";
        public const string UI_SECTION_FOLLOWING = "Following";
        public const string UI_SECTION_PHOTOS = "Photos";
        public const string UI_SECTION_VISITORS = "Visitors";
        public const string UI_SECTION_FOLLOWERS = "Followers";
        public const string UI_SECTION_BIRTHDAYS = "Birthdays";
        public const string UI_SECTION_NEW_MEMBERS = "New Members";
        public const string UI_SECTION_SEARCH = "Search";
        public const string UI_SECTION_NEARBY = "Nearby";
        public const string UI_SECTION_PUBLIC = "Public";
        public const string UI_SECTION_PRIVATE = "Private";
        public const string UI_SECTION_WALL = "Posts";
        public const string UI_SECTION_SETTINGS = "Settings";
        public const string UI_SECTION_LIKED = "Liked";


        //ICONS
        public const string IC_AS_FEEDBACK = "ic_as_feedback";
        /// <summary>
        /// Icon name strings, lowercase with underscores, each equal to its constant's name
        /// lowercased. Changing a value changes the name that every user of the constant passes on.
        /// </summary>
        public const string IC_AS_EDIT = "ic_as_edit";
        public const string IC_AS_REMOVE = "ic_as_remove";
        public const string IC_AS_DELETE = "ic_as_delete";
        public const string IC_AS_CAMERA = "ic_as_camera";
        public const string IC_AS_FOLDER = "ic_as_folder";
        public const string IC_AS_POLICY = "ic_as_policy";
        public const string IC_AS_PROFILE = "ic_as_profile";
        public const string IC_AS_SIGNOUT = "ic_as_signout";
        public const string IC_AS_PHOTO_SELECT = "ic_as_photo_select";
        public const string IC_AS_LOCK = "ic_as_lock";
        public const string IC_AS_BADGE = "ic_as_badge";
        public const string IC_AS_BLOCK = "ic_as_block";
        public const string IC_AS_COPY = "ic_as_copy";
        public const string IC_AS_MESSAGES = "ic_as_messages";
        public const string IC_AS_COMPASS = "ic_as_compass";
        public const string IC_AS_PIN = "ic_as_pin";
        public const string IC_AS_DISTANCE = "ic_as_distance";
        public const string IC_AS_CHECK = "ic_as_check";
        public const string IC_AS_ALARM = "ic_as_alarm";
        public const string IC_AS_ALARM_DISABLE = "ic_as_alarm_disable";
        public const string IC_AS_CLOCK = "ic_as_clock";
        public const string IC_AS_FILTER  = "ic_as_filter";

    }
}
