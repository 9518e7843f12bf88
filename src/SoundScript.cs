/*
 * Plays a random clip from its list through the AudioSource on the same object, scaled by the
 * effects volume option. It stays silent when effects are off, when the object is inactive, or, if
 * muteDuringTransitions is set, while a transaction is in progress. Enabled instances register in
 * a static list so PauseSounds can pause or resume them all at once. The base volume and spatial
 * blend are read and set lazily on first use.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundScript : MonoBehaviour {
	public static List<SoundScript> soundScripts = new List<SoundScript>();
	AudioSource audioSource;
	public List<AudioClip> audioClips = new List<AudioClip>();
	public bool Override;
	public float randomBend;
	public bool muteDuringTransitions = true;
	//if this is 2D or 3D
	public bool twoD = true;
	public bool autoPlayOnStart;
	/// <summary>
	/// -1 marks that the base volume has not been read from the AudioSource yet.
	/// </summary>
	private float initialVolume = -1;

	public static void PauseSounds(bool set){
		for(int a = 0; a < soundScripts.Count; a ++){
			if(set){
				soundScripts[a].GetAudioSource().Pause();
			}else{
				soundScripts[a].GetAudioSource().UnPause(); 
			}
		}
	}

	void OnEnable(){
		soundScripts.Add(this);
	}
	
	void OnDisable(){
		soundScripts.Remove(this);
	}
	
	void Start () {
		//mainly used to make sure the effects volume startup is set
		if(initialVolume == -1){
			FindInitialVolume();
		}
		if(autoPlayOnStart){
			PlaySound(0);
		}

	}

	public AudioSource GetAudioSource(){
		if(audioSource == null){
			audioSource = GetComponent<AudioSource>();
		}
		return audioSource;
	}

	public bool IsPlaying(){
		return audioSource.isPlaying;
	}

	void FindInitialVolume () {
		if(audioSource == null){
			audioSource = GetComponent<AudioSource>();
		}
		if(audioSource){
			initialVolume = audioSource.volume;
			if(twoD){
				audioSource.spatialBlend = 0;
			}else{
				audioSource.spatialBlend = 1;
			}
		}
	}
	public void SetVolume(float set){
		if(initialVolume == -1){
			FindInitialVolume();
		}
		// The new value becomes the base volume; the call above still caches the AudioSource and
		// sets its spatial blend.
		initialVolume = set;
		audioSource.volume = initialVolume * Options.currentOptions.sound_Effects;
	}
	
	public void PlaySound(float delay = 0, bool force = false){
		// force skips the effects, active, empty-list and transition checks.
		if(!force){
		if(!GameManager.gameManager.effectsOn || !gameObject.activeInHierarchy || audioClips.Count == 0 ){
			return;
		}
		if(muteDuringTransitions && GameManager.gameManager.transactionManager.isTransactionInProgress()){
			return;
		}
		}
		if(initialVolume == -1){
			FindInitialVolume();
		}
		audioSource.volume = initialVolume * Options.currentOptions.sound_Effects;
		if(randomBend != 0){
			// randomBend .1 gives a pitch between .9 and 1.1; with 0 the pitch from the previous
			// play is kept.
			audioSource.pitch = 1 +  Random.Range(-randomBend, randomBend);
		}
		if(audioSource.enabled){
			if(Override || !audioSource.isPlaying){
				// Integer Random.Range excludes its upper bound, so the last clip is never picked.
				// Moving the played clip to the end keeps it from playing twice in a row. With one
				// clip the index is 0.
				int clipIndex = Random.Range(0, audioClips.Count - 1);
				audioSource.clip = audioClips[clipIndex];
				if(delay != 0){
					audioSource.PlayDelayed(delay);
				}else{
					audioSource.Play();
				}
				if(audioClips.Count > 1){
					AudioClip newClip = audioClips[clipIndex];
					audioClips.Remove(newClip);
					audioClips.Add(newClip);
				}
			}
		}
	}
	
	public void StopSound(){
		if(audioSource == null){
			audioSource = GetComponent<AudioSource>();
		}
		audioSource.Stop();
	}

}
