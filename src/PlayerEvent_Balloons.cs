/*
 * Runs a balloon-throwing event: the owner or the AI steers a ground crosshair, and the character
 * lobs Bomb-driven balloons at it before fading away. Instantiate swaps in skeleton or regular
 * visuals, colours the held balloons, places the shadow and starts ShootBalls. ShootBalls throws
 * the balloons and then starts Decay, which fades everything and destroys the parent object.
 * FixedUpdate moves the crosshair the whole time and keeps the character facing it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerEvent_Balloons : MonoBehaviour {

	public GameInstance gameInstance;
	PlayerMove sender;
	Vector3 center;

	public GameObject balloonCrosshair;
	public GameObject balloonPrefab;
	public PlayerAnimator playerAnimator;
	public SoundScript s_Throw;
	public Transform playerShadow;
	public Renderer humanRenderer;
	bool isSkeleton;
	Material skeletonMaterial;
	Material headBandMaterial;

	public int noShots = 1;
	private float moveSpeed = 0.5f;
	public List<Color> balloonColorList = new List<Color>();
	public List<Renderer> characterBalloons = new List<Renderer>();
	public List<Renderer> skeletonRenderers = new List<Renderer>();
	public List<Renderer> skeletonBands = new List<Renderer>();
	int lastColor = -1;

	Vector3 lastAIPos = Vector3.zero;
	float AIReaction = 0.01f;

	// Use this for initialization
	void Instantiate(){
		if(transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>()){
			sender = transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>();
			balloonCrosshair.GetComponent<MeshRenderer>().material.SetColor("_Color", sender.playerColor);
			if(sender.customAnimators){
				isSkeleton = true;
				// Each list shares one copied material, so Decay can fade every skeleton or
				// headband renderer by changing a single material. Both lists must hold at least
				// one renderer.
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
				transform.parent.GetComponent<GameInstance>().UpdatePlayerVisuals(playerAnimator.GetComponent<PlayerVisuals>());
			}
		}
		for(int i = 0; i < characterBalloons.Count; i++){
			characterBalloons[i].material.color = balloonColorList[Random.Range(0, balloonColorList.Count)];
		}
		playerShadow.eulerAngles = new Vector3(270, 136.267f, 0);
		playerShadow.position = new Vector3(playerAnimator.transform.position.x - 0.8690778f, 0.01f, playerAnimator.transform.position.z + 0.8448279f);
		StartCoroutine(ShootBalls());
	}

	IEnumerator ShootBalls(){
		yield return new WaitForEndOfFrame();
		playerAnimator.ThrowBalloons(true);
		yield return new WaitForSeconds(2.3f);
		int randomColor;
		// The loop runs noShots + 1 times, so the default of 1 throws two balloons, 0.2 s apart.
		for(int i = 0; i <= noShots; i++){
			s_Throw.PlaySound ();
			Vector3 tempSpawn = transform.position + new Vector3(0f, 2f, 0f);
			GameObject newBalloon = (GameObject)Instantiate (balloonPrefab, tempSpawn, Quaternion.identity);
			Bomb newBombScript = newBalloon.GetComponent<Bomb> ();
			randomColor = Random.Range(0, balloonColorList.Count);
			// This re-rolls until the colour differs from the previous balloon's, so two throws in
			// a row never share a colour.
			while(randomColor == lastColor){
				randomColor = Random.Range(0, balloonColorList.Count);
			}
			newBombScript.Instantiate (balloonCrosshair.transform, balloonColorList[randomColor]);//Changes colors
			lastColor = randomColor;
			yield return new WaitForSeconds (0.2f);
		}
		playerAnimator.ThrowBalloons(false);
		yield return new WaitForSeconds(0.35f);
		StartCoroutine (Decay ());
	}

	void FixedUpdate(){
		if(sender && (sender.RS.magnitude > 0.3f || sender.LS.magnitude > 0.3f) || gameInstance.AI){
			Vector3 controllerInput = Vector3.zero;
			if(gameInstance.AI){
				controllerInput = BalloonAI();
				lastAIPos = controllerInput;
			}else{
				controllerInput = sender.RS + sender.LS;
			}
			// Input longer than 1 is cut to unit length, but weaker input is kept as is, so a
			// half-pushed stick moves the crosshair at half speed.
			if(controllerInput.magnitude > 1){
				controllerInput.Normalize();
			}
			// A step is applied only if it keeps the crosshair within about 28.3 units (the square
			// root of 800) of the world origin. A step that would leave that circle is skipped
			// whole.
			if((balloonCrosshair.transform.position + new Vector3(controllerInput.x, 0, controllerInput.y)*moveSpeed*Time.timeScale).sqrMagnitude < 800){
				balloonCrosshair.transform.position += new Vector3(controllerInput.x, 0, controllerInput.y)*moveSpeed * Time.timeScale;
			}
			playerAnimator.transform.LookAt(balloonCrosshair.transform.position);
			// Only the yaw from LookAt is kept, so the character turns toward the ground-level
			// crosshair without tilting.
			playerAnimator.transform.eulerAngles = new Vector3 (0, playerAnimator.transform.eulerAngles.y, 0);
		}
	}

	Vector3 BalloonAI(){
		if(gameInstance.AItarget){
			Vector3 distance = gameInstance.AItarget.transform.position - balloonCrosshair.transform.position;
			// Within about 1.73 units (the square root of 3) of the target, the AI eases its input
			// to zero. It also picks a new reaction rate between 0.02 and 0.06, so each approach
			// settles at a different pace.
			if(distance.sqrMagnitude < 3){
				AIReaction = Random.Range(0.02f,0.06f);
				return Vector3.Lerp(lastAIPos, new Vector3(0, 0, 0), AIReaction);
			}
			return Vector3.Lerp(lastAIPos, new Vector3(distance.x, distance.z, 0), AIReaction);
		}
		return Vector3.zero;
	}

	public void InstanceStartAI(){
		AIReaction = Random.Range(0.02f,0.06f);
	}

	IEnumerator Decay () {
		iTween.ScaleTo(balloonCrosshair, iTween.Hash("scale", new Vector3(0.3f, 0.3f, 0.3f), "time", 1, "easetype", iTween.EaseType.easeInBack));
		if(isSkeleton){
			skeletonMaterial.shader = GameManager.gameManager.alphaShader;
			headBandMaterial.shader = GameManager.gameManager.alphaShader;
		}else{
			playerAnimator.GetComponent<PlayerVisuals>().UpdateShader("Priritix/AlphaVertexLitZ");
			playerAnimator.GetComponent<PlayerVisuals>().UpdateAlpha(1);
		}
		Material shadowMaterial = playerShadow.GetComponent<Renderer>().material;
		Color shadowColor = Color.white;
		// The fade takes about one second of frame time: alpha falls from 1 toward 0, the shadow
		// uses half of it, and each held balloon keeps its own colour with the new alpha.
		// shadowColor is reset to white each frame because the balloon loop overwrites it.
		for(float i = 0; i < 1; i += Time.deltaTime){
			float alpha = Mathf.Clamp01 (1.0f - i/1);
			shadowColor = Color.white;
			if(isSkeleton){
				shadowColor.a = alpha;
				skeletonMaterial.color = shadowColor;
				headBandMaterial.color = shadowColor;
			}else{
				playerAnimator.GetComponent<PlayerVisuals>().UpdateAlpha(alpha);
			}
			shadowColor.a = alpha / 2;
			shadowMaterial.color = shadowColor;
			for(int j = 0; j < characterBalloons.Count; j++){
				shadowColor = characterBalloons[j].material.color;
				shadowColor.a = alpha;
				characterBalloons[j].material.color = shadowColor;
			}
			yield return 0;
		}
		Destroy (transform.parent.gameObject);
	}
}
