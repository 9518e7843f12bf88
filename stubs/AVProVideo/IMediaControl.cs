// Stands in for AVPro Video's IMediaControl: the playback control of a MediaPlayer.
namespace RenderHeads.Media.AVProVideo
{
	public interface IMediaControl
	{
		bool IsPlaying();
	}
}
