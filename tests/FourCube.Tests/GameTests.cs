/*
 * Each test hands its body to GameThread.Run, so it runs on the one thread that owns the shared
 * game, and most tests begin with Start to put a fresh cube and lineup in place. Moves go through
 * Claim or DoPlayerMove, with edges named by their end points through Edge. Frames steps the game
 * when a check needs the cube's or a player's Update to have run. Input is faked by writing
 * InputManager's keyboard states and then calling a player's Update directly.
 */
using System.Linq;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Xunit;

using static FourCube.Player.ControlScheme;
using static FourCube.Tests.GameThread;
using FourCube.Managers;

namespace FourCube.Tests
{
    public class GameTests
    {
        [Fact]
        public void TheGameStartsWithTheBoardAndTwoPlayersTheFirstWithTheTurnUnderTheMenu()
        {
            Run(() =>
            {
                // The snapshot is taken after the first frame, so it shows the lineup the menu
                // opens with and the first player already holding the turn.
                Assert.Equal(new[] { Mouse, AI }, startSchemes);
                Assert.Equal(new[] { true, false }, startTurns);
                Assert.Equal(0, startOwnedEdges);
                Assert.True(startMenuActive);
            });
        }

        [Fact]
        public void AMoveThatClosesNothingPassesTheTurnAndShiftsAndTheFourthEdgeOfASquareKeepsIt()
        {
            Run(() =>
            {
                Start(UpDownLeftRight, WASD);
                Player second = CubeGame.players[1];
                Vector2 before = CubeGame.hypercube.Projection2DOfPoint(0);

                Assert.True(Claim(Edge(0, 1)));
                Assert.Equal(1, CubeGame.hypercube.edgeOwnership[Edge(0, 1)]);
                Assert.Same(second, Current());
                Frames(1);
                // The cube's shift is checked after a frame, once CubeGame.Update has run the
                // cube's Update.
                Assert.NotEqual(before, CubeGame.hypercube.Projection2DOfPoint(0));

                // An owned edge is refused and the turn stays.
                second.selectedEdge = Edge(0, 1);
                Assert.False(CubeGame.instance.DoPlayerMove(2));
                Assert.Equal(1, CubeGame.hypercube.edgeOwnership[Edge(0, 1)]);
                Assert.Same(second, Current());

                // Points 0, 1, 2 and 3 differ only in their two lowest bits, so these four edges
                // bound one square. Player 2 takes 0-2 and passes the turn, player 1 takes 1-3 and
                // passes it back, and player 2's 2-3 then closes the square.
                Claim(Edge(0, 2));
                Claim(Edge(1, 3));
                Assert.Same(second, Current());
                Assert.True(Claim(Edge(2, 3)));
                Assert.Same(second, Current());
                // The square's four edges all go to the player who closed it.
                Assert.All(new[] { Edge(0, 1), Edge(0, 2), Edge(1, 3), Edge(2, 3) },
                    edge => Assert.Equal(2, CubeGame.hypercube.edgeOwnership[edge]));
            });
        }

        [Fact]
        public void TheCursorPicksTheUnownedEdgeUnderIt()
        {
            Run(() =>
            {
                Start(Mouse, WASD);
                Player player = CubeGame.players[0];
                RotatingHypercube cube = CubeGame.hypercube;
                Vector2 middle = (cube.Projection2DOfPoint(5) + cube.Projection2DOfPoint(7)) / 2;
                player.SetPosition(middle);
                player.UpdateSelection();
                // Points 5 and 7 differ in one bit, so they share an edge, and a cursor at the
                // midpoint of their projections lies on that edge.
                Assert.Equal(Edge(5, 7), player.selectedEdge);
                // Wherever the cursor is, it is drawn from its own texture.
                BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
                Texture2D texture = (Texture2D)typeof(Player).GetField("texture", hidden).GetValue(player);
                Assert.True(texture.Bounds.Contains((Rectangle)typeof(Player).GetField("boundingbox", hidden).GetValue(player)));

                cube.edgeOwnership[Edge(5, 7)] = 2;
                player.UpdateSelection();
                // Once the edge is owned it can no longer be selected, even with the cursor still
                // on it.
                Assert.NotEqual(Edge(5, 7), player.selectedEdge);
            });
        }

        [Fact]
        public void ATestClaimReportsASquareWithoutRecordingIt()
        {
            Run(() =>
            {
                Start(UpDownLeftRight, WASD);
                RotatingHypercube cube = CubeGame.hypercube;
                cube.setEdgeOwnership(Edge(0, 1), 1, false);
                cube.setEdgeOwnership(Edge(0, 2), 2, false);
                cube.setEdgeOwnership(Edge(1, 3), 1, false);

                // Passing true only tests the claim. Edge 0-4 completes no square with the three
                // owned edges, while 2-3 would close square 0, 1, 3, 2 no matter who owns the
                // other three edges.
                Assert.False(cube.setEdgeOwnership(Edge(0, 4), 1, true));
                Assert.True(cube.setEdgeOwnership(Edge(2, 3), 2, true));
                Assert.Equal(0, cube.edgeOwnership[Edge(2, 3)]);
                Assert.Equal(new[] { 1, 2, 1 }, new[] { Edge(0, 1), Edge(0, 2), Edge(1, 3) }.Select(edge => cube.edgeOwnership[edge]));
                // Nothing was recorded, so the real claim still closes the square.
                Assert.True(cube.setEdgeOwnership(Edge(2, 3), 2, false));
            });
        }

        [Fact]
        public void TheAIMovesByItselfOnItsTurn()
        {
            Run(() =>
            {
                Start(AI, WASD);
                // The test checks only that the AI made a claim and passed the turn, not which
                // edge it chose.
                Frames(120);
                Assert.Contains(1, CubeGame.hypercube.edgeOwnership);
                Assert.True(CubeGame.players[1].hasTurn);
            });
        }

        [Fact]
        public void ClaimingEveryEdgeEndsTheGameWithEveryTiedPlayerAWinner()
        {
            Run(() =>
            {
                Start(UpDownLeftRight, WASD, None, AI);
                // This order leaves players 1 and 2 with 12 squares each and player 3 with none.
                ClaimInOrder(Enumerable.Range(0, RotatingHypercube.NUM_EDGES).Select(step => (4 + step * 15) % RotatingHypercube.NUM_EDGES).Reverse());
                Assert.True(CubeGame.isGameOver);
                Assert.DoesNotContain(CubeGame.players, player => player.hasTurn);
                Assert.Equal(new[] { 1, 2 }, CubeGame.winningPlayers);
                Assert.False(CubeGame.instance.DoPlayerMove(1));

                // The parade hands the first winner a square of the other's after a second.
                int firstWinnersEdges = CubeGame.hypercube.edgeOwnership.Count(owner => owner == 1);
                Frames(70);
                Assert.True(CubeGame.hypercube.edgeOwnership.Count(owner => owner == 1) > firstWinnersEdges);
            });
        }

        [Fact]
        public void ArrowsMoveTheCursorFivePixelsAnUpdateAndSpaceClaims()
        {
            Run(() =>
            {
                Start(UpDownLeftRight, WASD);
                Player player = CubeGame.players[0];
                Vector2 start = player.GetPosition();
                SetKeys(new Keys[0], new[] { Keys.Right });
                // Player.Update is called directly instead of through a frame, so InputManager's
                // Update does not replace the states set just before.
                player.Update(new GameTime());
                Assert.Equal(start + new Vector2(5, 0), player.GetPosition());

                SetKeys(new Keys[0], new[] { Keys.Space });
                player.Update(new GameTime());
                // Space claims whatever edge the cursor has selected, so the test reads the edge
                // back from selectedEdge instead of naming one.
                Assert.Equal(1, CubeGame.hypercube.edgeOwnership[player.selectedEdge]);
                Assert.True(CubeGame.players[1].hasTurn);
            });
        }

        [Fact]
        public void AKeyCountsOnceWhenItGoesDownAndAgainOnlyAfterHalfASecond()
        {
            Run(() =>
            {
                InputManager input = CubeGame.inputManager;
                SetKeys(new Keys[0], new Keys[0]);
                Assert.False(input.pressedKey(Keys.Enter));
                SetKeys(new Keys[0], new[] { Keys.Enter });
                // With Enter up in the previous state and down in the current one, the first call
                // counts the press.
                Assert.True(input.pressedKey(Keys.Enter));
                SetKeys(new[] { Keys.Enter }, new[] { Keys.Enter });
                // Held for 30 updates, half a second, it does not count again.
                for (int update = 0; update < 30; update++)
                {
                    Assert.False(input.pressedKey(Keys.Enter));
                }
                // No frame runs between these calls, so each call stands for one update of the
                // hold. The ten extra calls leave room for the repeat to come a little after the
                // thirtieth.
                Assert.Contains(true, Enumerable.Range(0, 10).Select(update => input.pressedKey(Keys.Enter)));
            });
        }
    }
}
