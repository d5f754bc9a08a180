/*
 * A data object holding one member id and nothing else.
 */
namespace OrbiterApp.Models
{
    public class PurchasePayload
    {
        public int MemberId { get; set; }
    }
}
