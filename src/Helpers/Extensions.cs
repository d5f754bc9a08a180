/*
 * Small helpers for collapsing empty int arrays to null and casting inline.
 */
namespace OrbiterApp.Helpers
{
    public static class Extensions
    {
        public static int[] ToArrayOrNull(this int[] array)
        {
            if (array == null || array.Length == 0) return null;
            return array;
        }

        /// <summary>
        /// A plain cast, so a mismatched type throws InvalidCastException.
        /// </summary>
        public static T As<T>(this object obj) => (T)obj;
    }
}
