/*
 * Quota kinds; None is 0, the default of an unset value.
 */
namespace OrbiterApp.Models
{
    public enum QuotaTypes
    {
        None,
        FullSizePhoto,
        PhotoStream
    }
}
