/*
 * Singleton asset that owns one FMOD music event instance. Init reads the saved "MusicVolume" from
 * PlayerPrefs (default 1), then starts the event, if one is set, at that volume at the origin.
 * SetVolume applies a new volume and saves it, pause and parameter calls pass through to the
 * instance, and OnDisable stops it immediately and releases it.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

namespace Splash
{
    [CreateAssetMenu(fileName = "MusicManager", menuName = "Singleton/Music Manager")]
    public class MusicManager : SingletonScriptableObject<MusicManager>
    {
        [SerializeField, EventRef]
        private string musicEvent;
        private EventInstance musicInstance;
        /// <summary>
        /// Last volume applied, kept equal to the saved PlayerPrefs value.
        /// </summary>
        public float maxVolume = 1.0f;
        
        public override void Init()
        {
            maxVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);

            if (!string.IsNullOrEmpty(musicEvent))
            {
                musicInstance = SoundManager.CreateSoundInstance(musicEvent);
                musicInstance.start();
                musicInstance.setVolume(maxVolume);
                musicInstance.set3DAttributes(RuntimeUtils.To3DAttributes(Vector3.zero));
            }
        }

        public void SetVolume(float volume)
        {
            if (musicInstance != null)
            {
                musicInstance.setVolume(volume);
            }

            // The volume is saved even when no music instance exists, so the next Init uses it.
            PlayerPrefs.SetFloat("MusicVolume", volume);
            maxVolume = volume;
        }
        public void OnDisable()
        {
            if(!(musicInstance == null))
            {
                musicInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                musicInstance.release();
            }
        }

        public void PauseMusic(bool pause)
        {
            if (musicInstance != null)
            {
                musicInstance.setPaused(pause);
            }
        }

        /// <summary>
        /// Reports false when there is no instance.
        /// </summary>
        public bool IsMusicPaused() {
            bool isPaused = false;
            if (musicInstance != null) {
                musicInstance.getPaused(out isPaused);
            }

            return isPaused;
        }

        public void SetParameter(string parameter, float value)
        {
            if (musicInstance != null)
            {
                musicInstance.setParameterValue(parameter, value);
            }
        }
    }
}
