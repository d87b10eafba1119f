/*
 * Plays a player's sound effects through FMOD by mapping each PlayerSound value to an event path
 * taken from serialized inspector fields. Start packs those paths into fmodSoundsEvent in enum
 * order, and each playback path indexes that array by the enum's integer value, so Start must run
 * before any PlaySound call. PlaySound sends one-shots to SoundManager and looped sounds to a
 * dictionary of live instances keyed by event path. StopSound, Pause, Play and OnDestroy later
 * walk that dictionary. A static slot shared by every instance of the component lets at most one
 * item or super voice play at a time, and Update frees the slot once FMOD reports the voice
 * stopped.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

namespace Splash {
public class PlayerSoundManager : MonoBehaviour
{
    /// <summary>
    /// Shared by all players because it is static. While it is non-null, PlayReadySuperVoice and
    /// PlayItemVoiceEvent do nothing, and Update sets it back to null once playback has stopped.
    /// </summary>
    static EventInstance itemVoiceInstance = null;

    /// <summary>
    /// Values are array indices, because Start builds fmodSoundsEvent in exactly this order.
    /// Inserting, removing or reordering a member needs the same change in that array: for example
    /// WALK is 6 and maps to walkEvent, while WATERBOMBGUN is 24 and maps to the seventh
    /// wataGunEvents entry.
    /// </summary>
    public enum PlayerSound {
        DEATH,

        JETPACKON,
        JETPACK,
        JETPACKOFF,
        LAND,
        DASHLAND,
        WALK,
        GUN,

        MEGAGUN,
        SHOTGUN,
        DOUBLEGUN,
        BUBBLEGUN,
        LASERGUN,
        RAIN,
        IMPACT1,
        IMPACT2,
        IMPACT3,
        IMPACT4,
        GUNCATCH,
        SHIELDCATCH,
        SUPERBOOSTCATCH,
        SENTINELCATCH,
        GOLDPACKCATCH,
        EJECT,
        WATERBOMBGUN,
        COLLISION,
        STOMPPREP,
        STOMPING,
        STOMPIMPACT,
        MIRRORREFLECTION,
        DESPAWN,
        ROBO_WALK,
        SUPER_PREP,
        ICE_BLOCK,
        ICE_SHOOT,
        WATER_CANNON,
        ARROSOIR,
        SPIKE_HELMET_NORMAL,
        SPIKE_HELMET_STOMP,
        /// <summary>
        /// Count sentinel equal to the number of mapped sounds (39). It has no event, and
        /// PlayFMODEvent ignores it.
        /// </summary>
        LENGTH
    }

    public enum VoiceEvent
    {
        SOME_FIRE,
        SOME_STOP
    }

    [EventRef]
    [SerializeField]
    string rainEvent;

    [EventRef]
    [SerializeField]
    string despawnEvent;


    [EventRef]
    [SerializeField]
    string walkEvent;

    [EventRef]
    [SerializeField]
    string deathEvent;

    [EventRef]
    [SerializeField]
    string landEvent;

    [EventRef]
    [SerializeField]
    string landDashEvent;

    [EventRef]
    [SerializeField]
    string landWalkEvent;

    [EventRef]
    [SerializeField]
    string ejectEvent;

    [EventRef]
    [SerializeField]
    string collisionEvent;

    [EventRef]
    [SerializeField]
    string mirrorReflectionEvent;

    [EventRef]
    [SerializeField]
    string superPrepEvent;

    [EventRef]
    [SerializeField]
    string roboWalkEvent;

    [EventRef]
    [SerializeField]
    string iceBlockEvent;

    [EventRef]
    [SerializeField]
    string iceShootEvent;

    [EventRef]
    [SerializeField]
    string cannonShootEvent;

    [EventRef]
    [SerializeField]
    string arrosoirEvent;

    [EventRef]
    [SerializeField]
    string spikeHelmetNormalEvent;

    [EventRef]
    [SerializeField]
    string spikeHelmetStompEvent;

    /// <summary>
    /// Built in Start and null until then; StopLoopFmodEvent checks for that, the play paths do
    /// not.
    /// </summary>
    string[] fmodSoundsEvent;

    [EventRef]
    [SerializeField]
    string[] wataGunEvents = new string[6];

    [EventRef]
    [SerializeField]
    string[] stompsEvents = new string[3];

    [EventRef]
    [SerializeField]
    string[] impactsEvents = new string[4];

    [EventRef]
    [SerializeField]
    string[] itemGrabEvents = new string[5];

    [EventRef]
    [SerializeField]
    string[] jetpackEvents = new string[3];

    /// <summary>
    /// Indexed by the integer value of ItemType in PlayItemVoiceEvent, so entries must follow that
    /// enum's order.
    /// </summary>
    [EventRef]
    [SerializeField]
    string[] itemVoicesEvent = new string[15];

    
    /// <summary>
    /// Live looped instances keyed by event path rather than by PlayerSound. A null value marks a
    /// stopped slot that PlayLoopFmodEvent can recreate; the jetpack entry stays non-null after a
    /// stop request.
    /// </summary>
    Dictionary<string, EventInstance> fmodLoopingEvents= new Dictionary<string, EventInstance>();

    /// <summary>
    /// Throttles WALK one-shots. Update advances it by deltaTime times walkSlowFactor, so a factor
    /// of 0.5 makes it run at half rate and spaces footsteps further apart.
    /// </summary>
    Chronometer m_WalkTimer = new Chronometer(-1f, 0.15f);
    /// <summary>
    /// Written by PlaySound for WALK and for looped ROBO_WALK, so both set the same walk timer
    /// rate.
    /// </summary>
    float walkSlowFactor = 1f;

    [SerializeField] float walkPeriod = 0.15f;


    [EventRef]
    [SerializeField]
    string readyForSuperEvent;

    /// <summary>
    /// Releases the event right after starting it so FMOD frees it when it finishes. The handle
    /// stays in the static slot so that Update can poll its state.
    /// </summary>
    public void PlayReadySuperVoice()
    {
        if (itemVoiceInstance == null)
        {
            itemVoiceInstance = SoundManager.CreateSoundInstance(readyForSuperEvent);
            itemVoiceInstance.setVolume(SoundManager.maxVolume);
            itemVoiceInstance.start();
            itemVoiceInstance.release();
        }
    }

    /// <summary>
    /// Gated like PlayReadySuperVoice, so a voice requested while another is playing is dropped
    /// rather than queued.
    /// </summary>
    public void PlayItemVoiceEvent(ItemType itemType)
    {
        if(itemVoiceInstance == null)
        {
            itemVoiceInstance = SoundManager.CreateSoundInstance(itemVoicesEvent[(int)itemType]);
            itemVoiceInstance.setVolume(SoundManager.maxVolume);
            itemVoiceInstance.start();
            itemVoiceInstance.release();
        }
    }

	void Start () {
        m_WalkTimer.period = walkPeriod;

        // The order here must match PlayerSound exactly, from DEATH at 0 to SPIKE_HELMET_STOMP at
        // 38.
        fmodSoundsEvent = new string[] { deathEvent, jetpackEvents[0], jetpackEvents[1], jetpackEvents[2], landEvent, landDashEvent, walkEvent,
        wataGunEvents[0], wataGunEvents[1], wataGunEvents[2],wataGunEvents[3], wataGunEvents[4], wataGunEvents[5], rainEvent,
        impactsEvents[0], impactsEvents[1], impactsEvents[2], impactsEvents[3],
        itemGrabEvents[0], itemGrabEvents[1], itemGrabEvents[2], itemGrabEvents[3], itemGrabEvents[4], ejectEvent,
        wataGunEvents[6], collisionEvent,
        stompsEvents[0], stompsEvents[1], stompsEvents[2], mirrorReflectionEvent, despawnEvent, roboWalkEvent, superPrepEvent,
        iceBlockEvent, iceShootEvent, cannonShootEvent, arrosoirEvent, spikeHelmetNormalEvent, spikeHelmetStompEvent}; 
    }

	void Update () {
        m_WalkTimer.Update(Time.deltaTime * walkSlowFactor);

        if (itemVoiceInstance != null)
        {
            PLAYBACK_STATE playbackState;
            itemVoiceInstance.getPlaybackState(out playbackState);

            // Clearing the slot is what lets the next item or super voice play.
            if (playbackState == PLAYBACK_STATE.STOPPED)
            {
                itemVoiceInstance = null;
            }
        }
    }

    void OnDestroy()
    {
        // Stops and releases every looped sound so none keeps playing after the player object is
        // gone. Slots already nulled by StopLoopFmodEvent are skipped.
        foreach (string key in fmodLoopingEvents.Keys)
        {
            EventInstance instance = fmodLoopingEvents[key];

            if (instance != null)
            {
                instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                instance.release();
            }
        }
    }

    void PlayFMODEvent(PlayerSound newSound, SoundManager.PlayerPitch pitch)
    {
        Vector3 pos = this.transform.position;
        if (newSound == PlayerSound.LENGTH)
            return;
        // Fire-and-forget: the sound is placed at the position at call time and does not follow
        // the player.
        SoundManager.PlayOneShot(fmodSoundsEvent[(int)newSound], pos, SoundManager.maxVolume, pitch);
    }

    void PlayLoopFmodEvent(PlayerSound newSound, SoundManager.PlayerPitch pitch)
    {
        // Creates an instance only when the path has no entry or its entry was nulled by a stop.
        // Calling this every frame therefore keeps one instance instead of stacking copies.
        if (!fmodLoopingEvents.ContainsKey(fmodSoundsEvent[(int)newSound]) || fmodLoopingEvents[fmodSoundsEvent[(int)newSound]] == null)
        {
            EventInstance instance = SoundManager.CreateSoundInstance(fmodSoundsEvent[(int)newSound]);
            instance.setVolume(SoundManager.maxVolume);
            instance.start();
            // NONE, the PlaySound default, matches no case and leaves the pitch untouched. RANDOM
            // picks a value between -1 and 1.5.
            switch (pitch)
            {
                case SoundManager.PlayerPitch.RANDOM:
                    instance.setPitch(UnityEngine.Random.Range(-1f, 1.5f));
                    break;
                case SoundManager.PlayerPitch.P1:
                    instance.setPitch(0.75f);
                    break;
                case SoundManager.PlayerPitch.P2:
                    instance.setPitch(-0.5f);
                    break;
                case SoundManager.PlayerPitch.P3:
                    instance.setPitch(1.5f);
                    break;
                case SoundManager.PlayerPitch.P4:
                    instance.setPitch(-1f);
                    break;
            }

            // Attaching makes the loop follow the player's transform.
            FMODUnity.RuntimeManager.AttachInstanceToGameObject(instance, this.transform, (Rigidbody2D)null);

            fmodLoopingEvents[fmodSoundsEvent[(int)newSound]] = instance;
        }

        // Setting the transition parameter to 0 on every call cancels a pending jetpack stop, so
        // restarting the jetpack reuses the existing instance.
        if (newSound == PlayerSound.JETPACK)
        {
            fmodLoopingEvents[fmodSoundsEvent[(int)PlayerSound.JETPACK]].setParameterValue("Transition Jetpack", 0f);
        }

    }
    /// <summary>
    /// Touches only the looped instances held in the dictionary.
    /// </summary>
    public void Pause()
    {
        foreach(KeyValuePair<string, EventInstance> sound in fmodLoopingEvents)
        {
            if(sound.Value != null)
                sound.Value.setPaused(true);
        }
    }
    public void Play()
    {
        foreach (KeyValuePair<string, EventInstance> sound in fmodLoopingEvents)
        {
            if (sound.Value != null)
                sound.Value.setPaused(false);
        }
    }

    void StopLoopFmodEvent(PlayerSound newSound, STOP_MODE stopMode = STOP_MODE.IMMEDIATE)
    {
            if (fmodSoundsEvent != null && fmodLoopingEvents.ContainsKey(fmodSoundsEvent[(int)newSound]))
            {
                // The jetpack is not stopped here. Parameter 1 asks the event to play its own
                // ending, and the instance stays in the dictionary, non-null, so a later
                // PlayLoopFmodEvent call reuses it and sets the parameter back to 0.
                if (newSound == PlayerSound.JETPACK)
                {
                    fmodLoopingEvents[fmodSoundsEvent[(int)PlayerSound.JETPACK]].setParameterValue("Transition Jetpack", 1f);
                    return;
                }

                // Other sounds are stopped with the requested mode and released, and their slot is
                // nulled so the next loop request creates a fresh instance.
                EventInstance instance = fmodLoopingEvents[fmodSoundsEvent[(int)newSound]];
                if (instance != null)
                {
                    instance.stop(stopMode);
                    instance.release();
                    fmodLoopingEvents[fmodSoundsEvent[(int)newSound]] = null;
                }
            }
    }

  

    public void PlaySound(
        PlayerSound newSound, 
        bool loop = false, 
        float slowFactor = 1f, 
        SoundManager.PlayerPitch pitch = SoundManager.PlayerPitch.NONE)
    {
        if (!loop)
        {
            // JETPACKOFF plays nothing itself; it only triggers the jetpack loop's ending.
            if(newSound == PlayerSound.JETPACKOFF)
            {
                StopLoopFmodEvent(PlayerSound.JETPACK);
                return;
            }

            if (newSound == PlayerSound.WALK)
            {
                // Stored before the throttle check, so the new rate applies even when this
                // footstep is dropped.
                walkSlowFactor = slowFactor;
                // A WALK request made before the timer is over is dropped. Otherwise the timer
                // restarts and one footstep plays.
                if (!m_WalkTimer.Over())
                {
                    return;
                }
                if (m_WalkTimer.Over())
                {
                    m_WalkTimer.Reset();
                }
            }
            PlayFMODEvent(newSound, pitch);
        }
        else
        {
            if (newSound == PlayerSound.ROBO_WALK)
            {
                walkSlowFactor = slowFactor;
            }
             // Looped sounds ignore the walk timer, and repeated calls reuse the live instance.
             PlayLoopFmodEvent(newSound, pitch);
        }
    }


    /// <summary>
    /// One-shots never create a dictionary entry, so this only affects sounds started with loop
    /// set.
    /// </summary>
    public void StopSound(PlayerSound newSound, STOP_MODE stopMode = STOP_MODE.IMMEDIATE)
    {
        StopLoopFmodEvent(newSound, stopMode);
    }
}
}
