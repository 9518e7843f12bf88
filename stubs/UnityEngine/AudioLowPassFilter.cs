// Stands in for UnityEngine.AudioLowPassFilter: a filter that is only switched on and off (no sound is filtered).
namespace UnityEngine
{
	public class AudioLowPassFilter : Behaviour
	{
	}
}
