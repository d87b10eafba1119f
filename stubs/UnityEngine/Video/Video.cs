// Stands in for UnityEngine.Video's VideoPlayer and its enums: a video "plays" for a placeholder length of game time.
namespace UnityEngine.Video
{
	public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
	public enum VideoSource { VideoClip, Url }
	public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

	public class VideoPlayer : Behaviour
	{
		const float Length = 30f;
		bool playing;
		float started;

		public bool playOnAwake { get; set; } = true;
		public VideoRenderMode renderMode { get; set; }
		public VideoSource source { get; set; }
		public string url { get; set; }
		public bool isLooping { get; set; }
		public VideoAudioOutputMode audioOutputMode { get; set; }
		public ushort controlledAudioTrackCount { get; set; }

		/// <summary>
		/// Every video here stops playing after 30 s of game time, whatever its url; Unity plays to
		/// the clip's real end.
		/// </summary>
		public bool isPlaying => playing && (isLooping || Time.time - started < Length);

		public void EnableAudioTrack(ushort trackIndex, bool enabled)
		{
		}

		public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
		{
		}

		public void Play()
		{
			playing = true;
			started = Time.time;
		}

		public void Stop() => playing = false;
	}
}
