// Stands in for FMOD Studio's event instances (namespaces FMOD, FMOD.Studio): each keeps its state to be read back; nothing is heard.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    /// <summary>
    /// Only OK exists here, so every call succeeds; FMOD returns other RESULT codes on failure.
    /// </summary>
    public enum RESULT
    {
        OK
    }

    public struct ATTRIBUTES_3D
    {
        public Vector3 position;
    }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE
    {
        PLAYING,
        STOPPED
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public class EventInstance
    {
        // No event data: an instance plays until stopped, but one released while playing (fire and forget)
        // ends after this many unpaused real seconds.
        public const float PlaceholderLength = 1f;

        bool playing, paused, released;
        float playedBefore, resumedAt;
        float pitch = 1f, volume = 1f;
        ATTRIBUTES_3D attributes;
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        float Played
        {
            get { return playedBefore + (paused ? 0f : Time.realtimeSinceStartup - resumedAt); }
        }

        public RESULT start()
        {
            playing = true;
            playedBefore = 0f;
            resumedAt = Time.realtimeSinceStartup;
            return RESULT.OK;
        }

        /// <summary>
        /// The mode is ignored and playback stops at once; FMOD with ALLOWFADEOUT lets the event
        /// fade out, reporting it as stopping meanwhile.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            playing = false;
            return RESULT.OK;
        }

        public RESULT release()
        {
            released = true;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            if (playing && released && Played >= PlaceholderLength)
            {
                playing = false;
            }
            state = playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        public RESULT setPaused(bool pause)
        {
            if (pause != paused)
            {
                playedBefore = Played;
                resumedAt = Time.realtimeSinceStartup;
                paused = pause;
            }
            return RESULT.OK;
        }

        public RESULT getPaused(out bool pause)
        {
            pause = paused;
            return RESULT.OK;
        }

        public RESULT setPitch(float value)
        {
            pitch = value;
            return RESULT.OK;
        }

        public RESULT setVolume(float value)
        {
            volume = value;
            return RESULT.OK;
        }

        public RESULT setParameterValue(string name, float value)
        {
            parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D value)
        {
            attributes = value;
            return RESULT.OK;
        }
    }
}
