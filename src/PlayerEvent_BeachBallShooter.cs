/*
 * Runs a slingshot event that pulls back, lets the owner or the AI swing the aim during part of
 * the move-in, launches one beach ball, then fades the character and slingshot. Instantiate sets
 * up skeleton or regular visuals, the shadow and the stored local z, and gives a 50% chance of the
 * alternate ball texture. It then starts moveInAndShoot and Decay together. FixedUpdate steers
 * within a time window after spawnTime and passes the aim angle to both animators. ShootBall
 * releases the sling and spawns the ball, and Decay destroys the GameInstance object once the fade
 * ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class PlayerEvent_BeachBallShooter : PlayerEvent {

	PlayerMove sender;

	public Transform shootPosition;
	public SoundScript s_Shoot;
	public float moveInTime = 1;
	public float shootTime = 1;
	private float zPos = -1;
	float  spawnTime;

	Vector3 startDir;
	public ParticleSystem startBurst;
	
	public GameObject beachBallPrefab;
	public GameObject playerAnimator;
	public GameObject slingshot;
	public GameObject ballInSling;
	public Transform beachBallGraphics;
	public Transform playerShadow;
	public GameObject slingshotMaterial;
	float aimAngle;
	bool alternativeGraphics;
	bool isSkeleton;
	Material skeletonMaterial;
	Material headBandMaterial;
	public Renderer humanRenderer;
	public List<Renderer> skeletonRenderers = new List<Renderer>();
	public List<Renderer> skeletonBands = new List<Renderer>();

	Vector3 lastAIPos = Vector3.zero;

	void Instantiate(){

		playerAnimator.GetComponent<PlayerAnimator>().SlingshotDirection(0f); //pulls the slingshot back for the wind-up

		if(gameInstance.sender.GetComponent<PlayerMove>()){
			sender = gameInstance.sender.GetComponent<PlayerMove>();
			if(sender.customAnimators){
				isSkeleton = true;
				// All skeleton renderers share one copied material and all headbands share
				// another, so Decay fades them by changing just two materials.
				skeletonMaterial = new Material(skeletonRenderers[0].material);
				headBandMaterial = new Material(skeletonBands[0].material);
				humanRenderer.enabled = false;
				for(int i = 0; i < skeletonRenderers.Count; i++){
					skeletonRenderers[i].enabled = true;
					skeletonRenderers[i].material = skeletonMaterial;
				}
				for(int i = 0; i < skeletonBands.Count; i++){
					skeletonBands[i].enabled = true;
					skeletonBands[i].material = headBandMaterial;
				}
				if(GameManager.gameManager.teamMode){
					headBandMaterial.mainTexture = PlayerPublic.playerPublic.teamColorsTextures[sender.playerTeam];
				}
			}else{
				// In team mode this passes teamNude for the player's team; otherwise it passes the
				// character's uniqueNude.
				playerAnimator.GetComponent<PlayerVisuals>().UpdateColor(sender.character, GameManager.gameManager.teamMode ? sender.character.teamNude[sender.playerTeam] : sender.character.uniqueNude, true, true);
			playerAnimator.GetComponent<PlayerVisuals>().ForceExpression (BaseAnimator.FacialExpressions.Jolly, false);
			}
		}

		playerShadow.eulerAngles = new Vector3(270, 136.267f, 0);
		playerShadow.position = new Vector3(playerAnimator.transform.position.x - 0.8690778f, 0.01f, playerAnimator.transform.position.z + 0.8448279f);
		
		// -1 marks an unset zPos. The first call stores the local z, and later calls snap back to
		// (0,0,zPos).
		if(zPos == -1){
			zPos = transform.localPosition.z;
		}else{
			transform.localPosition = new Vector3(0,0,zPos);
		}
		//%50 chance of alternate graphics (different script/path) happening
		if(Random.Range(0, 2) == 0 ){ //if randon number between 0 and 1 is 0, start (50% chance)
			alternativeGraphics = true;
			SetAlternativeMaterial();
		}
		spawnTime = Time.time;
		transform.localEulerAngles = new Vector3(0,0,0);
		// This destroy is a backstop. With default timings, Decay's own destroy runs at about 3 s.
		Destroy (transform.parent.gameObject, 8);

		if(transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>()){
			sender = transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>();
		}
		startDir = transform.forward;
		StartCoroutine(moveInAndShoot());
		StartCoroutine(Decay());
	}

	void RotateShadow() {
		Vector3 shadowPos = new Vector3(0.21f, 0.01f, -36.56f);
		Vector3 shadowRot = new Vector3(270, 358.4185f, 0);
		iTween.MoveTo(playerShadow.gameObject, iTween.Hash("position", shadowPos, "time", 0.3f, "islocal", true));
		iTween.RotateTo(playerShadow.gameObject, iTween.Hash("rotation", shadowRot, "time", 0.3f, "islocal", true));
	}

	public void SetAlternativeMaterial(){
		// The material is copied first, so the texture offset change affects only this renderer.
		beachBallGraphics.GetComponent<Renderer>().material = new Material(beachBallGraphics.GetComponent<Renderer>().material);
		beachBallGraphics.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.5014648f, 0.1328125f);
	}

	void FixedUpdate(){
		// Steering runs from moveInTime/2.5 to moveInTime after spawn, which is 0.4 s to 1 s with
		// the default. Each step turns the yaw half a degree, with a 15-degree dead zone for
		// players and 3 for the AI.
		if(Time.time > spawnTime + moveInTime/2.5f && Time.time < spawnTime + moveInTime){ 
			if((sender && (sender.RS.magnitude > 0.8f || sender.LS.magnitude > 0.8f)) || gameInstance.AI){
				Vector3 controllerInput = Vector3.zero;
			
				if(gameInstance.AI){
					controllerInput = AIBallShooter();
					lastAIPos = controllerInput;
				}else{
					controllerInput = sender.RS + sender.LS;
				}
				// This maps the 0 to 360 local yaw into -180 to 180, so the animators get a signed
				// angle; for example, 350 becomes -10.
				if (transform.localRotation.eulerAngles.y > 180) {
					aimAngle = transform.localRotation.eulerAngles.y - 360;
				} else
					aimAngle = transform.localRotation.eulerAngles.y;
				//adjusts the slingshot rotation to the left or right depending on the direction it's pointed in
				playerAnimator.GetComponent<PlayerAnimator>().SlingshotDirection(aimAngle);
				slingshot.GetComponent<SlingshotAnimator>().SlingshotDirection(aimAngle);
				controllerInput.Normalize();
				if(PriritixMath.FullAngle(controllerInput,new Vector2(transform.forward.x, transform.forward.z)) < (gameInstance.AI ? -3 : -15)){
					transform.eulerAngles += new Vector3(0,-1,0)/2;
				}else if(PriritixMath.FullAngle(controllerInput,new Vector2(transform.forward.x, transform.forward.z)) > (gameInstance.AI ? 3 : 15)){
					transform.eulerAngles += new Vector3(0,1,0)/2;
				}
			}
		}
	}

	Vector3 AIBallShooter(){
		if(gameInstance.AItarget){
			Vector3 controllerInput = gameInstance.AItarget.transform.position - transform.position;
			// Within 7 degrees of the target, the input eases toward zero. Otherwise it eases 5%
			// per call toward the target, with world x,z placed in the stick's x,y.
			if(Vector3.Angle(controllerInput, transform.forward) < 7){
				return Vector3.Lerp(lastAIPos, Vector3.zero, 0.05f);
			}
			return Vector3.Lerp(lastAIPos, new Vector3(controllerInput.x, controllerInput.z, 0), 0.05f);
		}
		return Vector3.zero;
	}

	IEnumerator moveInAndShoot(){
		yield return new WaitForSeconds(moveInTime);
		CameraScript.cameraScript.StartShake(0.2f, 5f);
			// The ball spawns 4 units below this object's pivot.
			ShootBall(transform.position - new Vector3(0f, 4, 0f), transform.forward);
		yield return new WaitForSeconds(shootTime);
		iTween.MoveTo(gameObject, iTween.Hash("position",transform.position + -startDir*15, "time", moveInTime, "easetype", iTween.EaseType.easeInOutQuad));
	}

	void ShootBall(Vector3 pos, Vector3 dir){
		startBurst.transform.position = pos;
		EmitSmokeCloud(dir);
		ballInSling.SetActive (false);
		slingshot.GetComponent<SlingshotAnimator>().Release();
		playerAnimator.GetComponent<PlayerAnimator>().SlingshotRelease();
		RotateShadow();
		GameObject ball = Instantiate(beachBallPrefab,pos,Quaternion.identity) as GameObject;
		if(alternativeGraphics)
			ball.GetComponentInChildren<BeachBall>().SetAlternativeMaterial();
		ball.GetComponentInChildren<PushableObj> ().Push(ball.transform.position,transform.forward);
		// Child index 2 of the prefab holds the rigidbody. Its velocity is scaled after Push, so
		// the 1.5 factor applies to whatever velocity it has at that point.
		Rigidbody rigi = ball.transform.GetChild (2).GetComponent<Rigidbody>();
		rigi.angularVelocity = dir * 10;
		rigi.velocity *= 1.5f; //multiplies velocity by 1.5
		s_Shoot.PlaySound ();
	}

	public void EmitSmokeCloud(Vector3 direction) {
		Vector2 a = new Vector2(direction.x, direction.z);
		Vector2 b = new Vector2(0,-1);
		float angle = Vector2.Angle(a, b);
		// For direction (1,0,0), the angle to (0,-1) is 90 and the cross product's z is -1, so
		// startRotation is 270/180*pi. For (-1,0,0), z is +1, the angle becomes 270, and
		// startRotation is pi/2.
		if (Vector3.Cross(a, b).z > 0)
			angle = 360 - angle;
		startBurst.startRotation = (360-angle) / 180 * Mathf.PI;
		startBurst.Emit( (int)1);
	}

	IEnumerator Decay () {
		//wait so beach ball shoots before anything else happens
		yield return new WaitForSeconds(2.0f);
		//slowly fade out the character as we recall the slingshot
		PlayerVisuals pv = playerAnimator.GetComponent<PlayerVisuals>();
		if(isSkeleton){
			skeletonMaterial.shader = GameManager.gameManager.alphaShader;
			headBandMaterial.shader = GameManager.gameManager.alphaShader;
		}else{
			pv = playerAnimator.GetComponent<PlayerVisuals>();
			pv.UpdateShader("Priritix/AlphaVertexLitZ");
			pv.UpdateAlpha(1);
		}
		Material pshadowMaterial = playerShadow.GetComponent<Renderer>().material;
		Material slingshot = slingshotMaterial.GetComponent<Renderer>().material;
		slingshot.shader = Shader.Find("Priritix/AlphaVertexLitZ");
		Color shadowColor = Color.white;
		// The fade takes about one second of frame time: the slingshot takes the full alpha and
		// the ground shadow takes half.
		for(float i = 0; i < 1; i += Time.deltaTime){
			float alpha = Mathf.Clamp01 (1.0f - i/1);
			if(isSkeleton){
				skeletonMaterial.color = shadowColor;
				headBandMaterial.color = shadowColor;
			}else{
				pv.UpdateAlpha(alpha);
			}
			shadowColor.a = alpha;
			slingshot.color = shadowColor;
			shadowColor.a = alpha/2;
			pshadowMaterial.color = shadowColor;
			yield return 0;
		}
		// This removes the whole event object once the fade ends, at about 3 s with default
		// timings, before the 8-second backstop.
		Destroy (gameInstance.gameObject);
	}
}
