/*
 * A breakable crate that characters push around the arena. Init must run first: it keeps one side
 * variant, builds the shared fading material and adds the box to the static boxes list that
 * explosions scan. Hits lower health from 2. At 1, some planks fly off. At 0, Breake scatters the
 * rest, may set off an explosion and starts Decay, which fades the box and calls DestroyBox.
 * FixedUpdate drops the box off the edge when it strays from the origin, and activates playerPush
 * while it moves fast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class Box : MonoBehaviour
{
    private bool pushing;
    public GameObject playerPush;
    private GameManager playerManager;

    public bool broken;
    public bool falling;
    public bool decay;
    private bool splash;
    private int health = 2;
    public List<GameObject> sides = new List<GameObject>();
   
    public List<Transform> offBox = new List<Transform>();
    public GameObject breakableObj;
    private Material boxMaterial;
    public SoundScript s_Slide;
    public SoundScript s_Crack;
    public SoundScript s_Break;
    public SoundScript s_Splash;
    public GameObject s_Explosion;

    public Texture2D explotingTexture;
    public Texture2D whiteDecal;
    public Renderer shadow;
    private bool exploiting;
    public GameObject explodeCollider;

    /// <summary>
    /// Holds every initialized box; DestroyBox removes each entry again, and ExploteBox skips
    /// destroyed entries when pushing nearby boxes.
    /// </summary>
    public static List<Box> boxes = new List<Box>();

    public void Init(int side, bool exploiting)
	{
		
		// The count is taken before the loop because each move shrinks it. Always taking child 0
		// moves every child of the chosen side into breakableObj, and then all side objects are
		// destroyed.
		int childcount = sides[side].transform.childCount;

        this.exploiting = exploiting;
		if (exploiting)
		{
			StartCoroutine("ExplodeAfterTime");
		}

		for (int i = 0; i < childcount; i++)
		{

            sides[side].transform.GetChild(0).parent = breakableObj.transform;
		}
        for (int i = 0; i < sides.Count; i++)
        {
            Destroy(sides[i]);
        }
		FindBoxMaterial(exploiting);
        boxes.Add(this);
	}
    public int GetHealth()
    {
        return health;
    }
        
    private void FindBoxMaterial(bool isExploiting)
    {
        Renderer[] allRenders = breakableObj.GetComponentsInChildren<Renderer>();
        // Reading .material clones the first renderer's material. Giving that one clone to every
        // part lets a single colour or alpha change tint the whole crate.
        boxMaterial = allRenders[0].material;
        boxMaterial.name = "BoxFadeMaterial";
        if (isExploiting)
        {
            boxMaterial.mainTexture = explotingTexture;
        }
            
        foreach (Renderer part in allRenders)
        {
            part.material = boxMaterial;
        }
    }

    public void MoveBox(Vector3 position)
    {
        // Flattening the point to the box's height keeps the force horizontal. Explosive boxes get
        // 30 instead of 25.
        position.y = transform.position.y;
		if (exploiting)
		{
			GetComponent<Rigidbody>().AddForceAtPosition((transform.position - position).normalized * 30.0f, position, ForceMode.Acceleration);
		}
		else
		{
			GetComponent<Rigidbody>().AddForceAtPosition((transform.position - position).normalized * 25.0f, position, ForceMode.Acceleration);
		}
    }

    public void ResetBox()
    {
        if (!falling && !broken && !decay)
		{
			// Only an idle box shrinks away. ResetDestroy waits the same 0.4 s as the scale tween
			// before destroying it.
			iTween.ScaleTo(gameObject, new Vector3(0.01f, 0.01f, 0.01f), 0.4f);
            StartCoroutine( ResetDestroy() );
		}
    }

    IEnumerator ResetDestroy()
    {
        yield return new WaitForSeconds( 0.4f );
        DestroyBox();
    }

    void FixedUpdate()
    {

		// This is the squared horizontal distance from the world origin, truncated to int. For
		// example, at x 10, z 10 it is 200, and that is compared with levelRadius - 30.
		int distance = ((int)((transform.position.x * transform.position.x) + (transform.position.z * transform.position.z)));

		if (!falling && distance > GameManager.gameManager.currentLevel.levelRadius - 30)
		{
			// The box enters the falling state only once. Constraints are released, the constant
			// force is cut to 10%, a 20-unit downward kick is added and drag is removed.
			falling = true;

			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
			GetComponent<ConstantForce>().force = GetComponent<ConstantForce>().force * 0.1f;
			GetComponent<Rigidbody>().velocity += new Vector3(0, -20, 0);
			GetComponent<Rigidbody>().drag = 0;
			shadow.enabled = false;
			StartCoroutine(FallDown());

            if (!playerManager)
            {
                playerManager = GameManager.gameManager;
            }
            if (playerManager.currentLevel is Level_OilRig)
            {
                (playerManager.currentLevel as Level_OilRig).BoardsFallOff(transform.position);
            }
        }
        else if (falling)
        {
            // The box shrinks with depth: at y -30 the factor is 0.7, giving a scale of 1.75 ×
            // 2.45 × 1.75.
            gameObject.transform.localScale = new Vector3(2.5f, 3.5f, 2.5f) * (1.0f + transform.position.y / 100.0f);
            // The splash flag limits the sound and hit effect to one. Below -40, the decay flag
            // keeps Decay from starting twice.
            if (!splash && transform.position.y < -30)
            {
                splash = true;
                s_Splash.PlaySound(0, false);
                GameObject hitObj = ObjectPool.instance.GetObjectForType("BalloonHit", false);
                hitObj.GetComponent<BallHitScript>().graphics.material.color = Color.white;
                hitObj.transform.position = transform.position;
            }
            else if (transform.position.y < -40 && !decay)
            {
                StartCoroutine(Decay());
            }
        }

        if (!GetComponent<Rigidbody>().IsSleeping())
        {
            float speed = GetComponent<Rigidbody>().velocity.magnitude;

            if (!playerManager)
            {
                playerManager = GameManager.gameManager;
            }
            for (int i = 0; i < playerManager.Characters.Count; i++)
			{
                if (playerManager.Characters[i] && !playerManager.Characters[i].ragdoll)
				{
                    Vector3 v = playerManager.Characters[i].transform.position - transform.position;
                    // Within squared distance 30 (about 5.5 units), a character whose position
                    // lies inside this box's bounds gets insideObject set to the box.
                    if (v.sqrMagnitude < 30)
					{
                        if (GetComponent<Collider>().bounds.Contains(playerManager.Characters[i].transform.position))
						{
                            playerManager.Characters[i].insideObject = gameObject;
						}
					}
				}
			}

            // The pushing flag means playerPush switches only when speed crosses 10. At exactly 10
            // neither branch runs, so the current state holds.
            if (speed > 10.0f && !pushing)
            {
                playerPush.SetActive(true);
                pushing = true;
            }
            else if(speed < 10.0f && pushing)
            {
                pushing = false;
                playerPush.SetActive(false);
            }

			if (pushing)
			{
				Vector3 v = GetComponent<Rigidbody>().velocity;
				v.y = 0;
                playerPush.transform.position = transform.position + v.normalized * 1.5f;
			}
        }
    }

    IEnumerator FallDown()
    {
        if (GetComponent<PushableObj>())
        {
            Destroy(GetComponent<PushableObj>());
        }
		// Ten steps 0.1 s apart add 0, 2, 4 … 18 of downward speed, 90 in total over about one
		// second.
		for (int i = 0; i < 10; i++)
		{
            GetComponent<Rigidbody>().velocity += new Vector3(0, -2 * i, 0);
            yield return new WaitForSeconds(0.1f);
		}
    }

    public void TakeDamage(Vector3 v) {
		TakeDamage(v, 1, true);
	}

	public void TakeDamage(Vector3 v, int damage, bool canExplode = true)
	{
        if ((bool)GameManager.gameManager.roundEnded)
            return;

        this.health -= damage;
		
		// Starting from 2, one point of damage cracks the box and a second breaks it. A hit of 3
		// goes from 2 to -1 and breaks the box without the crack stage.
		if (health == 1)
		{
			AlmostBreak(v);
			s_Crack.PlaySound(0, false);
		}

		if (health <= 0)
		{
			Breake(v, canExplode);
		}
	}

	void AlmostBreak(Vector3 v)
	{
        GameManager.gameManager.textmanager.SpawnSmallText(transform.position, LanguageManager.languageManager.l.g_boxBreak);
		

		// The loop bound is redrawn each pass. A picked child that already has a Rigidbody, or is
		// the Crate, is skipped, so the number of loose planks varies and can be below six.
		for (int i = 0; i < UnityEngine.Random.Range(6,8); i++)
		{
			GameObject tempObj = breakableObj.transform.GetChild(UnityEngine.Random.Range(0, breakableObj.transform.childCount)).gameObject;

			if (tempObj.GetComponent<Rigidbody>() == null && tempObj.name != "Crate")
			{
				
				tempObj.AddComponent<Rigidbody>();
				tempObj.AddComponent<BoxCollider>();

                Vector3 offDirection = (-v * UnityEngine.Random.Range(0, 0.1f) + new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)) * 2);
                offDirection.y = 0;
                tempObj.GetComponent<Rigidbody>().velocity = offDirection;
				tempObj.GetComponent<Rigidbody>().angularVelocity = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)) * 5.0f;

				// Detached planks are unparented, so they are tracked in offBox for DestroyBox to
				// remove.
				offBox.Add(tempObj.transform);
				tempObj.transform.parent = null;
			}
		}
	}

	void Breake(Vector3 v, bool canExplode)
	{
		if (!broken)
		{
			// Stopping by name works because Init starts ExplodeAfterTime by its string name.
			StopCoroutine("ExplodeAfterTime");

            if (GetComponent<PushableObj>())
            {
                Destroy(GetComponent<PushableObj>());
            }

			broken = true;
            s_Break.PlaySound(0, false);
            StartCoroutine(Decay());
            GetComponent<BoxCollider>().enabled = false;
			GetComponent<Rigidbody>().useGravity = false;
			GetComponent<Rigidbody>().velocity = Vector3.zero;
            playerPush.SetActive(false);

            transform.FindChild("BoxCollider").gameObject.SetActive(false);

			if ( canExplode && exploiting)
			{
				StartCoroutine(ExploteBox());
			}
			// The remaining planks stay children of breakableObj, so they are destroyed with the
			// box. Their sideways scatter uses 0.2 instead of AlmostBreak's 2.
			foreach (Transform child in breakableObj.transform)
			{

				if (child.GetComponent<Rigidbody>() == null)
				{
					child.gameObject.AddComponent<Rigidbody>();
					child.gameObject.AddComponent<BoxCollider>();

                    Vector3 offDirection = (-v * UnityEngine.Random.Range(0, 0.1f) + new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)) * 0.2f);
                    offDirection.y = 0;

                    child.GetComponent<Rigidbody>().velocity = offDirection;
					child.GetComponent<Rigidbody>().angularVelocity = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)) * 5.0f;
					if (exploiting)
					{
						child.GetComponent<Rigidbody>().AddExplosionForce(1000, transform.position, 100);
					}
				}
			}
		}
	}
	IEnumerator ExploteBox()
	{
		CameraScript.cameraScript.StartShake(0f, 4f);
		GameObject sound = (GameObject)Instantiate(s_Explosion, transform.position, transform.rotation);

		// Other boxes within squared distance 200 (about 14 units) are pushed away from this one
		// along the line between them.
		for (int i = 0; i < boxes.Count; i++)
		{
			if (boxes[i] && boxes[i] != this)
			{
				if ((boxes[i].transform.position - transform.position).sqrMagnitude < 200)
				{
					boxes[i].Push(transform.position, (boxes[i].transform.position - transform.position).normalized);
				}
			}
		}
        if (GameManager.gameManager.challengeManager.currentChallenge)
        { 
			GameManager.gameManager.challengeManager.currentChallenge.B_BoxExplote(transform.position);
		}
		explodeCollider.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        explodeCollider.SetActive(false);
    }

	public void StopExploteAfterTime()
	{
		// Restores the colour, cancels the countdown and stops the shake that the countdown
		// started.
		boxMaterial.color = Color.white;
		StopCoroutine("ExplodeAfterTime");
		iTween.Stop(breakableObj);
	}

	/// <summary>
	/// The countdown of an explosive box runs 5.5 s idle, then a 1 s shake with five 0.1 s on/off
	/// decal flashes. After about 6.5 s in all, 3 damage breaks the box.
	/// </summary>
	IEnumerator ExplodeAfterTime()
	{
		yield return new WaitForSeconds(5.5f);
		iTween.ShakeScale(breakableObj, iTween.Hash("amount", new Vector3(0.3f, 0.3f, 0.3f), "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.spring));
		boxMaterial.SetTexture("_DecalTex", whiteDecal);
		for (int i = 0; i < 5; i++)
		{
			boxMaterial.SetFloat("_DecalAmount", 0.5f);
			yield return new WaitForSeconds(0.1f);
			boxMaterial.SetFloat("_DecalAmount", 0.0f);
			yield return new WaitForSeconds(0.1f);
			// At the third flash, about 0.5 s before the blast, characters within squared distance
			// 200 are told to dodge away.
			if (i == 2)
			{
				for (int u = 0; u < GameManager.gameManager.Characters.Count; u++)
				{
                    PlayerMove target = GameManager.gameManager.Characters[u];
                    if(target != null)
                     { 
						Vector3 direction = target.transform.position - transform.position;
						
						float dist = direction.sqrMagnitude;
                        if (dist < 200)
                         { 
							target.AIscript.DodgeDirection(direction);
						}
                    }
                }
			}
		}
		
		if (!broken)
		{
			TakeDamage(Vector3.zero, 3, true);
		}
	}


	void OnCollisionEnter(Collision collision)
	{
        if (collision.gameObject.tag == "Challenge")
		{
			// Damage equal to current health brings it to zero, so the box breaks in one hit.
			TakeDamage((collision.gameObject.transform.position - transform.position).normalized, health, true);
			StartCoroutine(Decay());
		}
    }

    public void DestroyBox()
    {
        for (int i = 0; i < offBox.Count; i++)
        {
            Destroy(offBox[i].gameObject);
        }
        boxes.Remove(this);
        Destroy(gameObject);
    }

    IEnumerator Decay()
	{
        // This is set first so that FixedUpdate does not start another Decay and ResetBox no
        // longer acts.
        decay = true;
        breakableObj.transform.FindChild("Crate").GetComponent<Renderer>().enabled = false;

        // The shader is swapped by name so the material's alpha can fade. The shadow's starting
        // alpha is read to scale its own fade.
        boxMaterial.shader = Shader.Find("Priritix/AlphaVertexLitZ");
		GameObject dustCloud = ObjectPool.instance.GetObjectForType("CrateSmoke", false);
		dustCloud.transform.position = transform.position;
		dustCloud.transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);
		float shadowAlpha = shadow.material.GetColor("_TintColor").a;
		Color fadeColor = Color.white;

		// The fade runs over about one second of frame time. For example, at t 0.25 the box alpha
		// is 0.75 and the shadow's is 0.75 times its start value.
		for (float t = 0f; t < 1f; t += Time.deltaTime)
		{
			float a = Mathf.Clamp01(1f - t / 1f);
			fadeColor.a = a;
			boxMaterial.color = fadeColor;
			fadeColor.a = a * shadowAlpha;
			shadow.material.SetColor("_TintColor", fadeColor);
			yield return null;
		}
		yield return new WaitForSeconds(0.2f);
        DestroyBox();
    }

	public void Push(Vector3 pos, Vector3 direction, float power = 1)
	{
		direction.y = 0;
		s_Slide.PlaySound(0,false);
		RaycastHit hit;
		// With a ray hit and full power, the 250 impulse lands at the hit point and dust spawns
		// facing against the push. Otherwise the impulse is applied at pos, raised to the box's
		// height.
		if (Physics.Raycast(pos, direction, out hit) && power == 1)
		{
			GetComponent<Rigidbody>().AddForceAtPosition(direction * 250.0f, hit.point, ForceMode.Impulse);

			GameObject pushDust = ObjectPool.instance.GetObjectForType("CratePushSmoke", false);
			pushDust.transform.position = transform.position;
			pushDust.transform.forward = -direction;
		}
		else
		{
			GetComponent<Rigidbody>().AddForceAtPosition(direction * 250.0f, new Vector3(pos.x, transform.position.y, pos.z), ForceMode.Impulse);
		}
		// A second central impulse follows: at power 1, a normal box gets 800 and an explosive one
		// 400, on top of the 250.
		if (exploiting)
		{
			GetComponent<Rigidbody>().AddForce(direction * 400.0f * power, ForceMode.Impulse);
		}
		else
		{
			GetComponent<Rigidbody>().AddForce(direction * 800.0f * power, ForceMode.Impulse);
		}

	}
}
