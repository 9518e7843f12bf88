/*
 * Applies each visual setting of an accessory to every renderer in accessoryRenderList; colour,
 * decal and shader settings go to every material on each renderer. The setters share no state, so
 * they can be called in any order.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerAccessoryMultipleRenders : PlayerAccessory
{
	public List<Renderer> accessoryRenderList;
	
	public override void SetRender(bool set)
	{
		for (int i = 0; i < accessoryRenderList.Count; i++)
		{
			accessoryRenderList[i].enabled = set;
		}
	}
	
	public override void SetDecalTexture(Texture2D decalTexture)
	{
		for (int i = 0; i < accessoryRenderList.Count; i++)
		{
			// Renderer.materials yields the renderer's own material instances, so changes here do
			// not reach other objects that share the source materials.
			for (int j = 0; j < accessoryRenderList[i].materials.Length; j++)
			{
				accessoryRenderList[i].materials[j].SetTexture("_DecalTex", decalTexture);
			}
		}
	}
	
	public override void SetDecalAlpha(float alpha)
	{
		for (int i = 0; i < accessoryRenderList.Count; i++)
		{
			for (int j = 0; j < accessoryRenderList[i].materials.Length; j++)
			{
				accessoryRenderList[i].materials[j].SetFloat("_DecalAmount", alpha);
			}
		}
	}
	
	public override void SetShader(Shader shader)
	{
		for (int i = 0; i < accessoryRenderList.Count; i++)
		{
			for (int j = 0; j < accessoryRenderList[i].materials.Length; j++)
			{
				accessoryRenderList[i].materials[j].shader = shader;
			}
		}
	}
	
	public override void SetColor(Color c)
	{
		for (int i = 0; i < accessoryRenderList.Count; i++)
		{
			for (int j = 0; j < accessoryRenderList[i].materials.Length; j++)
			{
				accessoryRenderList[i].materials[j].SetColor("_Color", c);
			}
		}
	}
}
