/*
 * Plays a looping trailer video on the main camera and restores the menu afterwards. PlayTrailer
 * hides the character-select text, silences the music and routes the video's audio to the camera's
 * AudioSource, and StopTrailer undoes each of these steps.
 */
using UnityEngine;
using UnityEngine.Video;

namespace Splash {
	public class ExpoModeVideo : MonoBehaviour {
		#region Attributes

		[SerializeField] CharaSelectHandler charaSelectHandler;
		VideoPlayer videoPlayer;
		float previousMusicVolume;

		#endregion

		#region Methods

		public void PlayTrailer()
		{
			// A VideoPlayer that still exists means the trailer is playing, so repeated calls do
			// nothing.
			if(videoPlayer != null) {
				return;
			}
			Debug.Log("Video killed the radio show");
			charaSelectHandler.DeactivateTextMeshes();
			// The music's maxVolume is stored before muting so that StopTrailer can restore it.
			previousMusicVolume = MusicManager.Instance.maxVolume;
			MusicManager.Instance.SetVolume(0f);
			videoPlayer = Camera.main.gameObject.AddComponent<VideoPlayer>();
			videoPlayer.playOnAwake = false;
			// The video is drawn on the camera's near plane, covering the scene.
			videoPlayer.renderMode = VideoRenderMode.CameraNearPlane;
			videoPlayer.source = VideoSource.Url;
			videoPlayer.url = Application.streamingAssetsPath + "/SBP_Trailer.mp4";
			videoPlayer.isLooping = true;
			videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
			videoPlayer.controlledAudioTrackCount = 1;
			videoPlayer.EnableAudioTrack(0, true);
			videoPlayer.SetTargetAudioSource(0, Camera.main.GetComponent<AudioSource>());
			videoPlayer.Play();
		}

		public void StopTrailer()
		{
			// Does nothing when no trailer is playing; clearing the field afterwards allows
			// PlayTrailer to start again.
			if(videoPlayer != null) {
				charaSelectHandler.ActivateTextMeshes();
				MusicManager.Instance.SetVolume(previousMusicVolume);
				videoPlayer.Stop();
				Destroy(videoPlayer);
				videoPlayer = null;
			}
		}

		void Update() {}

		#endregion
	}
}
