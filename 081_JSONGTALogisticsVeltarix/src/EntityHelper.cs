/*
 * Extension that estimates a string's size in bytes, counting characters above code 255 as two
 * bytes and returning 0 for null.
 */
using System.ComponentModel.DataAnnotations;
using JSON.GTA;

namespace JSON.GTA.Logistics.Veltarix
{
    public static class EntityHelper
    {
        public static int ByteCount(this string source)
        {
            if (source == null)
            {
                return 0;
            }
            int count = source.Length;
            foreach (char c in source)
            {
                // Example: "ab中" has length 3, and one character is above 255, so the result is 4.
                if (c > 255)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
