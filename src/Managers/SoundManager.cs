using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace FourCube.Managers
{
    /// <summary>
    /// This is a game component that manages the program's sound effects. Functions should be called from other classes.
    /// </summary>
    public class SoundManager : GameComponent
    {
        /// <summary>
        /// Values index hyperCubeSounds, so their order must match the slots LoadSounds fills and
        /// stay within the array size of 2.
        /// </summary>
        public enum HypercubeSoundList
        {
            Shift,
            Surface,
        }
        SoundEffect[] hyperCubeSounds;

        /// <summary>
        /// Values index playerSounds, so their order must match the slots LoadSounds fills and stay
        /// within the array size of 2.
        /// </summary>
        public enum PlayerSoundList
        {
            Select,
            Highlight,
        }
        SoundEffect[] playerSounds;

        /// <summary>
        /// Values index bgmSounds. LoadSounds fills slots 1 to 5 by literal number, so reordering
        /// these members changes which file each name plays.
        /// </summary>
        public enum BgmSoundList
        {
            Drone,
            loop2,
            loop3,
            loop4,
            loopdrums,
            loopneat,
        }
        SoundEffect[] bgmSounds;

        /// <summary>
        /// The collection of sound effects for the entire game.
        /// </summary>
        List<SoundEffect> soundLibrary; // for organization
        /// <summary>
        /// A list of sounds being currently played.
        /// </summary>
        public List<SoundEffectInstance> currentPlayingSounds;

        /// <summary>
        /// Default Constructor. Loads sounds from the project and
        /// prepares to play those sounds.
        /// </summary>
        /// <param name="game">the game instance calling this.</param>
        public SoundManager(Game game) : base(game)
        {
            // Array sizes equal the enum member counts. Adding an enum member without growing its
            // array makes LoadSounds throw IndexOutOfRangeException.
            hyperCubeSounds = new SoundEffect[2];
            playerSounds = new SoundEffect[2];
            bgmSounds = new SoundEffect[6];
            bgmInstances = new SoundEffectInstance[bgmSounds.Length];
            soundLibrary = new List<SoundEffect>();
            currentPlayingSounds = new List<SoundEffectInstance>();
            LoadSounds();
        }

        /// <summary>
        /// Initializes this game component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Updates the game component.
        /// </summary>
        /// <param name="gameTime">the timekeeper instance for the game.</param>
        public override void Update(GameTime gameTime)
        {
            // Pruning every frame keeps the list limited to instances that have not yet stopped.
            CheckSamplePlayback();
            base.Update(gameTime);
        }

        /// <summary>
        /// Check to see if the sounds being played are over so that it can make space for the next ones.
        /// </summary>
        private void CheckSamplePlayback()
        {
            // Removal is done in a second pass because changing a List during foreach throws
            // InvalidOperationException.
            if (currentPlayingSounds.Count > 0)
            {
                List<SoundEffectInstance> toRemove = new List<SoundEffectInstance>();
                foreach (SoundEffectInstance ef in currentPlayingSounds)
                {
                    if (ef.State == SoundState.Stopped)
                        toRemove.Add(ef);
                }
                foreach (SoundEffectInstance ef in toRemove)
                {
                    currentPlayingSounds.Remove(ef);
                    ef.Dispose();
                }
            }
        }
        int musicindex = 0;
        SoundEffectInstance[] bgmInstances;
        /// <summary>
        /// Loads all the sounds planned for the game and stores them in memory.
        /// </summary>
        private void LoadSounds()
        {
            // Load all sounds
            bgmSounds[(int)BgmSoundList.Drone]
                = Game.Content.Load<SoundEffect>("Sounds/bgm/droneLoop");
            // Slots 1 to 5 line up with loop2, loop3, loop4, loopdrums and loopneat in enum order.
            bgmSounds[1]
                = Game.Content.Load<SoundEffect>("Sounds/bgm/drone00");
            bgmSounds[2]
                = Game.Content.Load<SoundEffect>("Sounds/bgm/drone02");
            bgmSounds[3]
                = Game.Content.Load<SoundEffect>("Sounds/bgm/drone03");
            bgmSounds[4]
                = Game.Content.Load<SoundEffect>("Sounds/bgm/drums");
            bgmSounds[5]
                = Game.Content.Load<SoundEffect>("Sounds/bgm/neat");

            hyperCubeSounds[(int)HypercubeSoundList.Shift]
                = Game.Content.Load<SoundEffect>("Sounds/hypercube/shift");
            hyperCubeSounds[(int)HypercubeSoundList.Surface]
                = Game.Content.Load<SoundEffect>("Sounds/hypercube/surface");
            playerSounds[(int)PlayerSoundList.Select]
                = Game.Content.Load<SoundEffect>("Sounds/player/player_three_select");
            
            playerSounds[(int)PlayerSoundList.Highlight]
                = Game.Content.Load<SoundEffect>("Sounds/player/player_highlight");

            // Add them all to the library.
            for (int i = 0; i < bgmSounds.Length; i++)
            {
                soundLibrary.Add(bgmSounds[i]);
            }
            for (int i = 0; i < hyperCubeSounds.Length; i++)
            {
                soundLibrary.Add(hyperCubeSounds[i]);
            }
            for (int i = 0; i < playerSounds.Length; i++)
            {
                soundLibrary.Add(playerSounds[i]);
            }
        }

        public void PlayBgmSound(BgmSoundList item)
        {
            
            musicindex++;
            // A fresh instance per call lets the same sound overlap with itself.
            SoundEffectInstance sei = bgmSounds[(int)item].CreateInstance();
            // A looped instance never reaches Stopped on its own, so it stays in
            // currentPlayingSounds until Stop is called.
            sei.IsLooped = true;
            sei.Play();
            currentPlayingSounds.Add(sei);
            // Remember each sound's newest instance, which StopBgmSound stops.
            bgmInstances[(int)item] = sei;
        }
        public void StopBgmSound(BgmSoundList item)
        {
            bgmInstances[(int)item].Stop();
        }
        /// <summary>
        /// Plays a sound instance of one of the hypercube sounds.
        /// </summary>
        public void PlayHyperCubeSound(HypercubeSoundList item)
        {
            SoundEffectInstance sei = hyperCubeSounds[(int)item].CreateInstance();
            if (item == HypercubeSoundList.Surface)
            {
                
                // This halves this instance's volume only, for example from 1.0 to 0.5, leaving
                // the shared SoundEffect unchanged.
                sei.Volume *= .5f;
            }
            sei.Play();
            currentPlayingSounds.Add(sei);
        }

        public void PlayPlayerSound(PlayerSoundList item)
        {
            SoundEffectInstance sei = playerSounds[(int)item].CreateInstance();
            sei.Play();
            currentPlayingSounds.Add(sei);
        }
    }
}
