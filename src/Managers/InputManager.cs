/*
 * Polls the keyboard, mouse and four gamepads once per Update and keeps the prior snapshot of
 * each, so callers can tell a fresh press (down now, up before) from a hold. pressedKey and
 * pressedButton add auto-repeat: after roughly half a second of holding, they report further
 * presses at a short interval. Held time is kept per key and per button, but the repeat interval
 * is one counter shared by every key and button. Update must run each frame before any query,
 * because both tests read the stored snapshots.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FourCube.Managers
{
    public class InputManager : GameComponent
    {
        private const int MAX_CONTROLERS = 4;
        /// <summary>
        /// Repeat interval counter shared by every key and button, so holding several at once
        /// splits one clock between them.
        /// </summary>
        private float timeSinceRepeat = 0;
        private MouseState currentMouseState,
            previousMouseState;

        private KeyboardState currentKeyboardState,
            previousKeyboardState;

        private List<GamePadState> currentGamePadStates,
            previousGamePadStates;

        /// <summary>
        /// Seconds each key has been held, reset to zero whenever the key is queried while up.
        /// </summary>
        private Dictionary<Keys, float> timeKeyHeld;
        private Dictionary<Buttons, float> timeButtonHeld;

        public InputManager(Game game)
            : base(game)
        {
            currentMouseState = new MouseState();
            previousMouseState = new MouseState();
            currentKeyboardState = new KeyboardState();
            previousKeyboardState = new KeyboardState();

            currentGamePadStates = new List<GamePadState>();
            previousGamePadStates = new List<GamePadState>();
            // Four default slots make indexes 0 to 3 valid before the first Update.
            for (int counter = 0; counter < MAX_CONTROLERS; counter++)
            {
                currentGamePadStates.Add(new GamePadState());
                previousGamePadStates.Add(new GamePadState());
            }

            timeKeyHeld = new Dictionary<Keys, float>();
            timeButtonHeld = new Dictionary<Buttons, float>();

        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // Snapshots move to previous before polling, so current and previous are always one
            // Update apart.
            previousKeyboardState = currentKeyboardState;
            previousMouseState = currentMouseState;

            for (int counter = 0; counter < MAX_CONTROLERS; counter++)
            {
                previousGamePadStates[counter] = currentGamePadStates[counter];
            }

            currentKeyboardState = Keyboard.GetState();
            currentMouseState = Mouse.GetState();
            currentGamePadStates[0] = GamePad.GetState(PlayerIndex.One);
            currentGamePadStates[1] = GamePad.GetState(PlayerIndex.Two);
            currentGamePadStates[2] = GamePad.GetState(PlayerIndex.Three);
            currentGamePadStates[3] = GamePad.GetState(PlayerIndex.Four);

            base.Update(gameTime);
        }

        public bool pressedKey(Keys key)
        {
            return pressedKey(key, true);
        }

        public bool pressedKey(Keys key, bool repeat)
        {
            // A fresh press returns true at once; a continuing hold returns true only through the
            // repeat timer; a key queried while up has its held time reset.
            if (currentKeyboardState.IsKeyDown(key))
            {
                if (!previousKeyboardState.IsKeyDown(key))
                {
                    return true;
                }
                else if (repeat)
                {
                    if (!timeKeyHeld.ContainsKey(key))
                        timeKeyHeld[key] = 0;
                    // Time advances one 60th of a second per call, not per frame, so repeat speed
                    // assumes one query per key per Update at 60 updates a second.
                    timeKeyHeld[key] += (float)(1.0 / 60.0);
                    // Repeat begins after about 30 held calls (0.5 s), then true returns each time
                    // the shared counter passes 0.05, about every third or fourth call.
                    if (timeKeyHeld[key] > .5)
                    {
                        timeSinceRepeat += (float)(1.0 / 60.0);
                        if (timeSinceRepeat > .05)
                        {
                            timeSinceRepeat = 0;
                            return true;
                        }
                    }
                }
            }
            else
            {
                timeKeyHeld[key] = 0;
            }
            return false;   
        }

        public bool pressedButton(Buttons button)
        {
            // Only controller index 0 is checked, with repeat on.
            for (int counter = 0; counter < 1; counter++)
            {
                if (pressedButton(button, true, counter))
                {
                    return true;
                }
            }
            return false;
        }

        public bool pressedButton(Buttons button, bool repeat, int controllerIndex)
        {
            // A disconnected controller gives false without resetting timeButtonHeld.
            if (!currentGamePadStates[controllerIndex].IsConnected)
            {
                return false;
            }
            if (currentGamePadStates[controllerIndex].IsButtonDown(button))
            {
                if (!previousGamePadStates[controllerIndex].IsButtonDown(button))
                {
                    return true;
                }
                else if (repeat)
                {
                    if (!timeButtonHeld.ContainsKey(button))
                        timeButtonHeld[button] = 0;
                    timeButtonHeld[button] += (float)(1.0 / 60.0);
                    if (timeButtonHeld[button] > .5)
                    {
                        timeSinceRepeat += (float)(1.0 / 60.0);
                        if (timeSinceRepeat > .05)
                        {
                            timeSinceRepeat = 0;
                            return true;
                        }
                    }
                }
            }
            else
            {
                timeButtonHeld[button] = 0;
            }
            return false;   
        }

        public GamePadState GetCurrentGamePadState(int controllerIndex)
        {
            return currentGamePadStates[controllerIndex];
        }

        public GamePadState GetPreviousGamePadState(int controllerIndex)
        {
            return previousGamePadStates[controllerIndex];
        }

        public MouseState CurrentMouseState { get { return currentMouseState; } }
        public MouseState PreviousMouseState { get { return previousMouseState; } }
        public KeyboardState CurrentKeyboardState { get { return currentKeyboardState; } }
        public KeyboardState PreviousKeyboardState { get { return previousKeyboardState; } }
    }
}
