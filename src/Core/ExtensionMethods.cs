/*
 * Small helpers: a linear remap of a float, a random double within a range, and an in-place list
 * shuffle that draws from the shared Utilities.Random.
 */
using System.Collections.Generic;

namespace IxdaTec.Core
{
    public static class ExtensionMethods
    {
        public static float Remap(this float value, float from1, float to1, float from2, float to2)
        {
            // Linear map, e.g. 5 in 0..10 onto 0..100 gives (5-0)/(10-0)*(100-0)+0 = 50; values
            // outside the source range are extrapolated the same way.
            return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        }
        
        public static double NextDouble(this System.Random random, double minValue, double maxValue) 
        {
            return random.NextDouble() * (maxValue - minValue) + minValue;
        }
        
        public static void Shuffle<T>(this IList<T> list)  
        {  
            // Fisher–Yates: each pass swaps slot n with a random slot in 0..n, and lists of zero
            // or one item are left as they are.
            var n = list.Count;  
            while (n > 1) {  
                n--;  
                var k = Utilities.Random.Next(n + 1);  
                var value = list[k];
                // ReSharper disable once SwapViaDeconstruction
                list[k] = list[n];  
                list[n] = value;
            }  
        }
        
    }
}
