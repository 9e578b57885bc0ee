/*
 * Owns the SDL window, renderer, audio, cursors and frame loop. The constructor sizes the window
 * at twice the render resolution and calls Init. Only if Init succeeds does it set up Utilities
 * and Input and enter Start. Start loops Update then Draw until Input reports quit, then releases
 * everything in Close, so the constructor returns only after the game ends. Static fields give the
 * rest of the game the render size, camera offsets, active scene and last frame time.
 */
using System;
using System.Diagnostics;
using System.Numerics;
using IxdaTec.Ggj;
using SDL2;

namespace IxdaTec.Core
{
    public class Game
    {
        /// <summary>
        /// Size of the off-screen texture that every frame is drawn into before being scaled to the
        /// window.
        /// </summary>
        public static int RenderWidth = 200;
        public static int RenderHeight = 270;
        public static int ScreenWidth;
        public static int ScreenHeight;
        public static Vector3 CameraPosition = Vector3.Zero;
        /// <summary>
        /// Screen offset of the camera, recomputed at the top of each Update: with the camera at X
        /// 0 it is 200/2 - 0 = 100, at X 40 it is 60. The initializers only cover the time before
        /// the first Update.
        /// </summary>
        public static int CameraOffsetX = (int)(RenderWidth / 2f - CameraPosition.X);
        public static int CameraOffsetY = (int)(RenderHeight / 2f - CameraPosition.Y);
        public static Scene ActiveScene;
        
        /// <summary>
        /// Seconds spent in the previous Update plus Draw; it is 0 during the first frame because
        /// the stopwatch has not been read yet.
        /// </summary>
        public static float DeltaTime { get; private set; }
        
        private IntPtr _window = IntPtr.Zero;
        private IntPtr _renderer = IntPtr.Zero;
        private IntPtr _renderTexture = IntPtr.Zero;
        private IntPtr _cursorNormalSurface = IntPtr.Zero;
        private IntPtr _cursorNormal = IntPtr.Zero;
        private IntPtr _cursorClickSurface = IntPtr.Zero;
        private IntPtr _cursorClick = IntPtr.Zero;

        private bool _quit;
        private bool _fullscreen;

        private readonly Stopwatch _stopwatch;
        
        public Game()
        {
            ScreenWidth  = RenderWidth * 2;
            ScreenHeight = RenderHeight * 2;
            _stopwatch = new Stopwatch();
            if (Init())
            {
                Utilities.Init(_renderer);
                Input.Init();
                Start();
            }
        }

        private bool Init()
        {
            // A failure is recorded in success, but later steps still run where their handles
            // exist, so one call can print several errors.
            bool success = true;
            if (SDL.SDL_Init(SDL.SDL_INIT_EVERYTHING) < 0)
            {
                System.Console.WriteLine("SDL could not initialize! SDL_Error: {0}", SDL.SDL_GetError());
                success = false;
            }
            else
            {
                if (SDL.SDL_SetHint(SDL.SDL_HINT_RENDER_SCALE_QUALITY, "0") == SDL.SDL_bool.SDL_FALSE)
                {
                    System.Console.WriteLine("Warning: Nearest texture filtering not enabled!");
                }

                // With vsync on, presenting waits for the display refresh, which paces the loop
                // since nothing else in it waits.
                SDL.SDL_SetHint(SDL.SDL_HINT_RENDER_VSYNC, "1");
                SDL.SDL_CreateWindowAndRenderer(ScreenWidth, ScreenHeight, SDL.SDL_WindowFlags.SDL_WINDOW_SHOWN, out _window, out _renderer);

                if (_window == IntPtr.Zero)
                {
                    System.Console.WriteLine("Window could not be created! SDL_Error: {0}", SDL.SDL_GetError());
                    success = false;
                }
                else
                {
                    SDL.SDL_SetWindowResizable(_window, SDL.SDL_bool.SDL_TRUE);
                    SDL.SDL_SetWindowMinimumSize(_window, RenderWidth, RenderHeight);
                    SDL.SDL_SetWindowTitle(_window, "Deep");
                    
                    // Mix_Init returns the flags it could initialise, so a missing decoder shows as a
                    // missing flag.
                    var mixerFlags = SDL_mixer.MIX_InitFlags.MIX_INIT_MP3 | SDL_mixer.MIX_InitFlags.MIX_INIT_OGG;
                    if ((SDL_mixer.Mix_Init(mixerFlags) & (int)mixerFlags) != (int)mixerFlags)
                    {
                        System.Console.WriteLine("SDL_Mixer could not initialize the Mp3 and Ogg decoders!");
                        success = false;
                    }
                    else if(SDL_mixer.Mix_OpenAudio(22050, SDL_mixer.MIX_DEFAULT_FORMAT, 2, 4096) < 0)
                    {
                        System.Console.WriteLine("SDL_Mixer could not initialize the audio settings");
                        success = false;
                    }

                    if (_renderer == IntPtr.Zero)
                    {
                        System.Console.WriteLine("Renderer could not be created! SDL Error: {0}", SDL.SDL_GetError());
                        success = false;
                    }
                    else
                    {
                        // Draw renders the scene into this fixed-size target texture. Logical size
                        // plus integer scaling then fit it into the window in whole-pixel
                        // multiples, letterboxing any leftover area.
                        _renderTexture = SDL.SDL_CreateTexture(_renderer, SDL.SDL_PIXELFORMAT_RGBA8888,
                            (int)SDL.SDL_TextureAccess.SDL_TEXTUREACCESS_TARGET, RenderWidth, RenderHeight);
                        SDL.SDL_RenderSetIntegerScale(_renderer, SDL.SDL_bool.SDL_TRUE);
                        SDL.SDL_RenderSetLogicalSize(_renderer, RenderWidth, RenderHeight);
                        SDL.SDL_SetRenderDrawColor(_renderer, 32, 32, 32, 255);

                        var flags = SDL_image.IMG_InitFlags.IMG_INIT_PNG;
                        if (!(SDL_image.IMG_Init(flags) > 0 & (int)flags > 0))
                        {
                            System.Console.WriteLine("SDL_image could not initialize! SDL_image Error: {0}", SDL.SDL_GetError());
                            success = false;
                        }
                        
                        _cursorNormalSurface = SDL_image.IMG_Load("Assets/CursorNormal.png");
                        _cursorClickSurface = SDL_image.IMG_Load("Assets/CursorClick.png");
                        if (_cursorNormalSurface == IntPtr.Zero)
                        {
                            System.Console.WriteLine("Unable to load cursor image Assets/CursorNormal.png! SDL Error: {0}", SDL.SDL_GetError());
                            success = false;
                        }
                        else
                        {
                            // The cursor hotspot is pixel 16,16 of each image; the surfaces are
                            // kept until Close frees them.
                            _cursorNormal = SDL.SDL_CreateColorCursor(_cursorNormalSurface, 16, 16);
                            _cursorClick = SDL.SDL_CreateColorCursor(_cursorClickSurface, 16, 16);
                            SDL.SDL_SetCursor(_cursorNormal);
                        }
                    }
                }
            }

            return success;
        }

        public void Start()
        {
            ActiveScene = new MainScene("GGJ Main Scene");
            
            // Runs one full collection after the scene is built and before the first frame.
            System.GC.Collect();
            
            while (_quit == false)
            {
                // The restart/stop pair times only Update and Draw, and the result becomes the
                // DeltaTime passed to the next frame's scene update.
                _stopwatch.Restart();
                Update();
                Draw();
                _stopwatch.Stop();
                DeltaTime = (float)_stopwatch.Elapsed.TotalSeconds;
            }
            
            Close();
        }

        public void Update()
        {
            CameraOffsetX = (int)(RenderWidth / 2f - CameraPosition.X);
            CameraOffsetY = (int)(RenderHeight / 2f - CameraPosition.Y);
            
            Input.Update();
            _quit = Input.Quit;
            
            // GetKey is true only on the frame F goes from up to down, so holding F toggles
            // fullscreen once.
            if (Input.GetKey(SDL.SDL_Scancode.SDL_SCANCODE_F))
            {
                if (_fullscreen == false)
                {
                    SDL.SDL_SetWindowFullscreen(_window, (uint)SDL.SDL_WindowFlags.SDL_WINDOW_FULLSCREEN_DESKTOP);
                    _fullscreen = true;
                }
                else
                {
                    SDL.SDL_SetWindowFullscreen(_window, 0);
                    _fullscreen = false;
                }
            }

            // Button 0 is the left button: the cursor image switches on press and switches back on
            // release.
            if (Input.GetMouseButtonDown(0))
            {
                SDL.SDL_SetCursor(_cursorClick);
            }

            if (Input.GetMouseButtonUp(0))
            {
                SDL.SDL_SetCursor(_cursorNormal);
            }

            // The scene receives the duration of the previous frame.
            ActiveScene?.Update(DeltaTime);
        }

        public void Draw()
        {
            // Setup render surface
            SDL.SDL_SetRenderTarget(_renderer, _renderTexture);
            
            // Clear screen
            SDL.SDL_SetRenderDrawColor(_renderer, 32, 32, 32, 255);
            SDL.SDL_RenderClear(_renderer);
            
            // PreDraw must come first, because it rebuilds the Z order that Draw walks.
            ActiveScene?.PreDraw();
            ActiveScene?.Draw(_renderer);

            // Set screen back to buffer
            SDL.SDL_SetRenderTarget(_renderer, IntPtr.Zero);
            // The window itself is cleared to black, so any letterbox bars around the scaled
            // texture are black while the texture keeps its dark grey background.
            SDL.SDL_SetRenderDrawColor(_renderer, 0, 0, 0, 255);
            SDL.SDL_RenderClear(_renderer);
            
            // Draw render surface
            SDL.SDL_RenderCopyEx(_renderer, _renderTexture, IntPtr.Zero, IntPtr.Zero, 0, IntPtr.Zero,
                SDL.SDL_RendererFlip.SDL_FLIP_NONE);
            
            SDL.SDL_RenderPresent(_renderer);
        }

        private void Close()
        {
            // The scene is disposed first, then input, then SDL objects from cursors up to the
            // window, and the library shutdowns run last after every handle from them is
            // destroyed.
            ActiveScene?.Dispose();
            Input.Close();
            
            SDL.SDL_FreeCursor(_cursorNormal);
            SDL.SDL_FreeCursor(_cursorClick);
            SDL.SDL_FreeSurface(_cursorNormalSurface);
            SDL.SDL_FreeSurface(_cursorClickSurface);
            SDL.SDL_DestroyTexture(_renderTexture);
            SDL.SDL_DestroyRenderer(_renderer);
            SDL.SDL_DestroyWindow(_window);
            _window = IntPtr.Zero;
            _renderer = IntPtr.Zero;
            
            SDL_mixer.Mix_CloseAudio();
            SDL_mixer.Mix_Quit();
            SDL_image.IMG_Quit();
            SDL.SDL_Quit();
        }
    }
}
