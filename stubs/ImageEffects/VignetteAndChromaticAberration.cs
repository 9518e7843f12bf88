// Stands in for Unity Standard Assets' VignetteAndChromaticAberration image effect: there is no
// renderer, so it only keeps its settings.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float blur;
		public float blurSpread;
	}
}
