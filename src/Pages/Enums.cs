/*
 * Intent enums for photo lists and member lists.
 */
namespace OrbiterApp.Pages
{
    public enum PhotosListIntents
    {
        Default,
        MemberPhotos
    }

    public enum ListOfMembersIntents
    {
        LikingPost = 100,
        LikingPhoto = 101,
        LikingComment = 102,
        FollowingMember = 110,
        FollowedByMember = 111,
        Visitors = 120,
        AuthorizedViewers = 200,
        BlockedMembers = 300,
        /// <summary>
        /// Custom1 has no explicit value, so it takes 301, one past BlockedMembers.
        /// </summary>
        Custom1
    }
}
