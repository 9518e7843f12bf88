/*
 * Holds placement settings for an accessory and wraps its renderer's material settings. The
 * setters are virtual so subtypes can override them. Collisions above a speed threshold play the
 * impact sound.
 */
using UnityEngine;

public class PlayerAccessory : MonoBehaviour
{
	public string parentName;
	public Vector3 positionOffset;
	public Vector3 rotationOffset;
	public Vector3 localScale;

	public Renderer accessoryRender;

	public bool removeOnSwinsuit;

	public bool noneFacialAccessory;

	public bool useYheadPos;
	
	public SoundScript ImpactSound;

	public float impactThreshold = 0.5f;

	public bool getPlayerTexture = true;

	public virtual void SetColor(Color c)
	{
		accessoryRender.material.SetColor("_Color", c);
	}

	public void SetToYHeadPos(float y)
	{
		// The head height goes, negated, into the local x axis.
		transform.localPosition = new Vector3(-y,transform.localPosition.y, transform.localPosition.z);
	}

	public virtual void SetDecalTexture(Texture2D decalTexture)
	{
		// The decal settings go to every submaterial, unlike the color and shader, which touch
		// only the first.
		for(int i = 0; i < accessoryRender.materials.Length; i++) {
			accessoryRender.materials[i].SetTexture("_DecalTex",decalTexture);
		}
	}

	public virtual void SetDecalAlpha(float alpha)
	{
		for(int i = 0; i < accessoryRender.materials.Length; i++) {
			accessoryRender.materials[i].SetFloat("_DecalAmount",alpha);
		}
	}

	public virtual void SetShader(Shader shader)
	{
		accessoryRender.material.shader = shader;
	}

	public virtual void SetRender(bool set)
	{
		accessoryRender.enabled = set;
	}

	void OnCollisionEnter(Collision col)
	{
		// With the default 0.5, a hit needs a relative speed above 0.5 to make a sound.
		if(col.relativeVelocity.magnitude > impactThreshold) {
			if(ImpactSound != null) {
				ImpactSound.PlaySound(0f, false);
			}
		}
	}
}
