/*
 * Plays the game's menu, announcer and voice sounds through FMOD Studio at one shared volume that
 * is saved between sessions. Init builds a lookup table that maps each GUISound value to an
 * inspector-assigned event path, and it must run before PlaySound or WinnerSound. The static
 * PlayOneShot and CreateSoundInstance helpers are also called by stage scripts. Both helpers
 * record the instances they create in the singleton's list, which PauseSounds and
 * FlushEmptySoundInstances walk.
 */
using System.Collections.Generic;
using UnityEngine;
using Splash;
using FMOD.Studio;
using FMODUnity;

namespace Splash
{
	[CreateAssetMenu(fileName = "SoundManager", menuName = "Singleton/Sound Manager")]
	public class SoundManager : SingletonScriptableObject<SoundManager>
	{
		/// <summary>
		/// The order of these values must match the order of the soundsEvent array built in Init,
		/// because a value is cast to int and used as an index. LENGTH is the array size and is
		/// never a real sound.
		/// </summary>
		public enum GUISound
		{
			CONFIRM,
			CANCEL,
			BLAST,
			SUDDENDEATH,
			VERSUS,
			TEAMVERSUS,
			GAMEOPTIONS,
			LEVELSELECT,
			VOICE5,
			VOICE4,
			VOICE3,
			VOICE2,
			VOICE1,
			VOICETHIRTYSECONDS,
			ENDGAME,
			OPTIONS,
			SBP_TITLE,
			BAD_ACTION,
			WINNER_IS,
			CHARA_VALID,
			CHARA_WOOSH,
			ARCADE_MODE,
			LENGTH
		};

		/// <summary>
		/// Chooses the pitch branch in PlayOneShot: NONE leaves the pitch unchanged, RANDOM draws
		/// one, and P1 to P4 give each player a fixed pitch.
		/// </summary>
		public enum PlayerPitch
		{
			NONE,
			P1,
			P2,
			P3,
			P4,
			RANDOM
		};

		[EventRef]
		[SerializeField] string confirmMenu = null;
		[EventRef]
		[SerializeField] string cancelMenu = null;
		[EventRef]
		[SerializeField] string blast = null;
		[EventRef]
		[SerializeField] string suddenDeath = null;
		[EventRef]
		[SerializeField] string versus = null;
		[EventRef]
		[SerializeField] string teamVersus = null;
		[EventRef]
		[SerializeField] string gameOptions = null;
		[EventRef]
		[SerializeField] string levelSelect = null;
		[EventRef]
		[SerializeField] string arcadeMode = null;
		[EventRef]
		[SerializeField] string[] voiceSecondsEvent = new string[5];
		[EventRef]
		[SerializeField] string thirtySecondsEvent = null;
		[EventRef]
		[SerializeField] string endGameEvent = null;
		[EventRef]
		[SerializeField] string optionsEvent = null;
		[EventRef]
		[SerializeField] string sbpTitleEvent = null;
		[EventRef]
		[SerializeField] string badActionEvent = null;
		[EventRef]
		[SerializeField] string winnerIsEvent = null;
		[EventRef]
		[SerializeField] string charaValidEvent = null;
		[EventRef]
		[SerializeField] string charaWooshEvent = null;


		/// <summary>
		/// Indexed by (int)GUISound and filled only by Init, so it is null until Init has run.
		/// </summary>
		string[] soundsEvent;

		/// <summary>
		/// Every instance created through CreateSoundInstance or PlayOneShot, kept so that they can
		/// be paused together and flushed once stopped.
		/// </summary>
		List<EventInstance> soundInstances = new List<EventInstance>();

		public override void Init()
		{
			soundsEvent = new string[(int)GUISound.LENGTH]
			{
				confirmMenu, cancelMenu, blast, suddenDeath, versus, teamVersus, gameOptions, levelSelect,
				voiceSecondsEvent[4], voiceSecondsEvent[3], voiceSecondsEvent[2], voiceSecondsEvent[1], voiceSecondsEvent[0],
				thirtySecondsEvent, endGameEvent, optionsEvent, sbpTitleEvent, badActionEvent,
				winnerIsEvent, charaValidEvent, charaWooshEvent, arcadeMode
			};

			// Reads back the value that SetVolume stores, and falls back to full volume on first
			// launch.
			maxVolume = PlayerPrefs.GetFloat("SoundVolume", 1f);
		}

		public void WinnerSound(List<int> playerNumbers)
		{
			// The winner announcement is not a one-shot, because it needs one parameter per
			// winning player before it starts.
			EventInstance soundInstance = CreateSoundInstance(soundsEvent[(int)GUISound.WINNER_IS]);
			if (soundInstance == null)
			{
				return;
			}
			soundInstance.set3DAttributes(Camera.main.transform.position.To3DAttributes());
			soundInstance.setVolume(maxVolume);
			for(int i =0; i < playerNumbers.Count; i++)
			{
				// Parameters are numbered from 1 in list order. For example, the list {3, 1} sets
				// PlayerNumber1=3 and PlayerNumber2=1.
				soundInstance.setParameterValue(("PlayerNumber" + (i+1)), playerNumbers[i]);
			}

			soundInstance.start();
			// Release after start lets FMOD free the instance once it finishes playing.
			soundInstance.release();
		}

		public void PlaySound(GUISound newSound, PlayerPitch playerPitch = PlayerPitch.NONE)
		{
			// WINNER_IS is ignored here, because it only plays correctly through WinnerSound with
			// player parameters.
			if(newSound != GUISound.WINNER_IS)
				PlayOneShot(soundsEvent[(int)newSound], Camera.main.transform.position, maxVolume, playerPitch);
		}

		public void SetVolume(float newVolume)
		{
			maxVolume = newVolume;
			PlayerPrefs.SetFloat("SoundVolume", maxVolume);
		}

		public const float pitchMax = 1.5f;
		public const float pitchMin = 1f;


		/// <summary>
		/// Static so that stage scripts can read it without the singleton. It applies to sounds
		/// created after a change, not to ones already playing.
		/// </summary>
		public static float maxVolume = 1f;

		public static EventInstance CreateSoundInstance(string eventName)
		{
			if (string.IsNullOrEmpty(eventName))
			{
				// An unassigned event field gives a null instance instead of an FMOD error, so
				// callers must handle null.
				return null;
			}
			EventInstance instance = RuntimeManager.CreateInstance(eventName);
			Instance.soundInstances.Add(instance);
			return instance;
		}

		/// <summary>
		/// The optional parameter is set only when its name is non-empty.
		/// </summary>
		public static void PlayOneShot(string eventName, Vector3 position) { PlayOneShot(eventName, position, maxVolume); }

		public static void PlayOneShot(string eventName, Vector3 position, float volume, PlayerPitch pitch = PlayerPitch.NONE, string parameter = "", float value = -1)
		{
			if (string.IsNullOrEmpty(eventName))
			{
				return;
			}
			EventInstance instance = RuntimeManager.CreateInstance(eventName);
			instance.set3DAttributes(position.To3DAttributes());
			instance.setVolume(volume);

			if (!string.IsNullOrEmpty(parameter))
			{
				instance.setParameterValue(parameter, value);
			}

			switch(pitch)
			{
				case PlayerPitch.RANDOM:
					// A float draw between 1 and 1.5, inclusive.
					instance.setPitch(Random.Range(pitchMin, pitchMax));
					break;
				case PlayerPitch.P1:
					// With pitchMax 1.5 the fixed pitches are P1 1 + 0.5 × 2.5 = 2.25, P2 1 − 0.25
					// = 0.75, P3 1.5 and P4 1.
					instance.setPitch(1f + (pitchMax - 1f) * 2.5f);
					break;
				case PlayerPitch.P2:
					instance.setPitch(1f - (pitchMax - 1f) * 0.5f);
					break;
				case PlayerPitch.P3:
					instance.setPitch(pitchMax);
					break;
				case PlayerPitch.P4:
					instance.setPitch(1f);
					break;
			}

			instance.start();
			instance.release();
			Instance.soundInstances.Add(instance);
		}

		public void FlushEmptySoundInstances()
		{
			PLAYBACK_STATE playbackState;
			// Walks backwards, so RemoveAt does not shift entries that have not been visited yet.
			for (int i = (soundInstances.Count - 1); i >= 0; i--)
			{
				if (soundInstances == null)
				{
					soundInstances.RemoveAt(i);
				}
				if (soundInstances[i].getPlaybackState(out playbackState) != FMOD.RESULT.OK)
				{
					// A released handle becomes invalid once it has finished, so it is only removed.
					soundInstances.RemoveAt(i);
					continue;
				}
				// Only stopped instances are removed. Paused or playing ones stay in the list so
				// that PauseSounds still reaches them.
				if(playbackState == PLAYBACK_STATE.STOPPED)
				{
					soundInstances[i].release();
					soundInstances.RemoveAt(i);
				}
			}
		}

		public void PauseSounds(bool status)
		{
			foreach (var p in soundInstances)
			{
				if(p != null)
					p.setPaused(status);
			}
		}
	}
}
