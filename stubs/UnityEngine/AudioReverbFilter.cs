// Stands in for UnityEngine.AudioReverbFilter: a filter that is only switched on and off (no sound is filtered).
namespace UnityEngine
{
	public class AudioReverbFilter : Behaviour
	{
	}
}
