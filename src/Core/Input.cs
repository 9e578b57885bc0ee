/*
 * Static per-frame snapshot of keyboard, mouse and one game controller, built on SDL. Init must
 * run once after SDL is initialised, to open the first game controller and size the buffers.
 * Update must then run once per frame before any queries. It clears the mouse flags, moves current
 * button and key states into the before buffers, drains the SDL event queue and reads fresh
 * states. Queries compare the two snapshots, so a press or release edge is visible for one frame,
 * while a held state lasts as long as the key or button is down.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.InteropServices;
using SDL2;

namespace IxdaTec.Core
{
    public static class Input
    {
        /// <summary>
        /// Set by a window-close event or by a fresh Escape press, and never reset here.
        /// </summary>
        public static  bool       Quit;
        public static  int        MouseX;
        public static  int        MouseY;
        
        public static Vector2 MousePosition;

        /// <summary>
        /// Key states are copied out of SDL's own array into managed buffers so the previous frame
        /// can be kept for edge tests; both buffers are indexed by scancode.
        /// </summary>
        private static int    _keyboardStateSize;
        private static byte[] _keyboardStateBefore;
        private static byte[] _keyboardStateNow;
        private static IntPtr _keyboardStateNowIntPtr;
        
        /// <summary>
        /// Per-frame event flags for left, right and middle buttons, set by events and cleared at
        /// the start of each Update.
        /// </summary>
        private static bool[] _mouseButtonDown;
        private static bool[] _mouseButtonUp;

        public static IntPtr Controller;
        /// <summary>
        /// Only four buttons are tracked, so querying any other button throws from the dictionary
        /// lookup.
        /// </summary>
        private static Dictionary<SDL.SDL_GameControllerButton, byte> _gameControllerNow;
        private static Dictionary<SDL.SDL_GameControllerButton, byte> _gameControllerBefore;
        private static float                                          _gameControllerAxisXRaw;
        private static float                                          _gameControllerAxisYRaw;
        
        /// <summary>
        /// Raw magnitudes under 500 read as 0 and others are divided by 32767, so a raw 16384 gives
        /// about 0.5 and full deflection gives about ±1.
        /// </summary>
        public static float GameControllerAxisX => Math.Abs(_gameControllerAxisXRaw) < 500 ? 0 : _gameControllerAxisXRaw / 32767f; 
        public static float GameControllerAxisY => Math.Abs(_gameControllerAxisYRaw) < 500 ? 0 : _gameControllerAxisYRaw / 32767f;

        public static void Init()
        {
            // Open the first available controller.
            if (SDL.SDL_NumJoysticks() < 1) {
                Console.WriteLine("Warning: No joysticks connected!");
            } else {
                // Stops at the first joystick SDL recognises as a game controller; if none
                // qualifies, Controller stays zero, button queries return false and the axes stay
                // 0.
                for (int i = 0; i < SDL.SDL_NumJoysticks(); i++)
                {
                    if (SDL.SDL_IsGameController(i) == SDL.SDL_bool.SDL_TRUE) {
                        Controller = SDL.SDL_GameControllerOpen(i);
                        break;
                    }
                }
            }

            if (Controller == IntPtr.Zero)
            {
                Console.WriteLine("Warning: No game controllers connected!");
            }

            _mouseButtonDown = new bool[3];
            _mouseButtonUp = new bool[3];
            
            // SDL reports its key array pointer and length, and the managed buffers are sized to
            // that once. The first Update copies this initial read into the before buffer, so a
            // key already held at startup reports no press.
            _keyboardStateNowIntPtr = SDL.SDL_GetKeyboardState(out _keyboardStateSize);
            _keyboardStateNow = new byte[_keyboardStateSize];
            _keyboardStateBefore = new byte[_keyboardStateSize];
            Marshal.Copy(_keyboardStateNowIntPtr, _keyboardStateNow, 0, _keyboardStateNow.Length);

            _gameControllerNow = new Dictionary<SDL.SDL_GameControllerButton, byte>(4)
            {
                {SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A, 0},
                {SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_B, 0},
                {SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_RIGHTSHOULDER, 0},
                {SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_LEFTSHOULDER, 0}
            };
            _gameControllerBefore = new Dictionary<SDL.SDL_GameControllerButton, byte>(4)
            {
                {SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A, 0},
                {SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_B, 0},
                {SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_RIGHTSHOULDER, 0},
                {SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_LEFTSHOULDER, 0}
            };
        }

        public static void Update()
        {
            // Clearing before the event loop means a press or release is reported only in the
            // frame whose events contained it.
            for (int i = 0; i < _mouseButtonDown.Length; i++)
            {
                _mouseButtonDown[i] = false;
            }
            
            for (int i = 0; i < _mouseButtonUp.Length; i++)
            {
                _mouseButtonUp[i] = false;
            }

            PollGamepad();
            
            while (SDL.SDL_PollEvent(out var e) != 0)
            {
                if (e.type == SDL.SDL_EventType.SDL_QUIT)
                {
                    Quit = true;
                }

                if (e.type == SDL.SDL_EventType.SDL_MOUSEMOTION)
                {
                    MouseX = e.motion.x;
                    MouseY = e.motion.y;
                    MousePosition.X = MouseX;
                    MousePosition.Y = MouseY;
                }

                if (e.type == SDL.SDL_EventType.SDL_MOUSEBUTTONDOWN)
                {
                    // The buttons are stored as index 0 = left, 1 = right, 2 = middle.
                    if (e.button.button == SDL.SDL_BUTTON_LEFT)
                    {
                        _mouseButtonDown[0] = true;
                    }
                    if (e.button.button == SDL.SDL_BUTTON_RIGHT)
                    {
                        _mouseButtonDown[1] = true;
                    }
                    if (e.button.button == SDL.SDL_BUTTON_MIDDLE)
                    {
                        _mouseButtonDown[2] = true;
                    }
                }

                if (e.type == SDL.SDL_EventType.SDL_MOUSEBUTTONUP)
                {
                    if (e.button.button == SDL.SDL_BUTTON_LEFT)
                    {
                        _mouseButtonUp[0] = true;
                    }
                    if (e.button.button == SDL.SDL_BUTTON_RIGHT)
                    {
                        _mouseButtonUp[1] = true;
                    }
                    if (e.button.button == SDL.SDL_BUTTON_MIDDLE)
                    {
                        _mouseButtonUp[2] = true;
                    }
                }
            }
            
            // Down: 0 + 1 = 1 then the result will be pressed
            // Up:   1 + 0 = 1 then the result will be released
            Array.Copy(_keyboardStateNow, _keyboardStateBefore, _keyboardStateSize);
            // The key snapshot is taken after the events are drained, because SDL updates its key
            // array while pumping events.
            _keyboardStateNowIntPtr = SDL.SDL_GetKeyboardState(out _);
            Marshal.Copy(_keyboardStateNowIntPtr, _keyboardStateNow, 0, _keyboardStateNow.Length);


            // Escape is read with GetKey, so quitting happens on the frame Escape is first
            // pressed.
            if (GetKey(SDL.SDL_Scancode.SDL_SCANCODE_ESCAPE))
            {
                Quit = true;
            }
        }

        public static bool GetKey(SDL.SDL_Scancode scancode)
        {
            // True only on the press frame (up before, down now); holding the key returns true
            // once.
            if (_keyboardStateBefore[(int)scancode] == 0 && _keyboardStateNow[(int)scancode] != 0)
            {
                return true;
            }
            return false;
        }

        public static bool GetKeyDown(SDL.SDL_Scancode scancode)
        {
            // True on every frame the key is down, not just the first.
            if (_keyboardStateNow[(int)scancode] != 0)
            {
                return true;
            }
            return false;
        }
        
        public static bool GetKeyUp(SDL.SDL_Scancode scancode)
        {
            // True only on the release frame (down before, up now).
            if (_keyboardStateBefore[(int)scancode] != 0 && _keyboardStateNow[(int)scancode] == 0)
            {
                return true;
            }
            return false;
        }

        public static bool GetMouseButtonDown(int mouseButtonId)
        {
            // Ids are 0 left, 1 right, 2 middle, and any other id throws.
            return _mouseButtonDown[mouseButtonId];
        }
        
        public static bool GetMouseButtonUp(int mouseButtonId)
        {
            return _mouseButtonUp[mouseButtonId];
        }

        public static bool GetButton(SDL.SDL_GameControllerButton button)
        {
            if (Controller == IntPtr.Zero)
            {
                return false;
            }
            
            // The same press-edge rule as GetKey, applied to the controller snapshots.
            if (_gameControllerBefore[button] == 0 && _gameControllerNow[button] != 0)
            {
                return true;
            }
            return false;
        }
        
        public static bool GetButtonDown(SDL.SDL_GameControllerButton button)
        {
            if (Controller == IntPtr.Zero)
            {
                return false;
            }
            
            if (_gameControllerNow[button] != 0)
            {
                return true;
            }
            return false;
        }
        
        public static bool GetButtonUp(SDL.SDL_GameControllerButton button)
        {
            if (Controller == IntPtr.Zero)
            {
                return false;
            }
            
            if (_gameControllerBefore[button] != 0 && _gameControllerNow[button] == 0)
            {
                return true;
            }
            return false;
        }
        
        private static void PollGamepad()
        {
            if (Controller != IntPtr.Zero)
            {
                // Before takes the previous Now values before Now is re-read, so each edge lasts
                // one frame.
                _gameControllerBefore[SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A] = _gameControllerNow[SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A];
                _gameControllerBefore[SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_B] = _gameControllerNow[SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_B];
                _gameControllerBefore[SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_RIGHTSHOULDER] = _gameControllerNow[SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_RIGHTSHOULDER];
                _gameControllerBefore[SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_LEFTSHOULDER] = _gameControllerNow[SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_LEFTSHOULDER];
                _gameControllerNow[SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A] = SDL.SDL_GameControllerGetButton(Controller, SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A);
                _gameControllerNow[SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_B] = SDL.SDL_GameControllerGetButton(Controller, SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_B);
                _gameControllerNow[SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_RIGHTSHOULDER] = SDL.SDL_GameControllerGetButton(Controller, SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_RIGHTSHOULDER);
                _gameControllerNow[SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_LEFTSHOULDER] = SDL.SDL_GameControllerGetButton(Controller, SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_LEFTSHOULDER);

                _gameControllerAxisXRaw = SDL.SDL_GameControllerGetAxis(Controller, SDL.SDL_GameControllerAxis.SDL_CONTROLLER_AXIS_LEFTX);
                _gameControllerAxisYRaw = SDL.SDL_GameControllerGetAxis(Controller, SDL.SDL_GameControllerAxis.SDL_CONTROLLER_AXIS_LEFTY);
            }
        }

        public static void Close()
        {
            // Called from Game.Close; Controller is zero if no game controller was opened.
            SDL.SDL_GameControllerClose(Controller);
        }
    }
}
