/*
 * Pairs an ordered list of frames with a frame rate in frames per second, which Animation turns
 * into a per-frame interval.
 */
namespace IxdaTec.Core.Data;

public class AnimationData
{
    public SpriteData[] FramesSpriteData;
    public int Fps;

    public AnimationData(int fps, SpriteData[] framesSpriteData)
    {
        Fps = fps;
        FramesSpriteData = framesSpriteData;
    }
}
