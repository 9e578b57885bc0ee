/*
 * Holds shared helpers: texture loading through the stored renderer, a random source, 2D rotation
 * about a pivot, a convex-polygon hit test and small numeric helpers. Init must run before
 * LoadTexture or any use of Random, which stays null until then.
 */
namespace IxdaTec.Core;

using System;
using System.Linq;
using System.Numerics;
using SDL2;
using Math = System.Math;

public static class Utilities
{
    static IntPtr          _renderer;
    public static Random   Random;
    /// <summary>
    /// These are pi over 2, pi over 4, two pi and 180 over pi as floats; Sprite multiplies radians
    /// by RadiansToDegrees for SDL.
    /// </summary>
    public static float    PiOver2        = 1.5707964f;
    public static float    PiOver4        = 0.7853982f;
    public static float    TwoPi          = 6.2831855f;
    public static float    RadiansToDegrees = 57.295776f;

    public static void Init(IntPtr renderer)
    {
        _renderer = renderer;
        Random    = new Random();
    }

    public static IntPtr LoadTexture(string path)
    {
        IntPtr texture = IntPtr.Zero;
        IntPtr surface = SDL_image.IMG_Load(path);
        if (surface == IntPtr.Zero)
        {
            Console.WriteLine("Unable to load image {0}! SDL Error: {1}", path, SDL.SDL_GetError());
        }
        else
        {
            texture = SDL.SDL_CreateTextureFromSurface(_renderer, surface);
            if (texture == IntPtr.Zero)
                Console.WriteLine("Unable to create texture from {0}! SDL Error: {1}", path, SDL.SDL_GetError());

            // SDL_CreateTextureFromSurface copies the pixels, so the surface is freed whether or
            // not the texture was created.
            SDL.SDL_FreeSurface(surface);
        }

        return texture;
    }

    public static Vector2 RotateAround(Vector2 vec, Vector2 pivot, double theta)
    {
        // This is the standard rotation of vec about pivot by theta radians. With y pointing down
        // on screen, a positive theta turns clockwise; for example, (1,0) about (0,0) by pi/2
        // gives (0,1).
        return new Vector2(
            (float)(Math.Cos(theta) * (vec.X - pivot.X) - Math.Sin(theta) * (vec.Y - pivot.Y) + pivot.X),
            (float)(Math.Sin(theta) * (vec.X - pivot.X) + Math.Cos(theta) * (vec.Y - pivot.Y) + pivot.Y));
    }

    static int   _pos;
    static int   _neg;
    static float _x1;
    static int   _i2;
    static float _x2;
    static float _y2;
    static float _x;
    static float _y;
    static float _d;
    static float _y1;

    /// <summary>
    /// A point counts as inside when the edge cross product d has the same sign for every edge. A d
    /// of zero, meaning the point lies on an edge's line, counts for neither side, and an empty
    /// polygon returns true. For the square (0,0),(10,0),(10,10),(0,10) and the point (15,5), edge
    /// 0 gives d = -50 and edge 1 gives +50, so it returns false.
    /// </summary>
    public static bool IsInConvexPolygon(ref Vector2 testPoint, ref Vector2[] polygon)
    {
        _pos = 0;
        _neg = 0;
        for (int i1 = 0; i1 < polygon.Length; i1++) {
            if (polygon[i1] == testPoint) {
                return true;
            }
            _x1 = polygon[i1].X;
            _y1 = polygon[i1].Y;
            _i2 = i1 < polygon.Length - 1 ? i1 + 1 : 0;
            _x2 = polygon[_i2].X;
            _y2 = polygon[_i2].Y;
            _x  = testPoint.X;
            _y  = testPoint.Y;
            _d  = (_x - _x1) * (_y2 - _y1) - (_y - _y1) * (_x2 - _x1);
            if (_d > 0F) _pos++;
            if (_d < 0F) _neg++;
            if (_pos > 0 && _neg > 0) return false;
        }
        return true;
    }

    public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
    {
        if (val.CompareTo(min) < 0) return min;
        if (val.CompareTo(max) > 0) return max;
        return val;
    }

    public static float Lerp(float origin, float target, float percent)
    {
        return origin + (target - origin) * percent;
    }

    public static bool CoinToss()
    {
        return Random.NextDouble() < 0.5f;
    }
}
