/*
 * Singleton that plays one-shot environment sounds and a three-layer burning loop. BurningPlay and
 * BurningStop keep a count of burning sources that decides how many layers sound, and
 * PlayWorldSounds starts every world sound and mutes it during transitions.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnvironmentSounds : MonoBehaviour {
	
	public static EnvironmentSounds sounds;
	

	public SoundScript s_Splash;
	public SoundScript s_HighFive;
	public SoundScript s_Burning;
	List<SoundScript> s_Burnings = new List<SoundScript>();
	public int burning;
	public List<SoundScript> worldSounds = new List<SoundScript>();
	
	void Awake()
	{
		sounds = this;
	}
	
	public void PlayWorldSounds()
	{
		for(int i=0; i<worldSounds.Count; i++)
		{
			worldSounds[i].PlaySound(0, true);
			worldSounds[i].muteDuringTransitions = true;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// Two clones fill slots 0 and 1, and the original takes slot 2.
		for(int i=0; i<2; i++)
		{
			s_Burnings.Add(((GameObject)Instantiate(s_Burning.gameObject)).GetComponent<SoundScript>());
			s_Burnings[i].transform.parent = transform;
			s_Burnings[i].name = "S_Burning" + i;
		}
		s_Burnings.Add(s_Burning);
	}
	
	public void HighFivePlay()
	{
		s_HighFive.PlaySound(0, false);
	}
	
	/// <summary>
	/// Layer one plays on every call; the 9th source adds layer two, and the 17th adds layer three.
	/// </summary>
	public void BurningPlay()
	{
		burning++;
		
		s_Burnings[0].PlaySound(0, false);

		if(burning > 8)
		{
			s_Burnings[1].PlaySound(0, false);
		}
		if(burning > 16)
		{
			s_Burnings[2].PlaySound(0, false);
		}
	}
	
	/// <summary>
	/// Each layer is stopped once the count falls below its threshold; for example, dropping to 7
	/// stops layer two.
	/// </summary>
	public void BurningStop()
	{
		burning--;
		
		if(burning == 0)
		{
			s_Burnings[0].StopSound();
		}
		if(burning < 8)
		{
			s_Burnings[1].StopSound();
		}
		if(burning < 16)
		{
			s_Burnings[2].StopSound();
		}
	}
	
	
	public void SplashPlay()
	{
		s_Splash.PlaySound(0, false);
	}
}
