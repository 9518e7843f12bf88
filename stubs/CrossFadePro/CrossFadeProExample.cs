// Stands in for CrossFadePro's example script, which cross-fades between two cameras: there is no
// renderer, so it only keeps which camera is shown.
using UnityEngine;

public class CrossFadeProExample : MonoBehaviour
{
	/// <summary>
	/// True while the second camera is the one shown.
	/// </summary>
	public bool secondCamera;

	public void ChangeCamera(bool toSecond)
	{
		secondCamera = toSecond;
	}
}
