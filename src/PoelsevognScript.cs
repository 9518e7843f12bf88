using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using Random = UnityEngine.Random;

/// <summary>
/// Hot-dog cart: roams the arena, reloads sausage pickups on a timer, tilts when hit and breaks
/// apart at 0 health.
/// </summary>
public class PoelsevognScript : MonoBehaviour
{
	public GameObject poelsevognCollider;	// reference to collider that can take damage
	public GameObject pickupCollider;		// reference to collider that returns pickup when player touches
	public GameObject pushCollider;			// reference to collider that pushes objects
	public GameObject poelsevognObj;		// reference to mesh of vogn
	public GameObject poelsevognShadow;		// reference to shadow of vogn
	public GameObject poelseObj;			// reference to poelsen that florman is scoozing with
	public GameObject cryParticle;			// reference to particle effect that spawns when vogn is destroyed
	private Material poelsevognMaterial;	// reference to material of vogn
	private PoelsevognAnimator animator;	// reference to animator of vogn
	private PoelsemandAnimator animatorMan;	// reference to animator of guy that operates the poelsevogn

	public Transform manShadow;		// Shadow of man
	public Transform man;			// Reference to man
	private Vector3 shadowPos;		// Shadow position

	public bool testDestruction;	// When true destroy vogn on next update, used to test things

	private bool tooFarAway;		// When poelsevogn is too far away, disable this for 4 seconds so it can move towards center
	private bool destroyed;			// True when poelsevogn is destroyed
	private bool forceMoveTo = false;	// True when poelsevogn is forced to look towards certain direction
	private bool inbetweenRound;	// True when poelsevogn is inbetween rounds

	public GameObject pathAvoid;	// Position the player has to avoid, represented by plastic cones around circle usually

	public GameObject stunAndPush;	// Push and stun enemies when poelsevogn is destroyed
	public SoundScript s_hit;		// Vogn gets hit
	public SoundScript s_ready;		// Vogn reloaded and ready
	public SoundScript s_end;		// Vogn explodes
	public SoundScript s_crack;		// Vogn about to explode

	private Vector3 moveToPos = Vector3.zero;	// Poelsevogn needs to go to this position
	private Vector3 moveDir = Vector3.zero;		// Direction that the vogn is pointing to
	public float speed = 0.1f;					// Movement speed of the vogn
	private float rotationSpeed = 0.05f;			// speed at which the vogn rotates

	private Vector3 vognRotation = new Vector3 (0, 90, 0);  // Default vogn rotation

	private int health = 4;				// Health of the vogn
	private bool canTakeDamage = true;	// Can the vogn take damage

	private bool goLeft = true;			// If vogn is inbetween rounds, direction the vogn needs to go

	private List<String> callOuts = new List<string>();	// List with callouts, use them when vogn is reloaded and ready to fire
	private bool waiting = false;

	// Use this for initialization
	void Start ()
	{
		if (!forceMoveTo) {
			GetRandomMoveToPos ();		// Select a new random position to go to
		}

		animator = GetComponentInChildren <PoelsevognAnimator> ();
		animatorMan = GetComponentInChildren <PoelsemandAnimator> ();

		Renderer[] poelsevognMaterials = poelsevognObj.GetComponentsInChildren <Renderer> ();

		// One shared copy of the material is put on every renderer, so FadeOut can fade the whole
		// cart by changing one color.
		poelsevognMaterial = new Material (poelsevognMaterials [0].material);
		for (int i = 0; i < poelsevognMaterials.Length; i++) {
			poelsevognMaterials [i].material = poelsevognMaterial;
		}

		StartCoroutine ("WaitToEnable");
		StartCoroutine ("EnablePathAvoid");

		callOuts.Add (LanguageManager.languageManager.l.hotdog1);
		callOuts.Add (LanguageManager.languageManager.l.hotdog2);
		callOuts.Add (LanguageManager.languageManager.l.hotdog3);
	}

	IEnumerator EnablePathAvoid ()
	{
		// sqrMagnitude is checked against levelRadius with no squaring, so levelRadius is compared
		// as a squared distance.
		while (transform.position.sqrMagnitude > GameManager.gameManager.currentLevel.levelRadius) {	// Pathavoid should only spawn when vogn is inside the level
			yield return new WaitForSeconds (0.1f);
		}
		if (!destroyed) {	// If vogn is destoryed stop spawning pathavoid
			pathAvoid.SetActive (true);
		}
	}

	public void InbetweenRound ()
	{
		if (destroyed) {
			return;
		}

		inbetweenRound = true;
		StartCoroutine (HandleInbetweenRound ());
		// Normalizing before scaling puts the cart on a ring of radius 24 to 26 and never near the
		// center.
		Vector2 pos = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range (24f, 26f);	// spawn vogn in a circle with a radius of 24-26 from the center
		goLeft = UnityEngine.Random.Range (0, 2) == 0 ? true : false;		// Random bool, determines in what direction the vogn will move
		// Aiming 45 degrees off the spawn point makes the cart drive along the edge instead of
		// straight into the middle.
		moveToPos = (Quaternion.Euler (new Vector3 (0, (goLeft == true ? 45 : -45), 0)) * new Vector3 (pos.x, 0, pos.y));	// move towards this position to reach the middle (rotation of 45 or -45 degrees)
		transform.position = new Vector3 (pos.x, 0, pos.y);  // Set the new position, this matches the position the camera shows
		health = 4;		// Reset vogn health
	}

	IEnumerator HandleInbetweenRound ()
	{
		while (GameManager.gameManager.roundEnded) {	// Keep moving until the new round starts
			yield return new WaitForSeconds (1);
		}
		yield return new WaitForSeconds (4);			// Wait 4 seconds before starting the new round
		GetRandomMoveToPos ();							// Select a new random position to go to
		inbetweenRound = false;
	}
	
	// Update is called once per frame
	void FixedUpdate ()
	{
		if (!destroyed) {
			if (inbetweenRound) {									// behaviour when the vogn is inbetween rounds
				if (Vector3.Distance (transform.position, moveToPos) < 4.0f) {		// if vogn is close to target position rotate 45 or -45 degree and move forward to target position
					// Rotating the current position by another 45 degrees keeps the target moving
					// ahead, so the cart circles until the round starts.
					moveToPos = (Quaternion.Euler (new Vector3 (0, (goLeft == true ? 45 : -45), 0)) * transform.position);		// rotate 45 or -45 degree and move forward to target position as soon as vogn is close to initial target position, this will make it look like vogn is "cornering"
				}
				// Multiplying by timeScale rather than deltaTime keeps movement per physics step
				// and stops it when the game is paused.
				transform.position += moveDir * speed * Time.timeScale;		// rotate 45 or -45 degree and move forward to target position
				// Turning is limited to rotationSpeed radians per step, which gives the wide
				// curves.
				moveDir = Vector3.RotateTowards (moveDir, (moveToPos - transform.position).normalized, rotationSpeed * Time.timeScale, 1000.0f);
				
				// y is set to zero so LookRotation never gets a tilted or zero vector from
				// vertical movement.
				moveDir.y = 0.0f;
				transform.rotation = Quaternion.LookRotation (moveDir);
			} else {
				if (Vector3.Distance (transform.position, moveToPos) < 4.0f) {		// Find new target position and update movedir when close to target position
					GetRandomMoveToPos ();
				}
				if (!tooFarAway) {
					// 850 is a squared distance, about 29 units from the center.
					if (transform.position.sqrMagnitude > 850) {		// Find a new target position when vogn is too far away, like when he's outside the level, and give him 4 seconds to move in a different direction
						GetRandomMoveToPos ();
						// For 4 seconds the cart is not checked again, so it can turn back without
						// picking a new point every step.
						StartCoroutine (DisableTooFarAway ());
					}
				}
				transform.position += moveDir * speed * Time.timeScale;		// move forward to target position
				moveDir = Vector3.RotateTowards (moveDir, (moveToPos - transform.position).normalized, rotationSpeed * Time.timeScale, 1000.0f);
				
				
				moveDir.y = 0.0f;
				transform.rotation = Quaternion.LookRotation (moveDir);
			}
		}
			
		shadowPos = man.position;
		shadowPos.y = 0;
		manShadow.position = shadowPos + new Vector3 (-0.8690778f, 0, 0.8448279f);	// using the same offset we use for the player object his shadow
		manShadow.eulerAngles = new Vector3 (0, 0, 0);

		if (testDestruction) {
			testDestruction = false;
			Destroy (Vector3.one);
		}
	}


	
	private void DisablePickup (BallGraphics ballgraphics)	// player has picked up the sausages, disable sausage pickup, wait for alternative for reload so player can pickup sausage again
	{
		pickupCollider.SetActive (false);
		// The visible sausage is hidden together with the pickup so the cart looks empty until it
		// reloads.
		poelseObj.SetActive (false);	//poelsegryde is usually "stay warm" so ok

		StartCoroutine ("WaitToEnable");
		StopCoroutine ("CallOut");
	}

	private IEnumerator WaitToEnable ()		// Wait for alternative sausages to be loaded
	{
		// The waiting flag keeps overlapping reloads from stacking.
		if (!destroyed && !waiting) {
			waiting = true;
			animatorMan.GrabSausage (false);
			yield return new WaitForSeconds (5);

			animatorMan.GrabSausage (true);
			animator.OpenLid ();
			// Pickup comes back only once the lid is open.
			yield return new WaitForSeconds (0.7f);	// wait until lid of pot is interactwable
			StartCoroutine ("CallOut");
			pickupCollider.SetActive (true);
			poelseObj.SetActive (true);
			waiting = false;
		}
	}

	private IEnumerator CallOut ()		// Vogn callouts, random sausage stuff ("ready ready", "reload", "here take a hotdog")
	{
		while (true) {
			if (destroyed) {
				break;
			}
			// Random.Range with ints excludes 3, so index 0 to 2 always fits the three callouts.
			GameManager.gameManager.textmanager.SpawnSmallText (transform.position + new Vector3 (0, 4, 0), callOuts [Random.Range (0, 3)]);	// select one of the three callouts
			yield return new WaitForSeconds (4);
		}
	}

	private IEnumerator DisableTooFarAway ()	// Disables tooFarAway for 4 seconds
	{
		tooFarAway = true;
		yield return new WaitForSeconds (4);
		tooFarAway = false;
	}

	public void ForceNewMoveToPos (Vector3 pos)		// force the vogn to move towards a different target
	{
		forceMoveTo = true;
		// forceMoveTo is only read in Start, so calling this before Start keeps the first random
		// target from replacing this one.
		rotationSpeed = Random.Range (0.02f, 0.05f);
		moveToPos = new Vector3(pos.x, 0, pos.z);
		StartCoroutine (DisableTooFarAway ());
	}
	
	private void GetRandomMoveToPos ()		// get a random position to move towards, random x and y inside circle of radius 1 times 30
	{
		// Target is random in a disc of radius 30, so it may fall past the 850 squared-distance
		// limit.
		Vector2 pos = Random.insideUnitCircle * 30.0f;
		rotationSpeed = Random.Range (0.02f, 0.05f);
		moveToPos = new Vector3 (pos.x, 0, pos.y);
	}

	public void TakeDamage (Vector3 v)		// Handles taking damage
	{
		if (!canTakeDamage) {		// Can't take damage from sausages for a little bit after losing a life
			return;
		}

		health--;
		animatorMan.Jump ();
		// At exactly one health left the cart shows a warning and a crack sound.
		if (health == 1) {		// state-of-mind when poelsevogn has exactly 1 life
			GameManager.gameManager.textmanager.SpawnSmallText (transform.position, LanguageManager.languageManager.l.g_boxBreak);
			s_crack.PlaySound(0f, false);
		} else if (health <= 0) {													// Destroy poelsevogn
			StartCoroutine (Reset ());
			s_end.PlaySound(0f, false);
		}

		// Health below zero still goes through the hit and tilt code; only exactly 0 skips it.
		if (health != 0) {		// go here when the vogn health is not exactly 0
			StartCoroutine (TakeDamageWait ());		// Wait for 0.2 seconds so you can't take damage twice on the same sausage
			s_hit.PlaySound(0f, false);

			// Vogn tilt
			Vector3 localized = poelsevognObj.transform.parent.InverseTransformPoint (poelsevognObj.transform.position + v);		// Check if sausage came in from side or top of vogn
			// A new tilt stops the one in progress, so quick hits restart the tilt instead of
			// adding to it.
			StopCoroutine ("TiltVogn");
			if (Mathf.Abs (localized.x) > Mathf.Abs (localized.z)) {
				if (localized.x < 0) {	// tilt left
					StartCoroutine ("TiltVogn", vognRotation + new Vector3 (25, 0, 0));
				} else {				// tilt right
					StartCoroutine ("TiltVogn", vognRotation + new Vector3 (-25, 0, 0));
				}
			} else {
				if (localized.z < 0) {	// tilt back
					StartCoroutine ("TiltVogn", vognRotation + new Vector3 (0, 0, 10));
				} else {				// tilt forward
					StartCoroutine ("TiltVogn", vognRotation + new Vector3 (0, 0, -10));
				}
			}
		}
	}

	private IEnumerator TakeDamageWait ()
	{
		canTakeDamage = false;
		yield return new WaitForSeconds (0.2f);
		canTakeDamage = true;
	}

	private IEnumerator TiltVogn (Vector3 angle)
	{
		// iTween.Stop cancels the return tween of a tilt that was cut off.
		iTween.Stop (poelsevognObj);
		iTween.RotateTo (poelsevognObj, 
						 iTween.Hash ("rotation", angle,
									  "time", 0.15f,
									  "easetype", iTween.EaseType.spring,
									  "islocal", true));

		// Waits slightly longer than the 0.15 second tween so the return starts after the tilt
		// ends.
		yield return new WaitForSeconds (0.17f);

		iTween.RotateTo (poelsevognObj, 
		                 iTween.Hash ("rotation", vognRotation,
		             				  "time", 0.3f,
		             				  "easetype", iTween.EaseType.spring,
		             				  "islocal", true));
		yield return new WaitForSeconds (0.31f);
	}

	private void SpawnSlippery ()	// Handles spawning of slippery puddles when vogn explodes
	{
		// x gets /5 twice and z once, so x spans -0.4 to 0.4 and z spans -2 to 2.2.
		Vector3 pos = transform.position + new Vector3 (Random.Range (-10, 11) / 5.0f, 0, Random.Range (-10, 11)) / 5.0f;
		pos.y = 0;
		GameObject slipperyPuddle = ObjectPool.instance.GetObjectForType ("Slippery", false);
		slipperyPuddle.transform.position = pos;
		slipperyPuddle.transform.eulerAngles += new Vector3 (0, Random.Range (0, 360), 0);
		// Puddle scale is 0.8 to 1.19, and it fades over 6 seconds.
		slipperyPuddle.GetComponent <Slippery> ().Instantiate (Random.Range (80, 120) / 100f, false);
		slipperyPuddle.GetComponent <Slippery> ().StartCoroutine (slipperyPuddle.GetComponent <Slippery> ().FadeOut (6));
	}

	public void Destroy (Vector3 v)		// destroy poelsevogn
	{
		// Health 0 and canTakeDamage true make TakeDamage take a hit even during its 0.2 second
		// grace period; health becomes -1 and Reset runs.
		health = 0;
		canTakeDamage = true;
		TakeDamage (v);
	}

	private IEnumerator Reset ()		// Reset poelsevogn
	{
		// destroyed is set first so FixedUpdate, CallOut and EnablePathAvoid stop at once.
		destroyed = true;
		StartCoroutine (FadeOut ());
		StopCoroutine ("WaitToEnable");
		cryParticle.SetActive (true);
		pathAvoid.SetActive (false);
		GetComponent <BoxCollider> ().enabled = false;
		poelsevognCollider.SetActive (false);
		pickupCollider.SetActive (false);
		pushCollider.SetActive (false);
		animator.Broken (true);
		animatorMan.Run (true);
		poelsevognShadow.SetActive (false);
		stunAndPush.SetActive (true);
		stunAndPush.transform.localPosition = Vector3.zero;
		SpawnSlippery ();

		// stunAndPush is on for only 0.2 seconds, one push at the explosion.
		yield return new WaitForSeconds (0.2f);

		stunAndPush.SetActive (false);

		// 0.2 plus 6.3 is 6.5 seconds, and the fade ends at 4.5 plus 1.5 = 6, so the object stays
		// until the fade is done.
		yield return new WaitForSeconds (6.3f);	// keep running until end of run anim / fade out ends

		Destroy (this.gameObject);
	}

	private IEnumerator FadeOut ()	// fade out poelsevogn
	{
		yield return new WaitForSeconds (4.5f);	// fadeout after 4.5 seconds

		// The shader is switched to an alpha one first, or the changed alpha would not show.
		poelsevognMaterial.shader = Shader.Find ("Priritix/AlphaVertexLitZ");
		Color c = Color.white;
		
		// Alpha goes from 1 to 0 over 1.5 seconds of scaled time; a frame can end the loop before
		// alpha reaches exactly 0.
		for(float f = 0; f < 1.5f; f += Time.deltaTime) {
			float a = Mathf.Clamp01 (1 - f / 1.5f);
			c.a = a;
			poelsevognMaterial.color = c;
			yield return null;
		}
	}
}
