/*
 * Drives one player's cursor: each Update moves it from the keyboard, the mouse, a gamepad or a
 * random-choice AI, clamps it to an 800 by 600 area, and calls CubeGame.instance.DoPlayerMove when
 * the player has the turn and presses the select input. While the player has the turn, the
 * selected edge follows the hypercube edge closest to the cursor, and a highlight sound plays when
 * it changes. Turn state shows in the color's alpha, and a white flash fades after flash() is
 * called. Every fifth SetPosition call records a trail point, which DrawDrags draws as shrinking
 * copies of the cursor.
 */
using System;
using Microsoft.Xna.Framework;
using FourCube.Managers;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace FourCube
{
    public class Player : GameComponent
    {
        /// <summary>
        /// None and MaxControlSchemes have no case in handleInput's switch, so velocity stays zero
        /// and pressed stays false: the cursor never moves or selects.
        /// </summary>
        public enum ControlScheme { UpDownLeftRight, WASD, Mouse, Controller, AI, None, MaxControlSchemes };
        public Color playerColor;

        public ControlScheme controlScheme;

        private int playerNumber;

        private int controllerIndex;

        /// <summary>
        /// Fixed 15 by 15 source rectangle; DrawDrags restores dragbox from it after shrinking it
        /// for each trail point.
        /// </summary>
        private Rectangle boundingbox; // the current boudning box for the cursor
        private Rectangle dragbox; // the bounding box to draw for the drag points
        private Vector2 position;
        private Vector2 center;
        /// <summary>
        /// Trail points with the oldest at index 0 and the newest at DRAGNUMBER - 1 once the array
        /// is full; see AddDragPoints.
        /// </summary>
        private Vector2[] dragPosition;
        public int selectedEdge;
        /// <summary>
        /// Counts SetPosition calls since the last trail point; AddDragPoints resets it when it
        /// reaches 5.
        /// </summary>
        private int dragCounter = 0;
        /// <summary>
        /// Number of trail points added so far. It keeps growing past DRAGNUMBER, and AddDragPoints
        /// uses that to switch from filling slots to shifting them.
        /// </summary>
        private int dragIndexCount = 0;

        private Texture2D texture;

        public bool hasTurn;

        // AI stuff
        private const float AI_MIN_LOOK_TIME = .5f;
        private const float AI_MAX_LOOK_TIME = 1f;
        public bool AIfoundFace;
        public bool madeDecision;
        private float AItimeSpentLooking;
        private float AItimeToLook;
        /// <summary>
        /// Created only for the AI scheme, so UpdateAI depends on the player having been built with
        /// ControlScheme.AI.
        /// </summary>
        private Random rand;

        // player flash after scoring a point
        private float flashPercentage = 1;

        private const int DRAGNUMBER = 10;

        public Player(Game game, int _playerNumber, int playerSelectedNumber, ControlScheme _controlScheme, int _controllerIndex)
            : base(game)
        {
            playerNumber = _playerNumber;
            controlScheme = _controlScheme;
            controllerIndex = _controllerIndex;
            boundingbox = new Rectangle(0, 0, 15, 15);
            dragbox = boundingbox;
            position = new Vector2(400, 300);
            hasTurn = false;

            texture = Game.Content.Load<Texture2D>("ArtBox/cursor_texture");
            // Half of the 15 pixel cursor box, so Draw centers the texture on position.
            center = new Vector2(7.5f, 7.5f);

            // Runs after position is set, so every trail point starts at the cursor's start point.
            initDragPositions();

            // Selected numbers 1 to 3 get green, red and blue tints; any other value gets the
            // purple one.
            if (playerSelectedNumber == 1)
                playerColor = new Color(new Vector3(.0f, .225f, .0f));
            else if (playerSelectedNumber == 2)
                playerColor = new Color(new Vector3(.25f, .0f, .0f));
            else if (playerSelectedNumber == 3)
                playerColor = new Color(new Vector3(.0f, .0f, .4f));
            else 
                playerColor = new Color(new Vector3(.225f, .0f, .3f));
            if (controlScheme == ControlScheme.AI)
            {
                rand = new Random();
                // Gives a look time in [0.5, 1.0) seconds, for example 0.4 * 0.5 + 0.5 = 0.7.
                AItimeToLook = ((float)rand.NextDouble() * AI_MIN_LOOK_TIME) + AI_MIN_LOOK_TIME;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (hasTurn)
            {
                UpdateSelection();
                // Full alpha marks the player whose turn it is; others are drawn at alpha 100.
                playerColor.A = 255;
            }
            else
                playerColor.A = 100;

            if (flashPercentage > 0)
            {
                // Falls by 1/15 per update, so the flash fades out over about 15 updates. The
                // value can end slightly below zero, which is why Draw tests > 0.
                flashPercentage -= 1 / 15f;
            }
            // Selection still updates while the menu is open, but the cursor does not move and
            // cannot select.
            if (!CubeGame.menu.active)
            {
                handleInput();
            }
            base.Update(gameTime);
        }

        // this is where I'm putting the input handling stuff
        private void handleInput()
        {
            InputManager input = CubeGame.inputManager;
            Vector2 velocity = Vector2.Zero;
            bool pressed = false;
            switch (controlScheme)
            {
                case ControlScheme.UpDownLeftRight:
                    if (input.CurrentKeyboardState.IsKeyDown(Keys.Left))
                    {
                        velocity.X -= 1;
                    }
                    if (input.CurrentKeyboardState.IsKeyDown(Keys.Right))
                    {
                        velocity.X += 1;
                    }
                    if (input.CurrentKeyboardState.IsKeyDown(Keys.Up))
                    {
                        velocity.Y -= 1;
                    }
                    if (input.CurrentKeyboardState.IsKeyDown(Keys.Down))
                    {
                        velocity.Y += 1;
                    }
                    // Normalizing keeps diagonals from being faster: Left+Up gives (-1,-1), which
                    // becomes (-0.707,-0.707), then length 5 after scaling.
                    if (velocity.X != 0 || velocity.Y != 0)
                    {
                        velocity.Normalize();
                    }
                    // Keyboard movement is 5 pixels per update.
                    velocity *= 5;
                    pressed = input.pressedKey(Keys.Space, false);
                    break;
                case ControlScheme.WASD:
                    if (input.CurrentKeyboardState.IsKeyDown(Keys.A))
                    {
                        velocity.X -= 1;
                    }
                    if (input.CurrentKeyboardState.IsKeyDown(Keys.D))
                    {
                        velocity.X += 1;
                    }
                    if (input.CurrentKeyboardState.IsKeyDown(Keys.W))
                    {
                        velocity.Y -= 1;
                    }
                    if (input.CurrentKeyboardState.IsKeyDown(Keys.S))
                    {
                        velocity.Y += 1;
                    }
                    if (velocity.X != 0 || velocity.Y != 0)
                    {
                        velocity.Normalize();
                    }
                    velocity *= 5;
                    pressed = input.pressedKey(Keys.LeftShift, false);
                    break;
                case ControlScheme.Mouse:
                    // The mouse sets an absolute position and leaves velocity at zero.
                    position.X = input.CurrentMouseState.X;
                    position.Y = input.CurrentMouseState.Y;
                    // Only a released-to-pressed change counts, so holding the button selects
                    // once.
                    pressed = (input.CurrentMouseState.LeftButton == ButtonState.Pressed && input.PreviousMouseState.LeftButton == ButtonState.Released);
                    break;
                case ControlScheme.Controller:
                    if (input.GetCurrentGamePadState(controllerIndex).IsConnected)
                    {
                        // The right stick wins; the left stick is read only when the right one
                        // reads exactly zero.
                        velocity = input.GetCurrentGamePadState(controllerIndex).ThumbSticks.Right * 5;
                        if (velocity.Equals(Vector2.Zero))
                        {
                            velocity = input.GetCurrentGamePadState(controllerIndex).ThumbSticks.Left * 5;
                        }
                        // Stick Y is positive when pushed up, but screen Y grows downward.
                        velocity.Y = velocity.Y * -1;//left control stick returns -1 when up and +1 when down and ouput should be reverse of that
                        // The D-pad is read only when both sticks read zero.
                        if (velocity.Equals(Vector2.Zero)) //Rescanning in case right thumbstick has been released after updating velocity for left thumbstick above.
                        {
                            if (input.GetCurrentGamePadState(controllerIndex).IsButtonDown(Buttons.DPadLeft))
                            {
                                velocity.X -= 1;
                            }
                            if (input.GetCurrentGamePadState(controllerIndex).IsButtonDown(Buttons.DPadRight))
                            {
                                velocity.X += 1;
                            }
                            if (input.GetCurrentGamePadState(controllerIndex).IsButtonDown(Buttons.DPadUp))
                            {
                                velocity.Y -= 1;
                            }
                            if (input.GetCurrentGamePadState(controllerIndex).IsButtonDown(Buttons.DPadDown))
                            {
                                velocity.Y += 1;
                            }
                            if (velocity.X != 0 || velocity.Y != 0)
                            {
                                velocity.Normalize();
                            }
                            velocity *= 5;
                        }
                        else
                        {
                            // Scales stick input by its larger direction component, which slows
                            // diagonals. For example, (0.7,0.7)*5 = (3.5,3.5) has a factor of
                            // 0.707, giving about (2.47,2.47). A straight push of (1,0)*5 keeps a
                            // factor of 1.
                            var normalizedVelocity = Vector2.Normalize(velocity);
                            velocity *= Math.Max(Math.Abs(normalizedVelocity.X), Math.Abs(normalizedVelocity.Y));
                        }
                        pressed = input.pressedButton(Buttons.RightTrigger, false, controllerIndex) || input.pressedButton(Buttons.A, false, controllerIndex);
                    }
                    break;
                case ControlScheme.AI:
                    // The AI leaves velocity zero and pressed false; UpdateAI makes its own
                    // DoPlayerMove call.
                    UpdateAI();
                    break;
            }
            position += velocity;
            // Keeps the cursor inside 0..800 by 0..600 in every scheme, including the mouse.
            position.X = Math.Min(800, Math.Max(0, position.X));
            position.Y = Math.Min(600, Math.Max(0, position.Y));
            if (hasTurn && pressed)
            {
                CubeGame.instance.DoPlayerMove(playerNumber);
            }
        }
        // handle the AI selecting an edge
        public void UpdateAI()
        {
            if (hasTurn) // its my turn
            {
                if ((!AIfoundFace) && (!madeDecision)) // try to find a solution
                {
                    // Picks a new random edge on every update until a face is found or the
                    // decision is locked. An edge is tried only if edgeOwnership is 0 for it.
                    selectedEdge = rand.Next(RotatingHypercube.NUM_EDGES);
                    if (CubeGame.hypercube.edgeOwnership[selectedEdge] == 0) {
                        if (CubeGame.hypercube.setEdgeOwnership(selectedEdge, playerNumber, true))
                        {
                            // When setEdgeOwnership returns true, the random search stops and this
                            // edge is kept.
                            AIfoundFace = true;
                        }
                    }
                }
                // Once the look time has passed, the choice locks, but only while the selected
                // edge is still unowned.
                if ((AItimeSpentLooking > AItimeToLook) && (CubeGame.hypercube.edgeOwnership[selectedEdge] == 0)) // finish deciding
                {
                    madeDecision = true;
                }

                // The move is attempted a further AI_MIN_LOOK_TIME after the look time ends. Only
                // a successful move resets the timers and flags and draws a new look time. A
                // failed move is retried on each later update.
                if (AItimeSpentLooking > AItimeToLook + AI_MIN_LOOK_TIME)
                {
                    if (CubeGame.instance.DoPlayerMove(playerNumber))
                    {
                        AItimeSpentLooking = 0;
                        AIfoundFace = false;
                        madeDecision = false;
                        AItimeToLook = ((float)rand.NextDouble() * AI_MIN_LOOK_TIME) + AI_MIN_LOOK_TIME;
                    }

                }
                // Advances a fixed 1/60 second per update, whatever the real frame time is.
                AItimeSpentLooking += 1 / 60f; // there are 1/60 seconds spent looking
            }
        }

        // draw the cursor
        public void Draw()
        {
            // Begins and ends its own batch, so it must be called outside any other spriteBatch
            // Begin/End pair.
            CubeGame.spriteBatch.Begin();

            Color color = playerColor;
            if (flashPercentage > 0)
            {
                // Blends each channel toward white by flashPercentage. At 1 the channel is 255; at
                // 0.5 with R=64 it is 127.5 + 32, stored as 159.
                color.R = (byte)(255 * flashPercentage + color.R * (1 - flashPercentage));
                color.G = (byte)(255 * flashPercentage + color.G * (1 - flashPercentage));
                color.B = (byte)(255 * flashPercentage + color.B * (1 - flashPercentage));
            }

            // this is to draw the cursor
            CubeGame.spriteBatch.Draw(texture, position - center, boundingbox, color);
            CubeGame.spriteBatch.End();
        }

        // draw the 10 additional drag points which lead to the cursor
        public void DrawDrags()
        {
            CubeGame.spriteBatch.Begin();

            // this is to draw the middle points that we lag behind (previous player location)
            for (int i = 9; i >= 0; i--)
            {
                // Index i is shrunk by i + 2 with integer division. Index 0 is drawn at 15/2 = 7
                // pixels and index 9 at 15/11 = 1 pixel, so the newest point is the smallest.
                int divisor = i + 2;
                dragbox.Width /= divisor;
                dragbox.Height /= divisor;
                // Subtracting half the shrunk size centers each trail sprite on its recorded
                // point.
                CubeGame.spriteBatch.Draw(texture, new Vector2(dragPosition[i].X - dragbox.Width / 2, dragPosition[i].Y - dragbox.Height / 2), dragbox, new Color(new Vector3(.25f, .2f, .05f)));
                // Restores the full box before the next point divides it again.
                dragbox = boundingbox;
            }
            CubeGame.spriteBatch.End();

        }

        // reset the drag points
        private void initDragPositions()
        {
            dragPosition = new Vector2[DRAGNUMBER];
            dragCounter = 0;
            dragIndexCount = 0;
            for (int i = 0; i < DRAGNUMBER; i++)
            {
                dragPosition[i] = position;
            }
        }

        private void UpdateDragPoints()
        {
        }

        public void flash()
        {
            flashPercentage = 1;
        }

        // add a drag point
        private void AddDragPoints()
        {
            dragCounter = 0;
            dragIndexCount++;
            // The first DRAGNUMBER calls fill slots 0 through 9 in order. After that, every call
            // shifts all points down one slot, drops the oldest at index 0, and puts the current
            // position at the last slot.
            if (dragIndexCount > DRAGNUMBER)
            {
                for (int i = 0; i < DRAGNUMBER; i++)
                {
                    if (i < DRAGNUMBER - 1)
                    {
                        dragPosition[i] = dragPosition[i + 1];
                    }
                    else
                    {
                        dragPosition[i] = position;
                    }
                }
            }
            else
            {
                dragPosition[dragIndexCount - 1] = position;
            }
        }

        public void SetPlayerNumber(int num)
        {
            playerNumber = num;
        }

        // get the player's number
        public int GetPlayerNumber()  {
            return playerNumber;
        }

        /// <summary>
        /// Only callers of this method add trail points; handleInput changes position directly and
        /// adds none.
        /// </summary>
        public void SetPosition(Vector2 pos)
        {
            position = pos;
            dragCounter++;
            if (dragCounter == 5)
                AddDragPoints();
        }

        // get the player's position
        public Vector2 GetPosition()
        {
            return position;
        }

        // update the player's edge selection
        public void UpdateSelection()
        {
            // The AI's selectedEdge comes from UpdateAI, so it is not overwritten with the edge
            // nearest the cursor.
            if (controlScheme != ControlScheme.AI)
            {
                int previousEdge = selectedEdge;
                selectedEdge = CubeGame.hypercube.closestEdge(position);
                if (selectedEdge != previousEdge)
                {
                    CubeGame.soundManager.PlayPlayerSound(SoundManager.PlayerSoundList.Highlight);
                }
            }
        }

        // draw the player's selection
        public void DrawSelection()
        {
            // Highlights the selection in white only while no player owns the edge.
            if (CubeGame.hypercube.edgeOwnership[selectedEdge] == 0)
            {
                CubeGame.hypercube.DrawEdge(selectedEdge, new Vector3(1, 1, 1));
            }
        }
    }
}
