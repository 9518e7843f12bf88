/*
 * Plays all music through seven child AudioSources. Menu, level and win music each use a pair,
 * where the second clip is scheduled to start just as the first ends; one more source plays
 * dialog. Instantiate finds the children by name, applies the music option, starts menu music and
 * keeps the object across scene loads. ResetPitch also calls it, so it can run before Start. Fades
 * run in the FadeTo coroutine, which pauses a source that fades to zero. The mute flag blocks the
 * Play methods, and StopAllFade cancels every running coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicManager : MonoBehaviour
{
	//What level music to play
	public List<AudioClip> currentLevel;
	public List<AudioClip> menuMusic = new List<AudioClip>();
	public List<AudioClip> level1Audio = new List<AudioClip>();
	public List<AudioClip> level2Audio = new List<AudioClip>();
	public List<AudioClip> level3Audio = new List<AudioClip>();
	public List<AudioClip> level4Audio = new List<AudioClip>();
	public List<AudioClip> level5Audio = new List<AudioClip>();
	public List<AudioClip> finalbossAudio = new List<AudioClip>();

	public List<AudioClip> dialogAudioClips = new List<AudioClip>();

	public List<AudioClip> winAudio = new List<AudioClip>();


	public float initialVolume;
	private float lastInitialVolume;

	private AudioSource menuAudio1;
	private AudioSource menuAudio2;
	private AudioSource levelAudio1;
	private AudioSource levelAudio2;
	private AudioSource winAudio1;
	private AudioSource winAudio2;
	private AudioSource dialogAudio;

	/// <summary>
	/// Unity's spectrum call needs a power-of-two length from 64 to 8192.
	/// </summary>
	public float[] samples = new float[64];
	/// <summary>
	/// Six smoothed frequency bands filled by UpdateVisuals.
	/// </summary>
	public List<float> visualSix = new List<float>();
	private List<float> visualSixLast = new List<float>();


	private List<AudioSource> audioSources = new List<AudioSource>();

	private bool mute;
	/// <summary>
	/// Stops repeated PlayLevelMusic calls from restarting the fade-up.
	/// </summary>
	private bool levelMusicPlaying;
	private bool instantiated;
	
	void Start()
	{
		Instantiate();
	}

	void Instantiate()
	{
		if(instantiated)
			return;
		//Giving variables appropriate objects
		menuAudio1 = transform.FindChild("MenuAudio1").GetComponent<AudioSource>();
		menuAudio2 = transform.FindChild("MenuAudio2").GetComponent<AudioSource>();
		levelAudio1 = transform.FindChild("LevelAudio1").GetComponent<AudioSource>();
		levelAudio2 = transform.FindChild("LevelAudio2").GetComponent<AudioSource>();
		winAudio1 = transform.FindChild("WinAudio1").GetComponent<AudioSource>();
		winAudio2 = transform.FindChild("WinAudio2").GetComponent<AudioSource>();
		dialogAudio = transform.FindChild("DialogAudio").GetComponent<AudioSource>();

		audioSources.AddRange(new List<AudioSource>() { menuAudio1,menuAudio2,levelAudio1,levelAudio2,winAudio1,winAudio2, dialogAudio});

		// The inspector volume of the first menu source is the base that all other volumes scale
		// from.
		initialVolume = menuAudio1.volume;
		// Records the scaled volume the sources are taken to be at, which UpdateMusicVolume
		// compares against.
		lastInitialVolume = initialVolume * Options.currentOptions.sound_Music;
		
		UpdateMusicVolume();

		DontDestroyOnLoad(gameObject);

		PlayMenuMusic();
		
		for (int i = 0; i < 6; i++)
		{
			visualSix.Add(0);
			visualSixLast.Add(0);
		}
		
		instantiated = true;
	}

	public void UpdateMusicVolume()
	{
		for (int i = 0; i < audioSources.Count; i++)
		{
			if (audioSources[i])
			{
				// Only sources still exactly at the previous scaled volume are rescaled, so faded,
				// muted or lowered sources keep their level. Example: with initialVolume 0.8,
				// changing the option from 0.5 to 1 moves sources at 0.4 to 0.8.
				if (audioSources[i].volume == lastInitialVolume)
					audioSources[i].volume = Options.currentOptions.sound_Music * initialVolume;
			}
		}

		lastInitialVolume = Options.currentOptions.sound_Music * initialVolume;
	}

	float GetMusicVolume()
	{
		// Without options, music plays at full volume.
		if (Options.currentOptions == null)
			return 1;

		return Options.currentOptions.sound_Music;
	}

	public void UpdateVisuals()
	{
		AudioListener.GetSpectrumData(samples, 0, FFTWindow.BlackmanHarris);

		for (int i = 0; i < visualSix.Count; i++)
			visualSixLast[i] = 0;

		for (int i = 0; i < samples.Length; i++)
		{
			// Folds 64 bins into 6 bands by index mod 6, weighting higher bins by 5 + i²; bin 7
			// goes to band 1 with weight 54.
			visualSixLast[i % 6] += samples[i] * (5f + (i * i));
		}

		for (int i = 0; i < visualSix.Count; i++)
			visualSix[i] = Mathf.Lerp(visualSix[i], visualSixLast[i], 0.3f);

	}


	IEnumerator LoadIntoMemory()
	{
		// Plays each menu and first-level clip for 0.3 s at zero volume, then clears the source
		// and restores its volume.
		winAudio1.volume = 0;
		for (int i = 0; i < menuMusic.Count; i++)
		{
			winAudio1.clip = menuMusic[i];
			winAudio1.Play();
			yield return new WaitForSeconds(0.3f);
		}
		for (int i = 0; i < level1Audio.Count; i++)
		{
			winAudio1.clip = level1Audio[i];
			winAudio1.Play();
			yield return new WaitForSeconds(0.3f);
		}
		winAudio1.Stop();
		winAudio1.clip = null;
		winAudio1.volume = initialVolume * GetMusicVolume();
	}

	public void ToggleMute()
	{
		mute = !mute;

		// Includes inactive children; unmuting puts every source at full scaled volume, dropping
		// any lower levels it had before.
		var audio = transform.GetComponentsInChildren<AudioSource>(true);
		for (int i = 0; i < audio.Length; i++)
		{
			if (mute)
				audio[i].volume = 0;
			else
				audio[i].volume = initialVolume * GetMusicVolume();
		}
	}

	public void PlayDialogMusic(int level, float wait = 0)
	{
		// Restarts only if the clip differs or has stopped; the fade to two-thirds volume starts
		// after the same delay as playback.
		if (dialogAudio.clip != dialogAudioClips[level] || !dialogAudio.isPlaying)
		{
			dialogAudio.clip = dialogAudioClips[level];
			dialogAudio.PlayDelayed(wait);
			StartCoroutine(FadeTo(initialVolume / 3 * 2 * GetMusicVolume(), wait, dialogAudio));
		}
	}

	public bool IsDialogPlaying()
	{
		return dialogAudio.isPlaying;
	}

	public void DialogMusicFadeOut()
	{
		StartCoroutine(FadeTo(0, 0, dialogAudio));
	}

	public void PlayMenuMusic()
	{
		if (mute)
			return;

		// Starts only when neither menu source plays, so repeated calls don't restart the music;
		// menuMusic needs at least two clips.
		if (!menuAudio1.isPlaying && !menuAudio2.isPlaying)
		{
			menuAudio1.Stop();
			menuAudio1.clip = menuMusic [0];
			menuAudio1.Play ();
			menuAudio1.volume = initialVolume * GetMusicVolume();

			menuAudio2.Stop();
			menuAudio2.clip = menuMusic [1];
			// The second clip starts 0.01 s before the first one ends.
			menuAudio2.PlayDelayed (menuMusic [0].length - 0.01f);
			menuAudio2.volume = initialVolume * GetMusicVolume();
		}
	}

	public void PauseLevelMusic(bool set)
	{
		// Pausing keeps playback going at a third of the volume with low-pass and reverb on;
		// passing false undoes both.
		levelAudio1.volume = initialVolume * GetMusicVolume() / (set ? 3 : 1);
		levelAudio1.GetComponent<AudioLowPassFilter>().enabled = set;
		levelAudio1.GetComponent<AudioReverbFilter>().enabled = set;
		levelAudio2.volume = initialVolume * GetMusicVolume() / (set ? 3 : 1);
		levelAudio2.GetComponent<AudioLowPassFilter>().enabled = set;
		levelAudio2.GetComponent<AudioReverbFilter>().enabled = set;
	}

	public void ResetLevelMusic()
	{
		levelMusicPlaying = false;
		// Clearing this clip sends the next PlayLevelMusic down the full intro-and-loop path
		// instead of the fade-up.
		levelAudio2.clip = null;
	}

	public void ResetPitch()
	{
		if (!instantiated)
		{
			Instantiate();
		}

		levelAudio1.pitch = 1;
		levelAudio2.pitch = 1;
		winAudio1.pitch = 1;
		menuAudio1.pitch = 1;
		menuAudio2.pitch = 1;
	}
	
	public void PlayLevelMusic(int level)
	{
		if (mute)
			return;
		
		float waitTime = 0;

		levelAudio1.GetComponent<AudioLowPassFilter>().enabled = false;
		levelAudio1.GetComponent<AudioReverbFilter>().enabled = false;
		levelAudio2.GetComponent<AudioLowPassFilter>().enabled = false;
		levelAudio2.GetComponent<AudioReverbFilter>().enabled = false;

		// A level outside 1–5 keeps the previous currentLevel and a wait of 0.
		if (level == 1)
		{
			currentLevel = level1Audio;
			waitTime = 1.2f;
		}
		if (level == 2)
		{
			currentLevel = level2Audio;
			waitTime = 1.2f;
		}
		if (level == 3)
		{
			currentLevel = level3Audio;
			waitTime = 1.2f;
		}
		if (level == 4)
		{
			currentLevel = level4Audio;
			waitTime = 1.2f;
		}
		if (level == 5)
		{
			currentLevel = level5Audio;
			waitTime = 1.2f;
		}

		//If level audio 2 doesnt exit, were going to play them in sequence
		if (levelAudio2.clip == null)
		{
			levelAudio1.Stop();
			levelAudio2.Stop();

			levelAudio1.volume = initialVolume * GetMusicVolume();
			levelAudio2.volume = initialVolume * GetMusicVolume();

			levelAudio1.clip = currentLevel [0];
			levelAudio1.PlayDelayed (waitTime);

			levelAudio2.clip = currentLevel [1];
			levelAudio2.loop = true;
			// Example: an 8 s intro with a 1.2 s wait starts the looping body at 9.19 s.
			levelAudio2.PlayDelayed (currentLevel [0].length - 0.01f + waitTime);
		}
		//Otherwise were going to fade up the music during the wait time
		else if (!levelMusicPlaying)
		{
			// This branch assigns no new clips; levelAudio2 resumes the clip it already has.
			StartCoroutine(LevelFadeUp());
		}

		levelMusicPlaying = true;
	}

	/// <summary>
	/// Ramps pitch, not volume, from 0 to 1 over 0.6 s.
	/// </summary>
	IEnumerator LevelFadeUp()
	{
		levelAudio2.volume = initialVolume * GetMusicVolume();
		levelAudio2.pitch = 0;
		levelAudio2.Play();

		float timer = 0f;
		while (timer < 0.6f)
		{
			float alpha = Mathf.Clamp01(timer / 0.6f);
			levelAudio2.pitch = Mathf.Lerp(0, 1, alpha);
			yield return 0;
			timer += Time.deltaTime;
		}
		levelAudio2.pitch = 1;
	}
	
	public void PlayLevelEnd (int index = 0)
	{
		if (mute)
			return;
		
		winAudio1.Stop ();
		winAudio1.volume = initialVolume * GetMusicVolume();
		winAudio1.clip = winAudio [index];
		winAudio1.Play ();

		winAudio2.Stop ();
		winAudio2.volume = initialVolume * GetMusicVolume();
		// Entry 2 always follows the chosen clip, so winAudio needs at least three clips.
		winAudio2.clip = winAudio [2];
		winAudio2.PlayDelayed (winAudio [index].length - 0.01f);
	}

	public void StopLevelEnd()
	{
		StartCoroutine(FadeTo(0, 0, winAudio1));
		StartCoroutine(FadeTo(0, 0, winAudio2));
	}

	public void LevelMusicFadeOut()
	{
		StartCoroutine(FadeTo(0, 0, levelAudio1));
		StartCoroutine(FadeTo(0, 0, levelAudio2));
		// Lets the next PlayLevelMusic fade up again if levelAudio2 still has a clip.
		levelMusicPlaying = false;
	}

	public void MenuMusicFadeTo(float fadeTo, float wait, float fadeTime = 0.75f)
	{
		StartCoroutine(FadeTo(fadeTo, wait, menuAudio1, fadeTime));
		StartCoroutine(FadeTo(fadeTo, wait, menuAudio2, fadeTime));
	}

	public void ToggleFinalBossMusic(bool set)
	{
		// Replaces the level 5 pair with boss entries 2 and 3, or 0 and 1; this applies the next
		// time PlayLevelMusic takes the full intro-and-loop path.
		level5Audio = new List<AudioClip>();
		level5Audio.Add(set ? finalbossAudio[2] : finalbossAudio[0]);
		level5Audio.Add(set ? finalbossAudio[3] : finalbossAudio[1]);
	}

	/// <summary>
	/// The first frame is at alpha 0 because the timer advances after the yield. The fade ends
	/// exactly on the target. Several fades on one source can run at once.
	/// </summary>
	IEnumerator FadeTo(float fadeTo, float wait, AudioSource source, float fadeTime = 0.75f)
	{
		yield return new WaitForSeconds(wait);

		float start = source.volume;
		// With the music option at 0, the fade starts from silence.
		if (GetMusicVolume() == 0)
			start = 0;

		float timer = 0f;
		while (timer < fadeTime)
		{
			float alpha = Mathf.Clamp01(timer / fadeTime);
			source.volume = Mathf.Lerp(start, fadeTo, alpha);
			yield return 0;
			timer += Time.deltaTime;
		}
		source.volume = fadeTo;
		if (fadeTo == 0)
			source.Pause();
	}
	
	public void StopAllFade()
	{
		// This also stops LevelFadeUp, leaving level pitch wherever it was.
		StopAllCoroutines();
		menuAudio1.Pause();
		menuAudio2.Pause();
	}
}
