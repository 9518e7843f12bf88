/*
 * Drives a cannon event that slides in and lets its owner or the AI swing its heading during part
 * of the move-in. It then fires two angled side balls, then a centre ball, and backs out.
 * Instantiate records the starting local z, stamps spawnTime, resolves the sending PlayerMove and
 * starts moveInAndShoot. FixedUpdate reads spawnTime to decide when steering is allowed. ShootBall
 * takes balls from the object pool and registers them with the ball manager.
 */
using UnityEngine;
using System.Collections;

public class PlayerEvent_BallShooter : PlayerEvent {


	public Transform shootPosition;
	public SoundScript s_Shoot;
	public float moveInTime = 1;
	public float shootTime = 1;
	public float shootSpeed = 2000;
	public float shootSpread = 20;
	private float zPos = -1;
	float spawnTime;

	PlayerMove sender;
	Vector3 startDir;
	public ParticleSystem startBurst;

	Vector3 lastAIPos = Vector3.zero;

	void Instantiate(){
		// zPos starts at -1 as an unset marker. The first call stores the local z, and later calls
		// put the object back at (0,0,zPos).
		if(zPos == -1){
			zPos = transform.localPosition.z;
		}else{
			transform.localPosition = new Vector3(0,0,zPos);
		}
		spawnTime = Time.time;
		transform.localEulerAngles = new Vector3(0,0,0);
		Destroy (transform.parent.gameObject, 8);
		if(transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>()){
			sender = transform.parent.GetComponent<GameInstance>().sender.GetComponent<PlayerMove>();
		}
		startDir = transform.forward;
		StartCoroutine(moveInAndShoot());
	}

	void FixedUpdate(){
		// Steering is allowed from moveInTime/2.5 up to moveInTime after spawn, so 0.4 s to 1 s
		// with the default of 1. Each step in that window turns the yaw half a degree toward the
		// input, with a dead zone of 15 degrees for players and 3 for the AI.
		if(Time.time > spawnTime + moveInTime/2.5f && Time.time < spawnTime + moveInTime){ 
			if((sender && (sender.RS.magnitude > 0.8f || sender.LS.magnitude > 0.8f)) || gameInstance.AI){
				Vector3 controllerInput = Vector3.zero;
				if(gameInstance.AI){
					controllerInput = AIBallShooter();
					lastAIPos = controllerInput;
				}else{
					controllerInput = sender.RS + sender.LS;
				}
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
			// Once the target is within 7 degrees of forward, the output eases toward zero.
			// Otherwise it eases 5% per call toward the target, with world x,z placed in the stick
			// vector's x,y.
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
		for(int i = -1; i < 2; i++){
			if(i != 0){
				// This runs only for i = -1 and 1: the side balls start 1.8 units left and right
				// and turn by ±shootSpread/2, which is ±10 degrees by default.
				ShootBall(shootPosition.position + transform.right*i*1.8f, Quaternion.Euler(0,shootSpread/2 * i,0)*transform.forward);
			}
		}
		yield return new WaitForSeconds(shootTime/6);
		ShootBall(shootPosition.position, transform.forward);
		yield return new WaitForSeconds(shootTime);
		iTween.MoveTo(gameObject, iTween.Hash("position",transform.position + -startDir*15, "time", moveInTime, "easetype", iTween.EaseType.easeInOutQuad));
	}

	void ShootBall(Vector3 pos, Vector3 dir){
		startBurst.transform.position = pos;
		EmitSmokeCloud(dir);
		GameObject ball = ObjectPool.instance.GetObjectForType("Ball", false);
		ball.transform.position = pos;
		ball.GetComponent<BallScript> ().InitializeBall (100, dir, Color.yellow);
		ball.GetComponent<BallScript> ().SetStunBall(string.Empty);
		ball.GetComponent<BallScript> ().SetSuperBall(true);
		// With the default shootSpeed of 2000 and a unit dir, the ball starts at 40 units per
		// second.
		ball.GetComponent<Rigidbody> ().velocity = dir*shootSpeed/50;
		ball.transform.forward = transform.forward;
		GameManager.gameManager.ballmanager.AddBall (ball);
		s_Shoot.PlaySound ();
	}

	public void EmitSmokeCloud(Vector3 direction) {
		Vector2 a = new Vector2(direction.x, direction.z);
		Vector2 b = new Vector2(0,-1);
		float angle = Vector2.Angle(a, b);
		if (Vector3.Cross(a, b).z > 0)
			angle = 360 - angle;
		startBurst.startRotation = (360-angle) / 180 * Mathf.PI;
		startBurst.Emit( (int)1);
	}
}
