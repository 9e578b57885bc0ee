/*
 * Describes one frame: the atlas texture, its pixel rect and its origin. As a class it is shared
 * by reference, so changing Rect or Origin affects every user.
 */
namespace IxdaTec.Core.Data;

using SDL2;
using System;

public class SpriteData
{
    public IntPtr        AtlasTexture2D;
    public SDL.SDL_Rect  Rect;
    public SDL.SDL_Point Origin;
    
    public SpriteData(IntPtr atlasTexture2D, SDL.SDL_Rect rect, SDL.SDL_Point origin)
    {
        AtlasTexture2D = atlasTexture2D;
        Rect = rect;
        Origin = origin;
    }
}
