/*
 * Draws one atlas frame at the GameObject's world transform, rotated about its own center, and can
 * keep a rotated four-corner polygon for mouse-over tests. Setting SpriteData, or anything else
 * that sets IsDirty, makes the next Update decompose the world matrix into a screen rect and an
 * angle and rebuild the polygon. Draw then only adds the camera offset to a copy of that rect. The
 * rect and the polygon stay in world pixels, so camera movement alone never needs a rebuild.
 */
namespace IxdaTec.Core.Components;

using SDL2;
using System;
using System.Numerics;
using Data;

public class Sprite : Component
{
    SDL.SDL_Rect  _renderRect;
    SDL.SDL_Rect  _finalRect;

    double  _renderRotation;
    Vector2 _direction;

    Vector3    _renderTranslation;
    Vector3    _renderScale;
    Quaternion _renderQuaternion;

    Vector2[] _boundingPolygon;
    Vector2   _boundingCenter;

    SpriteData _spriteData;

    /// <summary>
    /// A new frame may differ in size or origin, so setting it marks the render rect for rebuilding.
    /// </summary>
    public SpriteData SpriteData
    {
        get => _spriteData;
        set
        {
            _spriteData = value;
            IsDirty     = true;
        }
    }

    public SDL.SDL_Color Color { get; set; }
    public bool      CalculateBoundingPolygon { get; set; }
    public bool      MouseOverSprite { get; private set; }
    public bool      Debug { get; set; }
    public Vector2[] BoundingPolygon => _boundingPolygon;

    public Sprite(SpriteData spriteData, bool calculateBoundingPolygon = false)
    {
        SpriteData               = spriteData;
        CalculateBoundingPolygon = calculateBoundingPolygon;
        Color                    = new SDL.SDL_Color{r = 255, g = 255, b = 255, a = 255};
        _boundingPolygon         = new Vector2[4];
    }

    public override void Update(float deltaTime)
    {
        if (IsDirty)
        {
            UpdateRenderStuff();
            if (CalculateBoundingPolygon)
            {
                UpdateBoundingPolygon();
            }
            IsDirty = false;
        }

        if (CalculateBoundingPolygon)
        {
            // This runs every frame, not only on a rebuild, because the mouse can move while the
            // sprite stays still.
            MouseOverSprite = Utilities.IsInConvexPolygon(ref Input.MousePosition, ref _boundingPolygon);
            if (Input.GetKey(SDL.SDL_Scancode.SDL_SCANCODE_Q))
            {
                // GetKey is true only on the frame Q goes down, so a press toggles the outline once.
                Debug = !Debug;
            }
        }
    }

    public override void Draw(IntPtr renderer)
    {
        // The color mod is stored on the atlas texture that all these sprites share, so each
        // sprite sets its own color before copying. Only r, g and b are applied; alpha is left as
        // it is.
        SDL.SDL_SetTextureColorMod(SpriteData.AtlasTexture2D, Color.r, Color.g, Color.b);

        _finalRect =  _renderRect;
        _finalRect.x += Game.CameraOffsetX;
        _finalRect.y += Game.CameraOffsetY;

        // A null center makes SDL rotate about the destination rect's center, in degrees
        // clockwise, which is why the bounding polygon is also rotated about the rect center.
        SDL.SDL_RenderCopyEx(
            renderer, 
            SpriteData.AtlasTexture2D, 
            ref SpriteData.Rect,
            ref _finalRect, 
            _renderRotation * Utilities.RadiansToDegrees, 
            IntPtr.Zero, 
            SDL.SDL_RendererFlip.SDL_FLIP_NONE);

        if (Debug)
        {
            SDL.SDL_SetRenderDrawColor(renderer, 0, 255, 0, 255);
            SDL.SDL_RenderDrawLineF(
                renderer, 
                BoundingPolygon[0].X + Game.CameraOffsetX, BoundingPolygon[0].Y + Game.CameraOffsetY,
                BoundingPolygon[1].X + Game.CameraOffsetX, BoundingPolygon[1].Y + Game.CameraOffsetY);
            SDL.SDL_RenderDrawLineF(
                renderer, 
                BoundingPolygon[1].X + Game.CameraOffsetX, BoundingPolygon[1].Y + Game.CameraOffsetY,
                BoundingPolygon[2].X + Game.CameraOffsetX, BoundingPolygon[2].Y + Game.CameraOffsetY);
            SDL.SDL_RenderDrawLineF(
                renderer, 
                BoundingPolygon[2].X + Game.CameraOffsetX, BoundingPolygon[2].Y + Game.CameraOffsetY,
                BoundingPolygon[3].X + Game.CameraOffsetX, BoundingPolygon[3].Y + Game.CameraOffsetY);
            SDL.SDL_RenderDrawLineF(
                renderer, 
                BoundingPolygon[3].X + Game.CameraOffsetX, BoundingPolygon[3].Y + Game.CameraOffsetY,
                BoundingPolygon[0].X + Game.CameraOffsetX, BoundingPolygon[0].Y + Game.CameraOffsetY);
        }
    }

    void UpdateRenderStuff()
    {
        Matrix4x4.Decompose(GameObject.Transform.WorldTransform, out _renderScale, out _renderQuaternion, out _renderTranslation);
        // Origin is in unscaled frame pixels, so it is scaled before being subtracted. A 24x24
        // frame with origin (12,12), scale 2 and translation (100,50) gives x 76, y 26, w 48, h
        // 48.
        _renderRect.x = (int)(_renderTranslation.X - (SpriteData.Origin.x * _renderScale.X));
        _renderRect.y = (int)(_renderTranslation.Y - (SpriteData.Origin.y * _renderScale.Y));
        _renderRect.w = (int)(SpriteData.Rect.w * _renderScale.X);
        _renderRect.h = (int)(SpriteData.Rect.h * _renderScale.Y);
        // Turning the unit X axis by the world rotation and taking atan2 gives the total Z angle
        // in radians, parent rotations included.
        _direction           = Vector2.Transform(Vector2.UnitX, _renderQuaternion);
        _renderRotation      = Math.Atan2(_direction.Y, _direction.X);
    }

    void UpdateBoundingPolygon()
    {
        _boundingCenter.X = _renderRect.x + (_renderRect.w / 2F);
        _boundingCenter.Y = _renderRect.y + (_renderRect.h / 2F);

        // Corners run top-left, top-right, bottom-right, bottom-left, so each pair of consecutive
        // entries forms an edge, as IsInConvexPolygon and the debug outline expect.
        _boundingPolygon[0].X = _renderRect.x;
        _boundingPolygon[0].Y = _renderRect.y;
        _boundingPolygon[1].X = _renderRect.x + _renderRect.w;
        _boundingPolygon[1].Y = _renderRect.y;
        _boundingPolygon[2].X = _renderRect.x + _renderRect.w;
        _boundingPolygon[2].Y = _renderRect.y + _renderRect.h;
        _boundingPolygon[3].X = _renderRect.x;
        _boundingPolygon[3].Y = _renderRect.y + _renderRect.h;

        for (int i = 0; i < _boundingPolygon.Length; i++) {
            _boundingPolygon[i] = Utilities.RotateAround(_boundingPolygon[i], _boundingCenter, _renderRotation);
        }
    }
}
