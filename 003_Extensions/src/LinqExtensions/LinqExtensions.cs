/*
 * Lazy and eager sequence helpers plus a byte-array resizer; none of them share state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LinqExtensions
{
    public static class LinqExtensions
    {
        /// <summary>
        /// Calls func on each element in enumeration order, eagerly.
        /// </summary>
        public static void Each<T>(this IEnumerable<T> obj, Action<T> func)
        {
            var enumerator = obj.GetEnumerator();
            while (enumerator.MoveNext())
            {
                func(enumerator.Current);
            }
        }

        /// <summary>
        /// Deferred: skips the first count elements, so {1,2,3,4} with count 2 yields 3 and 4; a
        /// zero or negative count yields everything.
        /// </summary>
        public static IEnumerable<T> TakeAfter<T>(this IEnumerable<T> obj, Int32 count)
        {
            var skipped = 0;
            var enumerator = obj.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (skipped < count)
                {
                    skipped++;
                }
                else
                {
                    yield return enumerator.Current;
                }
            }
        }

        /// <summary>
        /// For a non-negative count, returns a new array of exactly count bytes, padding with
        /// defaultByte or truncating; {1,2} to 4 gives {1,2,0,0}.
        /// </summary>
        public static byte[] ExtendTo(this byte[] obj, int count, byte defaultByte = 0x0)
        {
            var extended = new List<byte>();
            if (obj.Length < count)
            {
                extended.AddRange(obj);
                while (extended.Count() < count) extended.Add(defaultByte);
            } else if (obj.Length == count)
            {
                extended.AddRange(obj);
            } else if (obj.Length > count)
            {
                extended.AddRange(obj.Take(count));
            }

            return extended.ToArray();
        }
    }
}
