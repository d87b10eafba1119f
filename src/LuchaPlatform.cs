/*
 * Plays a looping movement sound while this platform's Rigidbody2D moves vertically faster than
 * movingLimit, and a stop sound once it slows again. Update starts an FMOD instance attached to
 * the transform when movement begins, and stops it with a fade when movement ends. OnDestroy stops
 * any instance still playing.
 */
using UnityEngine;
using FMODUnity;

namespace Splash
{
    public class LuchaPlatform : MonoBehaviour {
        bool moving;
        [EventRef]
        [SerializeField] string movingEvent;
        FMOD.Studio.EventInstance movingInstance;
        [EventRef]
        [SerializeField] string stopEvent;
        private const float movingLimit = 1;
        Rigidbody2D body;
        // Use this for initialization
        void Start() {
            body = GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// Ends a loop that is still sounding if the platform is destroyed in mid-move.
        /// </summary>
        void OnDestroy() {
            if (movingInstance != null) {
                movingInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                movingInstance.release();
                movingInstance = null;
            }
        }

        // Update is called once per frame
        void Update() {
            if (!moving) {
                // Starting and stopping share the same threshold of 1 unit per second, so a speed
                // hovering around it can retrigger the sound repeatedly.
                if (Mathf.Abs(body.velocity.y) > movingLimit) {
                    moving = true;
                    movingInstance = SoundManager.CreateSoundInstance(movingEvent);
                    RuntimeManager.AttachInstanceToGameObject(movingInstance, transform, body);
                    movingInstance.setVolume(SoundManager.maxVolume);
                    movingInstance.start();
                    // Releasing right after start lets FMOD free the instance once it stops. The
                    // handle is kept so the stop call below can still end the loop.
                    movingInstance.release();
                }
            }

            if (moving) {
                if (Mathf.Abs(body.velocity.y) < movingLimit) {
                    if (movingInstance != null) {
                        // The stop sound is a one-shot at the current position and is not
                        // attached, so it stays where the platform halted.
                        SoundManager.PlayOneShot(stopEvent, transform.position, SoundManager.maxVolume, SoundManager.PlayerPitch.NONE);
                        movingInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                        movingInstance.release();
                        movingInstance = null;
                    }
                    moving = false;
                }
            }

        }
    }
}
