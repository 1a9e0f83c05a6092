using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;

using Microsoft.Xna.Framework.Input;

using FourCube.Managers;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FourCube.Tests
{
    /// <summary>
    /// One CubeGame for all tests, on a thread of its own: its window and OpenGL context belong to
    /// the thread that made them. Each test runs its body there and steps the game a frame at a time.
    /// </summary>
    public static class GameThread
    {
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        /// <summary>
        /// What the game showed after its first frame, before any test changed it: each player's
        /// control scheme and turn, how many edges were owned and whether the menu was open.
        /// </summary>
        public static Player.ControlScheme[] startSchemes;
        public static bool[] startTurns;
        public static int startOwnedEdges;
        public static bool startMenuActive;

        static GameThread()
        {
            Thread thread = new Thread(() =>
            {
                new CubeGame().RunOneFrame();
                startSchemes = CubeGame.players.Select(player => player.controlScheme).ToArray();
                startTurns = CubeGame.players.Select(player => player.hasTurn).ToArray();
                startOwnedEdges = CubeGame.hypercube.edgeOwnership.Count(owner => owner != 0);
                startMenuActive = CubeGame.menu.active;
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public static void Run(Action body)
        {
            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        body();
                    }
                    catch (Exception exception)
                    {
                        failure = ExceptionDispatchInfo.Capture(exception);
                    }
                    done.Set();
                });
                done.Wait();
            }
            failure?.Throw();
        }

        /// <summary>
        /// Starts a game with these slots and closes the menu, as Enter on the menu does.
        /// </summary>
        public static void Start(params Player.ControlScheme[] slots)
        {
            CubeGame.instance.NewGame(slots);
            CubeGame.menu.active = false;
        }

        public static Player Current()
        {
            return CubeGame.players.Single(player => player.hasTurn);
        }

        /// <summary>
        /// The player with the turn claims this edge, as a press of theirs would.
        /// </summary>
        public static bool Claim(int edge)
        {
            Player player = Current();
            player.selectedEdge = edge;
            return CubeGame.instance.DoPlayerMove(player.GetPlayerNumber());
        }

        /// <summary>
        /// The players claim these edges in turn, as their presses would.
        /// </summary>
        public static void ClaimInOrder(IEnumerable<int> edges)
        {
            foreach (int edge in edges)
            {
                Xunit.Assert.True(Claim(edge));
            }
        }

        public static void Frames(int count)
        {
            for (int counter = 0; counter < count; counter++)
            {
                CubeGame.instance.RunOneFrame();
            }
        }

        /// <summary>
        /// Sets the keyboard states that InputManager compares, as its Update would.
        /// </summary>
        public static void SetKeys(Keys[] previous, Keys[] current)
        {
            SetInput("previousKeyboardState", new KeyboardState(previous));
            SetInput("currentKeyboardState", new KeyboardState(current));
        }

        private static void SetInput(string field, object value)
        {
            typeof(InputManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(CubeGame.inputManager, value);
        }

        /// <summary>
        /// The index of the edge from point a to point b, in the order RotatingHypercube.generate
        /// lists them.
        /// </summary>
        public static int Edge(int a, int b)
        {
            int index = 0;
            for (int point = 0; point < 16; point++)
            {
                for (int bit = 1; bit < 16; bit *= 2)
                {
                    if ((point & bit) == 0)
                    {
                        if (point == a && point + bit == b)
                        {
                            return index;
                        }
                        index++;
                    }
                }
            }
            throw new ArgumentException("no such edge");
        }
    }
}
