// Stand-in for the Betwixt tweening library, which no package source here serves: only the
// easing functions that MoveRandom and BallController call.
namespace Betwixt;

using System;

/// <summary>
/// Easing functions that map the elapsed share t in [0,1] onto progress, 0 at 0 and 1 at 1.
/// </summary>
public static class Ease
{
    public static class Quad
    {
        public static float Out(float t)
        {
            return t * (2 - t);
        }
    }

    public static class Elastic
    {
        /// <summary>
        /// Overshoots the end and settles on it in shrinking swings, with a period of 0.3.
        /// </summary>
        public static float Out(float t)
        {
            if (t <= 0 || t >= 1)
            {
                return t <= 0 ? 0 : 1;
            }
            return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * (2 * Math.PI) / 0.3) + 1);
        }
    }
}
