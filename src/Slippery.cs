/*
 * Water or oil patches that are taken from and returned to an object pool. Instantiate grows a
 * patch in over 0.3 s and links it both ways to every active patch of the same type that is close
 * enough, building the neighbour graph kept with the shared activeSlippery list. Ignite starts a
 * fire that spreads along that graph with random delays and may be put out after igniteEnd
 * seconds. Remove unlinks the patch, shrinks it, drops it out of the level and pools it; ResetObj
 * restores the unlit state and re-rolls the random decorations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Slippery : MonoBehaviour {

	public enum SlipperyType {Water, Oil}

	public Renderer overlay;
	public SlipperyType slipperyType;
	public Vector3 scale;
	private bool removed;
	public bool ignited;
	public ParticleSystem igniteParticle;
	public LightningEffect lightningEffect;
	public Transform igniteTrigger;
	public GameObject pathSphere;
	public Slippery superPath;
	public CapsuleCollider thisCollider;
	
	public List<GameObject> waterChildern = new List<GameObject>();
	
	/// <summary>
	/// Full-size scale of a patch at newScale 1; Instantiate multiplies it, and both fade
	/// coroutines scale towards or away from the result.
	/// </summary>
	private Vector3 startScale = new Vector3(6.373412f, 0.001f, 6.373412f);

	/// <summary>
	/// Shared by every instance: patches enter it in Instantiate and leave it in Remove or
	/// ForceRemove, and new patches look for neighbours only among its entries.
	/// </summary>
	public static List<Slippery> activeSlippery = new List<Slippery>();
	public List<Slippery> neighbours = new List<Slippery>();
	/// <summary>
	/// Compared against a squared distance in AddNeighbour, so 40 links patches whose centres are
	/// less than about 6.3 units apart.
	/// </summary>
	public float neighbourDistance = 40.0f;

	public float igniteSpreadMax = 0.4f;
	public float igniteSpreadMin = 0.1f;
	/// <summary>
	/// Seconds a fire burns before EndIgnite puts it out; -1 means EndIgnite is never started.
	/// </summary>
	public float igniteEnd = -1;

	public List<Slippery> subPaths = new List<Slippery>();
	
	// Use this for initialization
	void Start () {
		ResetObj();
	}
	
	public bool isRemoved () {
		return removed;
	}
	
	public void ResetObj () {
		removed = false;
		ignited = false;
		thisCollider.center = new Vector3(0.06f,0.0f,-0.07f);
		superPath = null;
		subPaths = new List<Slippery>();
		
		if (igniteParticle) {
			igniteParticle.enableEmission = false;				
			igniteParticle.Clear();
		}
		if (lightningEffect) {
			lightningEffect.gameObject.SetActive(false);
		}
		// The ignite trigger is parked far below and disabled while the patch is unlit;
		// StartIgnite brings it back to the centre.
		igniteTrigger.localPosition = new Vector3 (0.0f, -100000.0f, 0.0f);
		igniteTrigger.gameObject.SetActive (false);
		if (pathSphere) {
			pathSphere.transform.localPosition = Vector3.zero;
			pathSphere.transform.localScale = Vector3.one;
			pathSphere.GetComponent<PathAvoid>().UpdateSphereRadius();
			pathSphere.SetActive(true);
		}

		if (overlay) {
			// The integer overload of Random.Range excludes its maximum, so the overlay shows with
			// a 1 in 10 chance; each water child below stays active with a 1 in 6 chance.
			if (Random.Range(0,10)==0) {
				overlay.enabled = true;	
				Color c = Color.white;
				c.a = Random.Range(0.3f, 1.0f);
				overlay.material.color = c;
			} else {
				overlay.enabled = false;
			}
		}
		foreach (GameObject go in waterChildern) {
			go.SetActive(true);
			if (Random.Range(0,6) != 0) {
				go.SetActive(false);
			}
		}
	}
		
	/// <summary>
	/// Links to neighbours before adding itself to activeSlippery, so a patch never becomes its own
	/// neighbour.
	/// </summary>
	public void Instantiate (float newScale, bool snd=false) {
		if (snd) {
			EnvironmentSounds.sounds.SplashPlay();
		}
		scale = startScale*newScale;
		transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		StartCoroutine(FadeIn());

		for (int i = 0; i < activeSlippery.Count; i++) {
			AddNeighbour(activeSlippery[i]);
		}		
		activeSlippery.Add(this);
	}
	
	IEnumerator FadeIn () {
		float fadeTimer = 0;
		while (fadeTimer < 0.3f) {
			transform.localScale = scale*(fadeTimer/0.3f);
			yield return 0;
	        fadeTimer += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// StopAllCoroutines also halts FadeIn and any fire. Remove(false) skips the oil rig list but
	/// still unlinks the patch and pools it.
	/// </summary>
	public void ForceRemove () {
		StopAllCoroutines();
		if (activeSlippery.Contains(this)) {
			activeSlippery.Remove(this); 
		}
		StartCoroutine(Remove(false));
	}
	
	/// <summary>
	/// The removed flag keeps a second call from running the fade and pooling twice. Neighbours are
	/// unlinked first so fire can no longer spread into this patch.
	/// </summary>
	public IEnumerator Remove (bool removeFromList = true) {
		if (!removed) {
			foreach (Slippery n in neighbours) {
				if (n) {
					n.neighbours.Remove(this);
				}
			}
			neighbours = new List<Slippery>();
			if (removeFromList) {
				if (GameManager.gameManager.currentLevel is Level_OilRig && (GameManager.gameManager.currentLevel as Level_OilRig).addedOil.Contains(this)) {
					(GameManager.gameManager.currentLevel as Level_OilRig).addedOil.Remove(this);
				}
			}
			if (igniteParticle) {			
				if (igniteParticle.enableEmission) {
					EnvironmentSounds.sounds.BurningStop();
				}
				igniteParticle.enableEmission = false;
			}
			removed = true;
			if (activeSlippery.Contains(this)) {
				activeSlippery.Remove(this);
			}		
			float fadeTimer = 0;
			while (fadeTimer < 0.3f) {
				transform.localScale = scale*(1-(fadeTimer/0.3f));
				yield return 0;
		        fadeTimer += Time.deltaTime;
			}
			// The patch is moved 1000 units down before pooling so its colliders leave the play
			// area during the 0.5 s wait.
			transform.position -= new Vector3(0.0f, 1000.0f, 0.0f);
			StopCoroutine("StartIgnite");
			StopCoroutine("EndIgnite");
			yield return new WaitForSeconds(0.5f);
			ObjectPool.instance.PoolObject(gameObject);			
		}
	}
	
	/// <summary>
	/// StartIgnite sets ignited before its first yield, which happens inside StartCoroutine, so
	/// repeated calls from burning neighbours are ignored from then on.
	/// </summary>
	public void Ignite (Slippery igniteFrom = null) {
		if (!ignited) {
			if (!removed)  {
				StartCoroutine("StartIgnite");
				if (igniteEnd != -1) {
					StartCoroutine("EndIgnite");
				}
			}
		}
	}
	
	public void AddNeighbour (Slippery neighbour) {
		// The link is mutual: A adds B and calls B.AddNeighbour(A), B adds A, and B's call back
		// into A stops because A already contains B. A new patch next to a burning one catches
		// fire.
		if (
			neighbour.slipperyType == slipperyType &&
			neighbour && 
			!neighbour.removed && 
			!neighbours.Contains(neighbour) &&
			(transform.position - neighbour.transform.position).sqrMagnitude < neighbourDistance
		)
		{
				neighbours.Add(neighbour);
				neighbour.AddNeighbour(this);
				if (neighbour.ignited) {
					Ignite(neighbour);
				}
		}
	}
	
	/// <summary>
	/// Waits a random igniteSpreadMin to igniteSpreadMax seconds (0.1 to 0.4 by default), shows the
	/// fire, then lights each neighbour in turn with another random delay between each one.
	/// </summary>
	IEnumerator StartIgnite () {
		ignited = true;

		yield return new WaitForSeconds(Random.Range(igniteSpreadMin, igniteSpreadMax));
		if (igniteParticle) {	
			if (!igniteParticle.enableEmission) {
				EnvironmentSounds.sounds.BurningPlay();
			}
			igniteParticle.enableEmission = true;
			igniteParticle.transform.position = transform.position + new Vector3(0.0f,1.0f,0.0f);
		}
		if (lightningEffect) {
			lightningEffect.gameObject.SetActive(true);
		}
		// Sinks the slippery collider 1000 units while the fire burns, and the ignite trigger
		// takes its place at the centre; EndIgnite and ResetObj put both back.
		thisCollider.center = new Vector3(0.06f,-1000.0f,-0.07f);
		igniteTrigger.localPosition = Vector3.zero;
		igniteTrigger.gameObject.SetActive(true);
		yield return new WaitForSeconds(Random.Range(igniteSpreadMin, igniteSpreadMax));
		

		for (int i= 0; i < neighbours.Count; i++) {
			neighbours[i].Ignite(this);
			yield return new WaitForSeconds(Random.Range(igniteSpreadMin, igniteSpreadMax));
		}
		
	}
	
	IEnumerator EndIgnite () {
		yield return new WaitForSeconds(igniteEnd);
			
		if (igniteParticle) {			
			if (igniteParticle.enableEmission) {
				EnvironmentSounds.sounds.BurningStop();
			}
			igniteParticle.enableEmission = false;
		}
		if (lightningEffect) {
			lightningEffect.gameObject.SetActive(false);
		}
		thisCollider.center = new Vector3(0.06f,0.0f,-0.07f);
		igniteTrigger.localPosition = new Vector3 (0.0f, -100000.0f, 0.0f);
		igniteTrigger.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Waits the given time and then removes the patch, unless it has already been removed.
	/// </summary>
	public IEnumerator FadeOut (float wait) {
		yield return new WaitForSeconds(wait);
		if (!removed) {
			StartCoroutine(Remove());
		}
	}
}
