// Stands in for the DepthOfFieldScatter image effect (legacy Standard Assets, as the game extended
// it with DOFTarget and DOFBlur): there is no renderer, so it only keeps its focus and blur.
using UnityEngine;

public class DepthOfFieldScatter : MonoBehaviour
{
	public Transform target;
	public float blur;

	public void DOFTarget(Transform target)
	{
		this.target = target;
	}

	public void DOFBlur(float blur)
	{
		this.blur = blur;
	}
}
