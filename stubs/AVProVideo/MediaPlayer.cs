// Stands in for AVPro Video's MediaPlayer, a video player: there is no decoder or screen, so an
// opened video shows nothing. A looping video counts as playing from its opening until Stop; a
// video that does not loop plays for no time.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
	public class MediaPlayer : MonoBehaviour
	{
		public bool m_Loop;
		public string m_VideoPath;

		readonly Playback playback = new Playback();

		public IMediaControl Control
		{
			get { return playback; }
		}

		public void OpenVideoFromFile()
		{
			playback.playing = m_Loop;
		}

		public void Stop()
		{
			playback.playing = false;
		}

		class Playback : IMediaControl
		{
			public bool playing;

			public bool IsPlaying()
			{
				return playing;
			}
		}
	}
}
