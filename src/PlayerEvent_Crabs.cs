using UnityEngine;
using System.Collections;

/// <summary>
/// A player aims a crosshair for 2.3 seconds, then all crabs are thrown at it at once and the event
/// fades out.
/// </summary>
public class PlayerEvent_Crabs : MonoBehaviour {

	// game's instance to get other local player settings
	public GameInstance gameInstance;

	// center position of the game
	private Vector3 center;

	// send player move reference
	private PlayerMove sender;

	// crosshair game object to move arroung 
	public GameObject crabCrosshair;
	/// <summary>
	/// Number of crabs thrown in one burst.
	/// </summary>
	public int crabs = 7;

	// speed of the moving crosshair
	private float moveSpeed = 0.5f;

	// game object of the crab to spawn multiple times
	public GameObject crabPrefab;

	// reference to the player animator (shooting at the crab crosshair)
	public PlayerAnimator playerAnimator;

	// throwing crab sound instance
	public SoundScript s_Throw;

	// CPU's last position to calculate next move
	private Vector3 lastAIPos = Vector3.zero;

	// variation of reaction by CPU
	private float AIReaction = 0.01f;

	// if false, cannot move
	private bool canMove = true;

	// copy of shadow transform
	public Transform playerShadow;

	// instance event after spawning the actual prefab by parent classs "PlayerEvent"
	private void Instantiate() {

		// set for every client his own color
		if(transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>()) {
			sender = transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>();
			crabCrosshair.GetComponent<MeshRenderer>().material.SetColor("_Color", sender.playerColor);
			transform.parent.GetComponent<GameInstance>().UpdatePlayerVisuals(playerAnimator.GetComponent<PlayerVisuals>());
		} 
		// These fixed shadow angle and offsets place the shadow relative to the animator and must
		// match the scene's light.
		playerShadow.eulerAngles = new Vector3(270, 136.267f, 0);
		playerShadow.position = new Vector3(playerAnimator.transform.position.x-0.8690778f,0.01f,playerAnimator.transform.position.z+0.8448279f);
		// start the process of throwing
		StartCoroutine(ShootCrabs());
	}

	// start process of throwing crabs
	private IEnumerator ShootCrabs() {
		// (?) wait end of frame
		yield return new WaitForEndOfFrame();

		// let the character throw balloons
		playerAnimator.ThrowBalloons(true);

		// wait for a short cooldown to handle crosshair
		yield return new WaitForSeconds(2.3f);

		// cannot move from now
		canMove = false;
		// throw the defined amount of crabs randomly
		for(int i = 0; i < crabs; i++) {
			// play a simple sound to hear crab being thrown
			s_Throw.PlaySound(0, false);
			
			// prefab a new crab
			var newCrab = (GameObject)Instantiate(crabPrefab, transform.position+new Vector3(0,2,0), Quaternion.identity);
			// get its script object
			Crab newCrabScript = newCrab.GetComponentInChildren<Crab>();
			
			// send him to the position of the crosshair
			newCrabScript.Instantiate(crabCrosshair.transform.position, true);
		}

		// start decay process of the game object of this event
		StartCoroutine(Decay());

		// small pause after throwing
		yield return new WaitForSeconds(0.2f);
		// let the character stop throwing
		playerAnimator.ThrowBalloons(false);

		// The parent is destroyed by Decay about one second after the throw, so this wait may
		// never finish.
		yield return new WaitForSeconds(0.35f);
	}

	// synch physics
	private void FixedUpdate() {
		// if you can move the crosshair
		if(canMove) {
			// if controls are used or player is an AI
			if(sender && (sender.RS.magnitude > 0.3f || sender.LS.magnitude > 0.3f) || gameInstance.AI) {

				// get analog stick position / player
				Vector3 lookVec = Vector3.zero; 
				// get AI analog position / CPU
				if(gameInstance.AI) {
					// The previous AI output is fed back in, so CrabsAI eases toward the target
					// step by step.
					lookVec = CrabsAI();
					lastAIPos = lookVec;
				} else {
					lookVec = sender.RS + sender.LS;
				}

				// normalize to prevent going faster diagonally
				if(lookVec.magnitude > 1) 
					lookVec.Normalize();
				// move the crosshair, check for "exploiting" (camping at distance edge)
				if((crabCrosshair.transform.position+new Vector3(lookVec.x, 0, lookVec.y)*moveSpeed*Time.timeScale).sqrMagnitude < 800)
					crabCrosshair.transform.position += new Vector3(lookVec.x, 0, lookVec.y)*moveSpeed*Time.timeScale;
					
				// lading the crabs in a straight line
				playerAnimator.transform.LookAt(crabCrosshair.transform.position);
				// Only the yaw is kept, so the character never tilts toward a crosshair on the
				// ground.
				playerAnimator.transform.eulerAngles = new Vector3(0, playerAnimator.transform.eulerAngles.y, 0);

			}
		}
	}

	// return the direction the CPU wants to head to
	private Vector3 CrabsAI() {

		// The AI returns a Vector3 with the x and z distance put in x and y, matching the stick
		// layout that FixedUpdate reads.
		if(gameInstance.AItarget) {
			// get target vertex
			Vector3 vec = gameInstance.AItarget.transform.position - crabCrosshair.transform.position;

			// if target is really close, do not move
			if(vec.sqrMagnitude < 3) {
				// vary the reaction speed
				AIReaction = Random.Range(0.02f, 0.06f);

				// return called target 
				return Vector3.Lerp(lastAIPos, new Vector3(0,0,0), AIReaction);
			} else {
				// return called target 
				return Vector3.Lerp(lastAIPos, new Vector3(vec.x, vec.z, 0), AIReaction);
			}
				
		}

		// without no target - no movement
		return Vector3.zero;
	}

	// prepare AI variables
	public void InstanceStartAI() {
		// put AIs together in one function
		AIReaction = Random.Range(0.02f, 0.06f);
	}

	// start process of diminishing 
	private IEnumerator Decay() {
		// scale the crosshair down
		iTween.ScaleTo(crabCrosshair, iTween.Hash("scale", new Vector3(0.3f,0.3f,0.3f),"time", 1f, "easetype", iTween.EaseType.easeInBack));

		// update shader to be able to change alpha
		playerAnimator.GetComponent<PlayerVisuals>().UpdateShader("Priritix/AlphaVertexLitZ");
		// Alpha is set to full right after the shader swap, so the model does not flash before the
		// fade starts.
		playerAnimator.GetComponent<PlayerVisuals>().UpdateAlpha(1);

		// as frames go by, start the fading process of the charater
		float timer = 0;

		// until the 1 second is over
		while(timer < 1) {
			// alpha between 0-1
			float alpha = Mathf.Clamp01(1-timer/1f);
			playerAnimator.GetComponent<PlayerVisuals>().UpdateAlpha(alpha);

			// update shadow's alpha value
			var shadowColor = Color.white;
			// The shadow fades from half alpha down to zero together with the character.
			shadowColor.a = alpha/2f;
			playerShadow.GetComponent<Renderer>().material.color = shadowColor;

			yield return null;
			timer += Time.deltaTime;
		}

		// destroy the parent game object
		Destroy(transform.parent.gameObject);
	}
}
