/*
 * Runs a hell-themed level with two hazards: stalagmites placed at random around a ring, and lava
 * balls that fall onto fire colliders and switch them on. Fire colliders move between a free pool
 * and a used pool. FixedUpdate starts the AddLava coroutine on a randomised timer, AddLava takes a
 * collider from the free pool, and ResetLava puts every used collider back. The level lifecycle
 * overrides rebuild or clear the stalagmites and reset the lava. levelHazards[0] gates the
 * stalagmites and levelHazards[1] gates the lava.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;




public class Level_Hell : Level {
	public GameObject lavaBallPrefab;
	public GameObject stalagPrefab;
	public GameObject lavaParent;

	/// <summary>
	/// Fire colliders that are still free this round; AddLava moves each one it picks into
	/// usedlavaObjects.
	/// </summary>
	List<GameObject> lavaObjects =  new List<GameObject>();
	List<GameObject> usedlavaObjects =  new List<GameObject>();

	public List<PlayerEvent_Stalag> stalags =  new List<PlayerEvent_Stalag>();

	public float startDelay = 5;
	public float nextLava = 5;
	
	private float lastLavaSpawn;
	private float nextLavaSpawn;
	
	public List<GameObject> hiddenLevelElements = new List<GameObject>();
	
	public List <BaseAnimator> cagedPersons = new List <BaseAnimator>();
	
	public GameObject hellDoor;
	public Texture levelTexture;
	public Texture finalLevelTexture;
	public Material hellMtl;
	
	void Start ( ){
		lavaParent.SetActive( true );
		// A random yaw on the lava parent turns the whole fire-collider layout, so impact spots
		// differ between rounds.
		lavaParent.transform.localEulerAngles = new Vector3( 0, Random.Range( 0,360 ), 0 );
		Lava[] objs = lavaParent.GetComponentsInChildren<Lava>();
		
		foreach( Lava child in objs ) {
			// Only children named "FireCollider" join the pool, and they start inactive until a
			// lava ball lands on them.
			if( child.name == "FireCollider" ){
				lavaObjects.Add( child.gameObject );
				child.gameObject.SetActive( false );
			}
		}
		
		s_Environment.PlaySound(0, false);
	}
	
	public override void ResetLevel ( ){
        base.ResetLevel();
		ResetLava();
	}
			
	public override void EnableLevelUnique ( ){
        base.EnableLevelUnique();
		SpawnStalags();
		ResetLava();
	}

    public override void DisableLevelUnique()
    {
        SpawnStalags(true);
        base.DisableLevelUnique();
    }   

	public override void RemoveRandomLevelHazards() {
		base.RemoveRandomLevelHazards ();
		
		SpawnStalags( true );
		ResetLava();
	}

    void SpawnStalags(bool onlyRemove = false)
    {
        // Drops entries that were already destroyed, so Destroy is never reached through a dead
        // reference.
        stalags.RemoveAll(item => item == null);
        for (int i = 0; i < stalags.Count; i++)
            Destroy(stalags[i].gameObject);

        // With the hazard off or onlyRemove set, the old stalagmites are destroyed and no new ones
        // are placed.
        if (!levelHazards[0].enabled || onlyRemove) { return; }

        stalags = new List<PlayerEvent_Stalag>();
		// The bound is drawn again on every check and its upper end is exclusive: i=0 and i=1
		// always pass, i=2 passes half the time and i=3 never does, so 2 or 3 are spawned.
		for (int i=0; i<Random.Range(2,4); i++){
			GameObject stal = Instantiate (stalagPrefab, new Vector3(0,0,0), Quaternion.identity) as GameObject;
			stal.transform.localScale = new Vector3( 4.506921f, 5, 4.506921f );
            Vector3 testPos = Vector3.zero;
            bool inVicinity = true;
            // Up to 15 candidate spots are tried; if every one is crowded, the last candidate is
            // used anyway.
            for (int j = 0; inVicinity && j < 15; j++)
            {
                inVicinity = false;
                testPos = GetStalagPosition();

                //make sure the stalag is not within about 14m of any other stalag
                for (int k = 0; k < stalags.Count; k++)
                {
                    Vector3 dist = testPos - stalags[k].transform.position;
                    // A limit of 200 on the squared distance is about 14.1 m.
                    if (dist.sqrMagnitude < 200f)
                    {
                        inVicinity = true;
                        break;
                    }
                }

                //make sure the stalag is not within 7.7m of any characters
                for (int k = 0; k < GameManager.gameManager.Characters.Count; k++)
                {
                    if (!GameManager.gameManager.Characters[k]) { continue; }
                    Vector3 dist = testPos - GameManager.gameManager.Characters[k].teamPosition;
                    // A limit of 60 on the squared distance is about 7.75 m, measured to each
                    // character's teamPosition.
                    if (dist.sqrMagnitude < 60f)
                    {
                        inVicinity = true;
                        break;
                    }
                }
            }
            stal.transform.position = testPos;

			PlayerEvent_Stalag pes = stal.GetComponent<PlayerEvent_Stalag>();
			pes.SetInstantUp (true);
			pes.Instantiate ();
			stal.transform.parent = transform;
			stalags.Add( pes );
		}
	}
    Vector3 GetStalagPosition()
    {
        // Picks a radius of 15 to 20 at height 2.3, then rotates it by a random yaw; for example,
        // (17, 2.3, 0) lands somewhere on the circle of radius 17.
        Vector3 newPos = new Vector3(Random.Range(15f, 20f), 2.3f, 0);
        newPos = Quaternion.Euler(new Vector3(0, Random.Range(0, 360), 0)) * newPos;
        return newPos;
    }
	
	public override void CloseDoor () {
		CloseHellDoor();
	}
	
	void FixedUpdate(){
		if( levelHazards[1].enabled && !GameManager.gameManager.roundEnded && !GameManager.gameManager.starting && !addingLava && lavaObjects.Count > 0 &&  Time.time > lastLavaSpawn + nextLavaSpawn ) {
			StartCoroutine( AddLava() );
			// Random.Range on floats includes both ends, so with nextLava = 5 the next gap is
			// between 1.5 and 5.5 seconds.
			nextLavaSpawn = nextLava + Random.Range( -3.5f,.5f );
			lastLavaSpawn = Time.time;
        }
	}
	
	public override void RunBetweenRoundsUnique (){
        base.RunBetweenRoundsUnique();
		ResetLava();
		lavaParent.transform.localEulerAngles = new Vector3( 0,Random.Range( 0,360 ), 0 );
		
		SpawnStalags ();
	}
	
	/// <summary>
	/// Deactivates each used collider and returns it to the free pool, so every collider can be
	/// picked again.
	/// </summary>
	void ResetLava ( ){
		for( int i=0; i<usedlavaObjects.Count; i++ ){
			usedlavaObjects[i].SetActive( false );
			lavaObjects.Add( usedlavaObjects[i] );
		}
		usedlavaObjects = new List<GameObject>();
	}
	
	public void CloseHellDoor (){
		hellDoor.GetComponent<Animation>().Play();
	}
	
	bool addingLava;
	public  SoundScript s_Environment;
	public  SoundScript s_FireBall;
	
	IEnumerator AddLava () {
		if( lavaObjects.Count > 0 ){
			int randomLava = Random.Range( 0, lavaObjects.Count );
			GameObject tempLavaObj = lavaObjects[ randomLava ];
			usedlavaObjects.Add( tempLavaObj );
			lavaObjects.Remove( tempLavaObj );
			
			List<Vector3> ballPos =  new List<Vector3>();
			
			// Tpos keeps only the horizontal bearing, which sets the launch point 65 units out and
			// 40 below ground.
			Vector3 Tpos = tempLavaObj.transform.position;
			Tpos.y = 0;
			// The arc's peak lies 20% further out than the target, 20 to 35 high, so the ball
			// drops inward onto the collider.
			Vector3 airPos = tempLavaObj.transform.position*1.2f;
			airPos.y = Random.Range( 20,35 );
			
			ballPos.Add( airPos );
			ballPos.Add( tempLavaObj.transform.position );
			
			GameObject fireballInstance = Instantiate (lavaBallPrefab, (Tpos.normalized*65f - new Vector3( 0,40,0 )), Quaternion.identity) as GameObject;
			fireballInstance.transform.parent = transform;

			iTween.ScaleFrom ( fireballInstance, Vector3.one*.1f, .7f ); 
			iTween.MoveTo (fireballInstance, iTween.Hash("path",ballPos.ToArray(), "time", 2.2f, "easetype", iTween.EaseType.easeInQuad));

			// The wait equals the 2.2 s tween time, so impact effects fire when the ball arrives.
			yield return new WaitForSeconds( 2.2f );
            
            //clean out all the removed players
            PlayerEvent_Stalag.stalags.RemoveAll(item => item == null);
            PlayerEvent_Arm.arms.RemoveAll(item => item == null);

            //send player event down
            for (int i = 0; i < PlayerEvent_Stalag.stalags.Count; i++) {
                Vector3 dist = tempLavaObj.transform.position - PlayerEvent_Stalag.stalags[i].transform.position;
				// A squared distance under 45 (about 6.7 m) counts as a hit.
				if (dist.sqrMagnitude < 45f){
					PlayerEvent_Stalag.stalags[i].TakeDamage(dist);
				}	
			}

            for (int i = 0; i < PlayerEvent_Arm.arms.Count; i++) {
                Vector3 dist = tempLavaObj.transform.position - PlayerEvent_Arm.arms[i].transform.position;
                if (dist.sqrMagnitude < 45f) {
                    PlayerEvent_Arm.arms[i].EndChallenge( transform.position );
				}	
			}
            
			ParticleSystem fire = fireballInstance.GetComponent<FireBall>().fire;
			// Emission is stopped and the particle system detached, so its fire lingers after the
			// ball is destroyed; it is removed one second later.
			fire.enableEmission = false;
			fire.transform.parent = null;
			Destroy (fireballInstance);
			
			CameraScript.cameraScript.StartShake ( .1f, .8f );
			
			s_FireBall.PlaySound(0, false);
			// If ResetLava ran during the flight, the collider is back in the free pool and stays
			// inactive.
			if( usedlavaObjects.Contains( tempLavaObj ) ) tempLavaObj.SetActive( true );
			
			yield return new WaitForSeconds( 1 );
			
			Destroy( fire.gameObject );
		}
	}
	
	/// <summary>
	/// Passing true hides the listed elements and swaps in the final-level texture; passing false
	/// reverses both.
	/// </summary>
	public void  SetFinalLevel ( bool active = true ){
		if(active){
			for(int i=0; i<hiddenLevelElements.Count; i++ ){
				hiddenLevelElements[i].SetActive(false);
			}
			hellMtl.mainTexture = finalLevelTexture;
		}else{
			for(int i=0; i<hiddenLevelElements.Count; i++ ){
				hiddenLevelElements[i].SetActive(true);
			}
			hellMtl.mainTexture = levelTexture;
		}
	}
    
}
