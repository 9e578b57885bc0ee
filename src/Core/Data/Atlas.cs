/*
 * Loads one atlas image as an SDL texture and describes each sprite in it as a SpriteData: the
 * texture handle, a source rect and an origin. It then groups frames into AnimationData clips.
 * Load needs Utilities.Init to have run first, since LoadTexture uses the renderer stored there.
 * Every SpriteData shares the one texture, so once Dispose destroys it, none of them can be drawn.
 */
namespace IxdaTec.Core.Data;

using System.Runtime.CompilerServices;
using System;
using SDL2;
using System.Numerics;

public class Atlas : IDisposable
{
    /// <summary>
    /// IMG_Load resolves this relative path from the process working directory.
    /// </summary>
    private string _filename = "Assets/Atlas.png";

	public IntPtr AtlasTexture2D;

	public SpriteData Fontsm3x6_0;
	public SpriteData Fontsm6x11_0;
	public SpriteData SpritesBallIdle01;
	public SpriteData SpritesBallJump01;
	public SpriteData SpritesBallJump02;
	public SpriteData SpritesBallJump03;
	public SpriteData SpritesBallJump04;
	public SpriteData SpritesBallJump05;
	public SpriteData SpritesBubbleArrow;
	public SpriteData SpritesBubbleArrowDown;
	public SpriteData SpritesBubbleActive01;
	public SpriteData SpritesBubbleActive02;
	public SpriteData SpritesBubbleActive03;
	public SpriteData SpritesBubbleActive04;
	public SpriteData SpritesBubbleActive05;
	public SpriteData SpritesBubbleActive06;
	public SpriteData SpritesBubbleIdle01;
	public SpriteData SpritesBubbleIdle02;
	public SpriteData SpritesBubbleIdle03;
	public SpriteData SpritesBubbleIdle04;
	public SpriteData SpritesBubbleIdle05;
	public SpriteData SpritesEnemiesBlock01;
	public SpriteData SpritesTextBox01;

	public AnimationData SpritesBallJump;
	public AnimationData SpritesBubbleActive;
	public AnimationData SpritesBubbleIdle;


    public bool Load()
    {
        // A failed load leaves IntPtr.Zero here, and that value is copied into every SpriteData
        // below.
        AtlasTexture2D = Utilities.LoadTexture(_filename);

		// The two Fontsm entries use origin (0,0), so their top-left corner sits on the transform
		// position; the sprites below use the frame center instead.
		Fontsm3x6_0 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 2, y = 164, w = 128, h = 64}, new SDL.SDL_Point{x = 0, y = 0});
		Fontsm6x11_0 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 2, y = 2, w = 256, h = 160}, new SDL.SDL_Point{x = 0, y = 0});
		// Rect is the frame's pixel region in the atlas. Origin is the point inside it, in frame
		// pixels, that is placed at the transform position; (12,12) is the center of a 24x24
		// frame.
		SpritesBallIdle01 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 2, y = 362, w = 24, h = 24}, new SDL.SDL_Point{x = 12, y = 12});
		SpritesBallJump01 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 128, y = 230, w = 24, h = 24}, new SDL.SDL_Point{x = 12, y = 12});
		SpritesBallJump02 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 102, y = 256, w = 24, h = 24}, new SDL.SDL_Point{x = 12, y = 12});
		SpritesBallJump03 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 68, y = 290, w = 24, h = 24}, new SDL.SDL_Point{x = 12, y = 12});
		SpritesBallJump04 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 102, y = 230, w = 24, h = 24}, new SDL.SDL_Point{x = 12, y = 12});
		SpritesBallJump05 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 68, y = 264, w = 24, h = 24}, new SDL.SDL_Point{x = 12, y = 12});
		SpritesBubbleArrow = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 2, y = 296, w = 64, h = 64}, new SDL.SDL_Point{x = 32, y = 32});
		SpritesBubbleArrowDown = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 2, y = 230, w = 64, h = 64}, new SDL.SDL_Point{x = 32, y = 32});
		SpritesBubbleActive01 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 396, y = 134, w = 64, h = 64}, new SDL.SDL_Point{x = 32, y = 32});
		SpritesBubbleActive02 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 396, y = 68, w = 64, h = 64}, new SDL.SDL_Point{x = 32, y = 32});
		SpritesBubbleActive03 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 330, y = 168, w = 64, h = 64}, new SDL.SDL_Point{x = 32, y = 32});
		SpritesBubbleActive04 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 330, y = 102, w = 64, h = 64}, new SDL.SDL_Point{x = 32, y = 32});
		SpritesBubbleActive05 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 264, y = 168, w = 64, h = 64}, new SDL.SDL_Point{x = 32, y = 32});
		SpritesBubbleActive06 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 264, y = 102, w = 64, h = 64}, new SDL.SDL_Point{x = 32, y = 32});
		SpritesBubbleIdle01 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 392, y = 2, w = 64, h = 64}, new SDL.SDL_Point{x = 32, y = 32});
		SpritesBubbleIdle02 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 326, y = 36, w = 64, h = 64}, new SDL.SDL_Point{x = 32, y = 32});
		SpritesBubbleIdle03 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 198, y = 164, w = 64, h = 64}, new SDL.SDL_Point{x = 32, y = 32});
		SpritesBubbleIdle04 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 132, y = 164, w = 64, h = 64}, new SDL.SDL_Point{x = 32, y = 32});
		SpritesBubbleIdle05 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 260, y = 36, w = 64, h = 64}, new SDL.SDL_Point{x = 32, y = 32});
		SpritesEnemiesBlock01 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 68, y = 230, w = 32, h = 32}, new SDL.SDL_Point{x = 16, y = 16});
		// The 128x32 text box frame uses origin (64,16), which is its center.
		SpritesTextBox01 = new SpriteData(AtlasTexture2D, new SDL.SDL_Rect{x = 260, y = 2, w = 128, h = 32}, new SDL.SDL_Point{x = 64, y = 16});
		
        // At 20 fps the five jump frames last 0.05 s each, about 0.25 s per pass before Update's
        // rounding. Array order is playback order.
        SpritesBallJump = new AnimationData(20, new [] { SpritesBallJump01, SpritesBallJump02, SpritesBallJump03, SpritesBallJump04, SpritesBallJump05 });
		SpritesBubbleActive = new AnimationData(16, new [] { SpritesBubbleActive01, SpritesBubbleActive02, SpritesBubbleActive03, SpritesBubbleActive04, SpritesBubbleActive05, SpritesBubbleActive06 });
		// At 7 fps each of the five idle frames lasts about 0.14 s, roughly 0.71 s per pass.
		SpritesBubbleIdle = new AnimationData(7, new [] { SpritesBubbleIdle01, SpritesBubbleIdle02, SpritesBubbleIdle03, SpritesBubbleIdle04, SpritesBubbleIdle05 });

        // Returns true whether or not the texture loaded; only AtlasTexture2D shows a failure, as
        // IntPtr.Zero.
        return true;
    }

    public void Dispose()
    {
        SDL.SDL_DestroyTexture(AtlasTexture2D);
        // Only this field is cleared; the SpriteData objects keep the old handle value.
        AtlasTexture2D = IntPtr.Zero;
    }
}
