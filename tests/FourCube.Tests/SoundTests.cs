/*
 * Checks which sounds a game plays by reading SoundManager's list of playing instances and tracing
 * each one back, by reflection, to the SoundEffect it was made from. The expected effects come
 * from SoundManager's own loaded arrays, so the tests compare object identity, not names or files.
 * Each test starts a game, notes the list's length, then checks what was added after that point.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Microsoft.Xna.Framework.Audio;
using Xunit;

using FourCube.Managers;
using static FourCube.Player.ControlScheme;
using static FourCube.Tests.GameThread;

namespace FourCube.Tests
{
    public class SoundTests
    {
        private static List<SoundEffectInstance> Sounds()
        {
            return CubeGame.soundManager.currentPlayingSounds;
        }

        /// <summary>
        /// One of the sounds SoundManager loaded, from its array of that name.
        /// </summary>
        private static SoundEffect Loaded(string array, int index)
        {
            FieldInfo field = typeof(SoundManager).GetField(array, BindingFlags.NonPublic | BindingFlags.Instance);
            return ((SoundEffect[])field.GetValue(CubeGame.soundManager))[index];
        }

        private static SoundEffect EffectOf(SoundEffectInstance instance)
        {
            // _effect is a private field of the framework's SoundEffectInstance, read here to
            // learn which loaded effect an instance belongs to.
            return (SoundEffect)typeof(SoundEffectInstance).GetField("_effect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(instance);
        }

        /// <summary>
        /// The sounds begun since the list held count of them; each is still playing.
        /// </summary>
        private static SoundEffect[] BegunSince(int count)
        {
            // Skip(count) keeps the instances added after the count was read, so this relies on
            // new instances going on the end of the list.
            Assert.All(Sounds().Skip(count), instance => Assert.Equal(SoundState.Playing, instance.State));
            return Sounds().Skip(count).Select(EffectOf).ToArray();
        }

        [Fact]
        public void TheDrumsPlayWhileAGameRunsAndTheDroneThroughout()
        {
            Run(() =>
            {
                Start(UpDownLeftRight, WASD);
                // NewGame starts the drums last, so the newest instance is theirs.
                SoundEffectInstance drums = Sounds().Last();
                Assert.Same(Loaded("bgmSounds", (int)SoundManager.BgmSoundList.loopdrums), EffectOf(drums));
                Assert.Equal(SoundState.Playing, drums.State);

                // Claiming every edge in index order fills every square and ends the game, which
                // stops the drums but not the drone.
                ClaimInOrder(Enumerable.Range(0, RotatingHypercube.NUM_EDGES));
                Assert.Equal(SoundState.Stopped, drums.State);
                SoundEffect drone = Loaded("bgmSounds", (int)SoundManager.BgmSoundList.Drone);
                Assert.Contains(Sounds(), instance => EffectOf(instance) == drone && instance.State == SoundState.Playing);
            });
        }

        [Fact]
        public void MovesPlaySelectAndSurfaceAndANewSelectionHighlight()
        {
            Run(() =>
            {
                Start(UpDownLeftRight, WASD);
                SoundEffect select = Loaded("playerSounds", (int)SoundManager.PlayerSoundList.Select);
                SoundEffect highlight = Loaded("playerSounds", (int)SoundManager.PlayerSoundList.Highlight);
                SoundEffect shift = Loaded("hyperCubeSounds", (int)SoundManager.HypercubeSoundList.Shift);
                SoundEffect surface = Loaded("hyperCubeSounds", (int)SoundManager.HypercubeSoundList.Surface);

                int count = Sounds().Count;
                ClaimInOrder(new[] { Edge(0, 1) });
                // A move that closes nothing plays the select sound, then the shift as the turn
                // passes.
                Assert.Equal(new[] { select, shift }, BegunSince(count));

                count = Sounds().Count;
                Current().selectedEdge = Edge(0, 1);
                Assert.False(CubeGame.instance.DoPlayerMove(2));
                // DoPlayerMove checks ownership before it plays any sound, so a refused move plays
                // nothing.
                Assert.Empty(BegunSince(count));

                ClaimInOrder(new[] { Edge(0, 2), Edge(1, 3) });
                count = Sounds().Count;
                ClaimInOrder(new[] { Edge(2, 3) });
                // Closing the square plays surface instead of shift, since the turn does not pass.
                Assert.Equal(new[] { select, surface }, BegunSince(count));

                Player player = Current();
                RotatingHypercube cube = CubeGame.hypercube;
                player.SetPosition((cube.Projection2DOfPoint(5) + cube.Projection2DOfPoint(7)) / 2);
                count = Sounds().Count;
                player.UpdateSelection();
                player.UpdateSelection();
                // The second call finds the same edge already selected, so only the first call
                // plays the highlight.
                Assert.Equal(new[] { highlight }, BegunSince(count));
            });
        }
    }
}
