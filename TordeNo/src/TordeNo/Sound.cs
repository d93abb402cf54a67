/*
 * Loads the game's sound effects into the shared g.sfx holder and plays them scaled by
 * g.cfg.sfxVolume. One-shot effects go through playSfx, while a single looped duck sound is kept
 * in g.sfx.duckSoundInstance. playContinuousDuckSound replaces that loop, changeDuckVolume adjusts
 * it, and stopDuckSound, also reached through stopAllIngameSounds, stops and releases it. Both
 * play methods ignore null effects and swallow errors from their audio calls.
 */
using Microsoft.Xna.Framework.Audio;
using TordeNo;
using Snippets;

namespace TordeNo
{
   static class Sound 
   {
       /// <summary>
       /// Reads the menuBack field at each call, so it returns whatever loadSounds last stored
       /// there.
       /// </summary>
       static public SoundEffect back  { get{ return(g.sfx.menuBack);} }

       public static void loadSounds()
       {
            // Fields are read from g.sfx at play time, so sounds requested before this runs use
            // whatever g.sfx held then.
            g.sfx.soundQuack            = Tools.safeLoadSoundEffect("snd/quack");
            g.sfx.soundBombCountdown    = Tools.safeLoadSoundEffect("snd/bombcd");
            g.sfx.switchOffDoor         = Tools.safeLoadSoundEffect("snd/switchoff2");
            g.sfx.soundStepMetal1       = Tools.safeLoadSoundEffect("snd/step_m1");            
            g.sfx.soundStepMetal2       = Tools.safeLoadSoundEffect("snd/step_m2");
            g.sfx.soundFallMetal        = Tools.safeLoadSoundEffect("snd/fall_metal");
            g.sfx.soundStepEgypt1       = Tools.safeLoadSoundEffect("snd/step_e1");            
            g.sfx.soundStepEgypt2       = Tools.safeLoadSoundEffect("snd/step_e2");
            g.sfx.soundFallEgypt        = Tools.safeLoadSoundEffect("snd/fall_egypt");
            g.sfx.soundStepIce1         = Tools.safeLoadSoundEffect("snd/step_i1");            
            g.sfx.soundStepIce2         = Tools.safeLoadSoundEffect("snd/step_i2");
            g.sfx.soundFallIce          = Tools.safeLoadSoundEffect("snd/fall_ice");
            g.sfx.soundDucks1           = Tools.safeLoadSoundEffect("snd/ducks1");
            g.sfx.soundGrabDrop         = Tools.safeLoadSoundEffect("snd/grabdrop");
            g.sfx.soundDoor             = Tools.safeLoadSoundEffect("snd/sound_door");
            g.sfx.soundDoor2            = Tools.safeLoadSoundEffect("snd/sound_door2");
            g.sfx.soundExplosion1       = Tools.safeLoadSoundEffect("snd/explos1");
            g.sfx.soundStone1           = Tools.safeLoadSoundEffect("snd/stone1");       
            g.sfx.menuSelect            = Tools.safeLoadSoundEffect("snd/menusel");
            g.sfx.menuBack              = Tools.safeLoadSoundEffect("snd/back");
            g.sfx.menuMove              = Tools.safeLoadSoundEffect("snd/menuMove");         
            g.sfx.coin                  = Tools.safeLoadSoundEffect("snd/coin");
            g.sfx.getHit                = Tools.safeLoadSoundEffect("snd/gettingHit");
            g.sfx.transport             = Tools.safeLoadSoundEffect("snd/tng_transporter7");
        }

        static public void playSfx(SoundEffect effect, float volume=1.0f)
        {
            if (effect == null)
                return;

            // WORKAROUND mono bug that lock the sound thread due to excessive instantione of sound effects in the same instant
            // using try catch, the application will not die
            try
            {
                // The requested volume is halved, scaled by sfxVolume, then clamped to 0..1.
                // Volume 1 with sfxVolume 1 plays at 0.5, while sfxVolume 3 gives 1.5, clamped to
                // 1. Pitch and pan stay at 0.
                float   volResult = Tools.clampF(volume*0.5f*g.cfg.sfxVolume, 0f, 1f);
                effect.Play(volResult, 0, 0);                                                                                           
            }
            catch 
            {
            }
            
        }
        
        static public void stopAllIngameSounds()
        {
            // Only the looped duck sound is stopped; one-shot effects play to their end.
            stopDuckSound();
        }

        public static void initSound()
        {
        }

        public static void updateAudio(TordeNoTime gt)
        {
        }

        public static void stopDuckSound()
        {
            if (g.sfx.duckSoundInstance != null)
            {
                // WORKAROUND mono bug that lock the sound thread due to excessive instantione of sound effects in the same instant
                // using try catch, the application will not die
                try
                {
                    g.sfx.duckSoundInstance.Stop();
                    // The reference is cleared after Stop, so if Stop throws it is kept and a
                    // later call tries again.
                    g.sfx.duckSoundInstance = null;
                }
                catch { }
            }
        }

        public static void playContinuousDuckSound(SoundEffect effect)
        {

            // WORKAROUND mono bug that lock the sound thread due to excessive instantione of sound effects in the same instant
            // using try catch, the application will not die

            if (effect == null)
                return;

            // A null effect returns before this point, so any running duck loop keeps going. From
            // here on the old loop is stopped even when no new one is started below.
            stopDuckSound();

            // A zero sfxVolume or a disabled duck sound leaves no loop running.
            if (g.cfg.sfxVolume == 0 || (g.cfg.duckSound == false))
            {
                return;
            }
            
            try
            {
                g.sfx.duckSoundInstance = effect.CreateInstance();
                g.sfx.duckSoundInstance.IsLooped = true;
                // The loop starts at 0.01 × sfxVolume, so sfxVolume 50 gives 0.5.
                g.sfx.duckSoundInstance.Volume = Tools.clampF(0.01f * g.cfg.sfxVolume, 0f, 1f );
                g.sfx.duckSoundInstance.Play();
                
            }
            catch { }
        }

        public static void changeDuckVolume(float newVolume)
        {
            if (g.sfx.duckSoundInstance == null)
                return;
            // Sets newVolume × sfxVolume, clamped to 0..1, so newVolume 0.01 matches the starting
            // level set in playContinuousDuckSound. With no running loop the call does nothing.
            g.sfx.duckSoundInstance.Volume = Tools.clampF( newVolume * g.cfg.sfxVolume, 0f, 1f );
        }          
   }
}
