/*
 * Nullable item count and first/last tick values shared by list views.
 */
namespace OrbiterApp.Models
{
    public class BaseView
    {
        public int? ItemCount { get; set; }
        public long? FirstItemTicks { get; set; }
        public long? LastItemTicks { get; set; }
    }
}
