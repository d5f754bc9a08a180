/*
 * Icon choices, numbered 0 through 5 in declaration order.
 */
namespace OrbiterApp.Backend
{
    public enum IconResource
    {
        Default,
        Smiley,
        FolderCheck,
        FolderSearch,
        UserStar,
        CommentAdd
    }
}
