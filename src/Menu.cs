/*
 * Keeps the lineup for the next game in a slot array that the arrow keys or D-pad edit, and hands
 * that array to CubeGame.NewGame on Enter or Start. Escape or Back toggles the menu at any time,
 * and the other keys are read only while it is active. CubeGame calls Draw itself, after drawing
 * the players, so the panel lies over the board.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FourCube.Managers;

namespace FourCube
{
    /// <summary>
    /// Sets up the four player slots and starts a new game; Escape opens and closes it during a
    /// game. While it is active every cursor stands still.
    /// </summary>
    public class Menu : GameComponent
    {
        /// <summary>
        /// Draw indexes this by a scheme's numeric value, so the order has to follow the
        /// ControlScheme enum.
        /// </summary>
        private static readonly string[] SCHEME_NAMES = { "arrows", "WASD", "mouse", "gamepad", "AI", "none" };

        public bool active = true;

        /// <summary>
        /// Each slot's control scheme. The game opens with this lineup.
        /// </summary>
        public Player.ControlScheme[] slots =
        {
            Player.ControlScheme.Mouse,
            Player.ControlScheme.AI,
            Player.ControlScheme.None,
            Player.ControlScheme.None,
        };
        /// <summary>
        /// Index of the highlighted slot. Up and Down clamp it to 0 through slots.Length - 1
        /// instead of wrapping.
        /// </summary>
        public int selectedSlot;

        private SpriteFont font;
        private Texture2D blank;

        public Menu(Game game)
            : base(game)
        {
            // Loading here works because CubeGame.Initialize makes the menu after CubeGame's
            // constructor has set Content.RootDirectory.
            font = Game.Content.Load<SpriteFont>("MenuFont");
            blank = Game.Content.Load<Texture2D>("ArtBox/cursor_texture");
        }

        public override void Update(GameTime gameTime)
        {
            InputManager input = CubeGame.inputManager;
            if (input.pressedKey(Keys.Escape, false) || input.pressedButton(Buttons.Back, false, 0))
            {
                // Because this is an if/else, a frame that toggles with Escape acts on no other
                // key.
                active = !active;
            }
            else if (active)
            {
                if (input.pressedKey(Keys.Up) || input.pressedButton(Buttons.DPadUp))
                {
                    selectedSlot = Math.Max(0, selectedSlot - 1);
                }
                if (input.pressedKey(Keys.Down) || input.pressedButton(Buttons.DPadDown))
                {
                    selectedSlot = Math.Min(slots.Length - 1, selectedSlot + 1);
                }
                if (input.pressedKey(Keys.Left) || input.pressedButton(Buttons.DPadLeft))
                {
                    stepScheme(-1);
                }
                if (input.pressedKey(Keys.Right) || input.pressedButton(Buttons.DPadRight))
                {
                    stepScheme(1);
                }
                // NewGame gives the turn to players[0], which would fail on an empty list, so
                // Enter needs at least one slot that is not None.
                if ((input.pressedKey(Keys.Enter) || input.pressedButton(Buttons.Start)) && slots.Any(scheme => scheme != Player.ControlScheme.None))
                {
                    CubeGame.instance.NewGame(slots);
                    active = false;
                }
            }
            base.Update(gameTime);
        }

        // step the selected slot through the control schemes, wrapping round
        private void stepScheme(int step)
        {
            int count = (int)Player.ControlScheme.MaxControlSchemes;
            // Adding count before the modulo keeps a step left from the first scheme non-negative:
            // (0 - 1 + count) % count gives count - 1, the last scheme, and one step right from
            // the last gives 0.
            slots[selectedSlot] = (Player.ControlScheme)(((int)slots[selectedSlot] + step + count) % count);
        }

        // draw the slots over the board
        public void Draw()
        {
            CubeGame.spriteBatch.Begin();
            // Scaling Black by .5 halves its alpha too, which dims the board under the text. The
            // 800 x 600 size matches the back buffer CubeGame asks for.
            CubeGame.spriteBatch.Draw(blank, new Rectangle(0, 0, 800, 600), Color.Black * .5f);
            CubeGame.spriteBatch.DrawString(font, "FourCube", new Vector2(335, 110), Color.White);
            for (int slot = 0; slot < slots.Length; slot++)
            {
                string text = (slot == selectedSlot ? "> " : "   ") + "Player " + (slot + 1) + ":  " + SCHEME_NAMES[(int)slots[slot]];
                CubeGame.spriteBatch.DrawString(font, text, new Vector2(280, 200 + slot * 50), slot == selectedSlot ? Color.White : Color.LightGray);
            }
            CubeGame.spriteBatch.DrawString(font, "Up, Down: slot    Left, Right: controls", new Vector2(147, 440), Color.LightGray);
            CubeGame.spriteBatch.DrawString(font, "Enter: new game    Escape: back to the game", new Vector2(88, 480), Color.LightGray);
            CubeGame.spriteBatch.End();
        }
    }
}
