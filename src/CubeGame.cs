using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FourCube.Managers;

namespace FourCube
{
    /// <summary>
    /// The game. It holds what the cube, the players and the managers share, starts each game and
    /// rules on every move.
    /// </summary>
    public class CubeGame : Game
    {
        public static CubeGame instance;
        public static GraphicsDeviceManager graphics;
        public static SpriteBatch spriteBatch;
        public static BasicEffect effect;
        public static Matrix world;
        public static Matrix view;
        public static Matrix projection;
        public static InputManager inputManager;
        public static SoundManager soundManager;
        public static Menu menu;
        public static RotatingHypercube hypercube;
        /// <summary>
        /// A player's number is its 1-based place in this list.
        /// </summary>
        public static List<Player> players = new List<Player>();
        public static bool isGameOver;
        public static List<int> winningPlayers = new List<int>();

        public CubeGame()
        {
            instance = this;
            graphics = new GraphicsDeviceManager(this);
            // Projection2DOfPoint and the cursor clamp assume an 800 x 600 screen.
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 600;
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            // The input manager is added first, so it updates before the players read it.
            inputManager = new InputManager(this);
            Components.Add(inputManager);
            soundManager = new SoundManager(this);
            Components.Add(soundManager);
            menu = new Menu(this);
            Components.Add(menu);
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            effect = new BasicEffect(GraphicsDevice);
            // The tilt keeps edges from lying on one line on screen: seen straight on, the
            // fourth-axis edges would cover the Z edges.
            world = Matrix.CreateRotationY(.5f) * Matrix.CreateRotationX(.35f);
            view = Matrix.CreateLookAt(new Vector3(0, 0, 5), Vector3.Zero, Vector3.Up);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 800f / 600f, .1f, 100);
            // The drone plays for the whole run.
            soundManager.PlayBgmSound(SoundManager.BgmSoundList.Drone);
            NewGame(menu.slots);
        }

        /// <summary>
        /// Starts a game on a new cube with a player for each slot not set to None, in slot order.
        /// The slot gives the colour and the gamepad. The drums play while a game runs.
        /// </summary>
        public void NewGame(Player.ControlScheme[] slots)
        {
            if (hypercube != null)
            {
                soundManager.StopBgmSound(SoundManager.BgmSoundList.loopdrums);
            }
            foreach (Player player in players)
            {
                Components.Remove(player);
            }
            players.Clear();
            hypercube = new RotatingHypercube();
            for (int slot = 0; slot < slots.Length; slot++)
            {
                if (slots[slot] != Player.ControlScheme.None)
                {
                    Player player = new Player(this, players.Count + 1, slot + 1, slots[slot], slot);
                    players.Add(player);
                    Components.Add(player);
                }
            }
            players[0].hasTurn = true;
            soundManager.PlayBgmSound(SoundManager.BgmSoundList.loopdrums);
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            hypercube.Update();
            // Handing each position back moves the player's trail.
            foreach (Player player in players)
            {
                player.SetPosition(player.GetPosition());
            }
        }

        /// <summary>
        /// Claims player playerNumber's selected edge. Closing a square keeps the turn; anything
        /// else passes it to the next player and shifts the cube. Returns false, changing nothing,
        /// once the game is over or when the edge is already owned.
        /// </summary>
        public bool DoPlayerMove(int playerNumber)
        {
            Player player = players[playerNumber - 1];
            if (isGameOver || hypercube.edgeOwnership[player.selectedEdge] != 0)
            {
                return false;
            }
            soundManager.PlayPlayerSound(SoundManager.PlayerSoundList.Select);
            if (hypercube.setEdgeOwnership(player.selectedEdge, playerNumber, false))
            {
                soundManager.PlayHyperCubeSound(SoundManager.HypercubeSoundList.Surface);
                player.flash();
            }
            else
            {
                player.hasTurn = false;
                players[playerNumber % players.Count].hasTurn = true;
                hypercube.rotate();
            }
            return true;
        }

        /// <summary>
        /// Called by the cube once every square is taken. Nobody has the turn, the drums stop, and
        /// the cube's Update runs the winners' parade.
        /// </summary>
        public void GameOver()
        {
            isGameOver = true;
            soundManager.StopBgmSound(SoundManager.BgmSoundList.loopdrums);
            foreach (Player player in players)
            {
                player.hasTurn = false;
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            hypercube.Draw(false);
            hypercube.Draw(true);
            foreach (Player player in players)
            {
                player.DrawDrags();
            }
            foreach (Player player in players)
            {
                if (player.hasTurn)
                {
                    player.DrawSelection();
                }
            }
            foreach (Player player in players)
            {
                player.Draw();
            }
            if (menu.active)
            {
                menu.Draw();
            }
            base.Draw(gameTime);
        }
    }
}
