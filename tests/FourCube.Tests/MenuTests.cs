/*
 * Drives the shared menu through Menu.Update with faked key presses, one press per call, and
 * checks the slots it edits and the game it starts. OpenMenu resets the menu before each test
 * because the menu, like the game, lasts across tests. It swaps in the test's own slot array,
 * which the menu then edits in place.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Xunit;

using static FourCube.Player.ControlScheme;
using static FourCube.Tests.GameThread;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace FourCube.Tests
{
    public class MenuTests
    {
        private static void Press(Keys key)
        {
            // An empty previous state makes the key a new press, so each call counts it once.
            SetKeys(new Keys[0], new[] { key });
            // Update is called directly, without a frame, so InputManager keeps the faked states.
            CubeGame.menu.Update(new GameTime());
        }

        private static Menu OpenMenu(params Player.ControlScheme[] slots)
        {
            Menu menu = CubeGame.menu;
            menu.active = true;
            menu.slots = slots;
            menu.selectedSlot = 0;
            return menu;
        }

        [Fact]
        public void SteppingASlotsSchemeWrapsRound()
        {
            Run(() =>
            {
                Menu menu = OpenMenu(Mouse, AI, None, None);
                Press(Keys.Down);
                Press(Keys.Down);
                // Slot 2 starts at None, the last scheme, so one step right wraps to the first.
                // Two steps left then come back through None to AI.
                Press(Keys.Right);
                Assert.Equal(new[] { Mouse, AI, UpDownLeftRight, None }, menu.slots);
                Press(Keys.Left);
                Press(Keys.Left);
                Assert.Equal(new[] { Mouse, AI, AI, None }, menu.slots);
            });
        }

        [Fact]
        public void EnterStartsAGameWithTheChosenSlotsInSlotOrder()
        {
            Run(() =>
            {
                Start(Mouse, AI);
                Player oldPlayer = CubeGame.players[0];
                RotatingHypercube oldCube = CubeGame.hypercube;
                Menu menu = OpenMenu(WASD, None, UpDownLeftRight, AI);
                Press(Keys.Enter);

                Assert.False(menu.active);
                Assert.DoesNotContain(oldPlayer, CubeGame.instance.Components);
                Assert.Equal(new[] { WASD, UpDownLeftRight, AI }, CubeGame.players.Select(player => player.controlScheme));
                // The None slot gets no player, so the numbers run 1 to 3 without a gap. Each
                // colour still follows its slot: 1, 3 and 4.
                Assert.Equal(new[] { 1, 2, 3 }, CubeGame.players.Select(player => player.GetPlayerNumber()));
                Assert.Equal(new[] { new Color(new Vector3(0, .225f, 0)), new Color(new Vector3(0, 0, .4f)), new Color(new Vector3(.225f, 0, .3f)) },
                    CubeGame.players.Select(player => player.playerColor));
                Assert.Equal(new[] { true, false, false }, CubeGame.players.Select(player => player.hasTurn));
                Assert.NotSame(oldCube, CubeGame.hypercube);
            });
        }

        [Fact]
        public void EnterWithEverySlotNoneStartsNothing()
        {
            Run(() =>
            {
                Start(Mouse, AI);
                Player[] players = CubeGame.players.ToArray();
                Menu menu = OpenMenu(None, None, None, None);
                Press(Keys.Enter);
                // The guard on Enter leaves the menu open and the previous game's players in
                // place.
                Assert.True(menu.active);
                Assert.Equal(players, CubeGame.players);
            });
        }

        [Fact]
        public void EscapeClosesTheMenuAndOpensItAgain()
        {
            Run(() =>
            {
                Menu menu = OpenMenu(Mouse, AI, None, None);
                Press(Keys.Escape);
                Assert.False(menu.active);
                Press(Keys.Escape);
                Assert.True(menu.active);
            });
        }
    }
}
