/*
 * Fading blood decal: a reset shows a random subset of its renderers, all sharing one material.
 * Each physics step then lowers that material's alpha, and the object returns to the pool once
 * alpha drops below zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class BloodInstance : MonoBehaviour
{
    public Material bloodMaterial;
	public List<Renderer> renders = new List<Renderer>();
    private float alpha = 1.0f;

    void Start()
    {
        FindBloodMaterial();
    }

	private void FindBloodMaterial()
    {
        if (!bloodMaterial)
        {
            bloodMaterial = new Material(renders[0].material);
        }

		for (int i = 0; i < renders.Count; i++)
		{
			renders[i].material = bloodMaterial;
		}
    }

	public void ResetObj()
    {
        FindBloodMaterial();
		alpha = 0.5f;

		for (int i = 1; i < renders.Count; i++)
		{
			renders[i].enabled = Random.Range(0, 2) == 0 ? true : false;
		}
		// This makes sure at least one renderer from index 1 up is visible, so a reset never
		// leaves only renderer 0 showing.
		renders[Random.Range(1, renders.Count)].enabled = true;
	}
	
	void FixedUpdate()
	{
		alpha -= 0.0009999999f * Time.timeScale;
        updateColor(alpha);
        if (alpha < 0)
        {
			ObjectPool.instance.PoolObject(gameObject);
		}
	}

    private void updateColor(float alpha)
    {
        Color c = bloodMaterial.GetColor("_Color");
        c.a = alpha;
        bloodMaterial.SetColor("_Color", c);
    }
}
