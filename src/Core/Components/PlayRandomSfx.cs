/*
 * Plays one clip, picked at random from the given SDL_mixer chunks, when the space-key check
 * passes.
 */
namespace IxdaTec.Core.Components;

using System;
using SDL2;

public class PlayRandomSfx : Component
{
    IntPtr[] _sfxTracks;

    public PlayRandomSfx(IntPtr[] sfxTracks)
    {
        _sfxTracks = sfxTracks;
    }

    public override void Update(float deltaTime)
    {
        if (Input.GetKey(SDL.SDL_Scancode.SDL_SCANCODE_SPACE))
        {
            // Channel -1 takes the first free channel, and 0 loops plays the chunk once.
            SDL_mixer.Mix_PlayChannel(-1, _sfxTracks[Utilities.Random.Next(0, _sfxTracks.Length)], 0);
        }
    }


}
