/*
 * Splits customRenderers into body renderers and the last three, which form a team band. The band
 * renderers share one copied material whose texture is the team's color. Instantiate is guarded
 * and called by every public setter except SetRenders, so they work before Start. At least three
 * renderers are needed. Team -1 keeps the band hidden.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CustomAnimator : MonoBehaviour
{
	public List<Renderer> customRenderers = new List<Renderer>();

	public Material bandMaterial;

	private bool instantiated = false;

	private int currentTeam = -1;

	void Start()
	{
		Instantiate();
	}

	public void Instantiate()
	{
		if (instantiated)
			return;
		instantiated = true;

		// The copy keeps texture and shader changes off the source material, and all three band
		// renderers share it.
		bandMaterial = new Material(customRenderers[customRenderers.Count - 3].material);
		for (int i = customRenderers.Count - 3; i < customRenderers.Count; i++)
		{
			customRenderers[i].material = bandMaterial;
		}

		// Team 2 is applied by default.
		SetTeamColors(2);
	}

	public void UpdateMaterial(Material m)
	{
		Instantiate();
		
		// Only the renderers before the band take the body material.
		for (int i = 0; i < customRenderers.Count - 3; i++)
		{
			customRenderers[i].material = m;
		}
	}

	public void SetRenders(bool set)
	{
		for (int i = 0; i < customRenderers.Count; i++)
		{
			if(i < customRenderers.Count - 3)
				customRenderers[i].enabled = set;
			else
			{
				// With no team the band stays off even when the renderers are switched on.
				if(currentTeam == -1)
					customRenderers[i].enabled = false;
				else
					customRenderers[i].enabled = set;
			}
		}
	}

	public void UpdateBandShader(String newShader)
	{
		Instantiate();

		bandMaterial.shader = Shader.Find(newShader);
	}

	public void SetTeamColors(int set)
	{
		Instantiate();

		currentTeam = set;
		if(set == -1){
			for (int i = customRenderers.Count - 3; i < customRenderers.Count; i++)
			{
				customRenderers[i].enabled = false;
			}
		} else {
			for (int i = customRenderers.Count - 3; i < customRenderers.Count; i++)
			{
				customRenderers[i].enabled = true;
			}
			bandMaterial.mainTexture = PlayerPublic.playerPublic.teamColorsTextures[set];
		}
	}
}
