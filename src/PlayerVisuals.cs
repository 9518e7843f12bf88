/*
 * Builds and maintains a character's look on a skinned body: a character definition chooses
 * blend-shape weights, a body texture, head pieces, glasses, accessories and size. UpdateColor is
 * the main path. It runs Instantiate once, which fills the child-name transform lookup and makes a
 * per-player material. It then rebuilds the head through UpdateHead and AddAccessory and pushes
 * the shared playerMaterial to the body and head renderers. Later decal, alpha, shader, outline
 * and render calls all act on that material and on the activeRenders and currentAccessory lists
 * that UpdateHead refills. With isCustomAnimator set, most of this is skipped and the material
 * goes to CustomAnimator instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PlayerVisuals : MonoBehaviour {

	/// <summary>
	/// When true, the clothing, head, swimsuit and head-tilt logic is skipped, and the material and
	/// decals go through CustomAnimator.
	/// </summary>
	public bool isCustomAnimator;
	private CustomAnimator customAnimator;

	// Colors.
	public Color playerColor;

	public Renderer body;
	public GameObject glasses;
	public PlayerPublic.Character character;
	public Texture2D playerTexture;
	public Material playerMaterial;
	// Render heads.
	public GameObject headObj;
	public GameObject headRef;

	public GameObject head;
	public GameObject face;
	public GameObject hair;

	public SkinnedMeshRenderer skinnedBody;

	/// <summary>
	/// Holds the renderers of the current face, head, hair and extra head pieces. UpdateHead
	/// rebuilds this list, and playerMaterial is assigned to it afterwards.
	/// </summary>
	public List<Renderer> activeRenders = new List<Renderer>();

	/// <summary>
	/// Outline width for the outlined shader; -1 means no outline is applied.
	/// </summary>
	public float orthographic = -1f;
	/// <summary>
	/// Accessories tracked for recolouring, decals, rendering and destruction. Non-face ones are
	/// also listed separately so ForceDeactivateNonFaceAccessory can remove them.
	/// </summary>
	public List<PlayerAccessory> currentAccessory = new List<PlayerAccessory>();
	public List<GameObject> currentNoneFaceAccesory = new List<GameObject>();
	/// <summary>
	/// Child transforms keyed by name, filled once by FindDictionary. AddAccessory and the oil
	/// footprint code look bone names up here.
	/// </summary>
	public Dictionary<string, Transform> transformDictionary = new Dictionary<string, Transform>();

	/// <summary>
	/// A 1-based index into the character list for a look applied in Start, where 0 means none.
	/// Example: 3 selects characters[2].
	/// </summary>
	[SerializeField]
	private int forceHeadIndex;
	/// <summary>
	/// Also 1-based: 0 becomes team -1, which picks the character's unique clothes instead of team
	/// clothes.
	/// </summary>
	[SerializeField]
	private int forceTeamIndex;
	public bool forceSwimsuit;
	public bool forceRemoveNoneFaceAccessory;

	private bool instantiated;

	public bool randomHead;



	// Use this for initialization
	void Awake () {
		// Returns at once while no character is assigned; UpdateColor calls it again once one is.
		UpdateSize();
	}

	void Start () {
		// Runs first so the transform lookup and material exist before any forced look is applied.
		Instantiate();
		if (!isCustomAnimator) {
			if (forceHeadIndex > 0) {
				UpdateColor(PlayerPublic.playerPublic.characters[forceHeadIndex-1], forceTeamIndex-1);

				// This is ONLY if randomHead is on (main menu).
				if (randomHead) {
					// Random.Range with ints excludes the upper bound, so this picks one of
					// characters[0] to characters[9]. Because addAccessory is false, only its
					// glasses are added. The loop then hands playerMaterial to the new head
					// renderers.
					UpdateHead(PlayerPublic.playerPublic.characters[UnityEngine.Random.Range(0, 10)], false, forceSwimsuit);
					for (int i = 0; i < activeRenders.Count; i++) {
						UpateCharacter(activeRenders[i].gameObject, playerMaterial);
					}
				}

				if (forceSwimsuit) {
					SetSwimSuit(true, forceTeamIndex-1);
				}
				if (forceRemoveNoneFaceAccessory) {
					ForceDeactivateNonFaceAccessory();
				}

				// Uses the forced character's expression even when randomHead replaced the head
				// pieces.
				ForceExpression(PlayerPublic.playerPublic.characters[forceHeadIndex-1].standardExpression);
			}
		}
	}

	public void HighFiveSound() {
		EnvironmentSounds.sounds.HighFivePlay();
	}

	/// <summary>
	/// Guarded by instantiated because FindDictionary uses Dictionary.Add, which throws on a key
	/// already present. The object is switched on for the duration because GetComponentsInChildren
	/// skips inactive objects by default; its prior state is restored afterwards.
	/// </summary>
	public void Instantiate () {
		if (instantiated) return;
		bool active = gameObject.activeSelf;
		gameObject.SetActive(true);
		FindDictionary();

		SetPlayerMaterial();
		gameObject.SetActive(active);
		instantiated = true;
	}

	public int ForceHead {
		get { return forceHeadIndex; }
		set { forceHeadIndex = value; }
	}

	public int ForceTeam {
		get { return forceTeamIndex; }
		set { forceTeamIndex = value; }
	}

	void FindDictionary () {
		if (isCustomAnimator)
			return;

		if (headObj == null) {
			Debug.LogWarning("PlayerVisual does not have headobj " + gameObject.name);
			return;
		}

		// The first entry is this object's own transform, hence the loop from 1. Two children with
		// the same name make Add throw.
		Transform[] transforms = GetComponentsInChildren<Transform>();

		// Don't add ourselves.
		for (int i = 1; i < transforms.Length; i++) {
			transformDictionary.Add(transforms[i].name, transforms[i]);
		}
	}

	void Update () {
		// This was part of a script to handle the head turning when falling backwards or forwards.
		if (!isCustomAnimator && skinnedBody) {
			// Example with parent angles z=350, x=340, y=10. Since z is over 180, 10 is added to
			// both tilts, giving 20 and 20. Since x lies between 180 and 355, back is scaled by
			// Clamp((340-355)*-0.4, 1, 3.5)=3.5, giving 70. Since y is under 180, xDelta is 20, so
			// back becomes 50 and forward 40. Shapes 1 and 2 then move toward 30 and 24.
			float headTiltBack = 10;
			float headTiltForward = 10;
			if (headObj.transform.parent.localEulerAngles.z > 180) {
				headTiltBack+= 360 - headObj.transform.parent.localEulerAngles.z;
				headTiltForward+= 360 - headObj.transform.parent.localEulerAngles.z;
			}
			if (headObj.transform.parent.localEulerAngles.x > 180) {
				if (headObj.transform.parent.localEulerAngles.x < 355) {
					headTiltBack*= Mathf.Clamp((headObj.transform.parent.localEulerAngles.x - 355) * -0.4f, 1f, 3.5f);
				}
			}
			else if (headObj.transform.parent.localEulerAngles.x < 180) {
				if (headObj.transform.parent.localEulerAngles.x > 5) {
					headTiltForward*= Mathf.Clamp((headObj.transform.parent.localEulerAngles.x - 5) * 0.4f, 1f, 3.5f);
				}
			}

			float xDelta = 0;
			if (headObj.transform.parent.localEulerAngles.y < 180) {
				xDelta = headObj.transform.parent.localEulerAngles.y * 2f;
				headTiltBack -= xDelta;
				headTiltForward += xDelta;
			}
			else {
				xDelta = (360 - headObj.transform.parent.localEulerAngles.y) * 2f;
				headTiltForward -= xDelta;
				headTiltBack += xDelta;
			}
			// A Lerp factor of 0.5 each frame moves halfway to the target, smoothing the change
			// instead of snapping.
			skinnedBody.SetBlendShapeWeight(1, Mathf.Lerp(skinnedBody.GetBlendShapeWeight(1), headTiltBack * 0.6f, 0.5f));
			skinnedBody.SetBlendShapeWeight(2, Mathf.Lerp(skinnedBody.GetBlendShapeWeight(2), headTiltForward * 0.6f, 0.5f));
		}
	}

	void SetPlayerMaterial () {
		// Outside play mode no material is created.
		if (!Application.isPlaying)
			return;

		// The material is built only once. Later calls keep the existing one, so textures and
		// decals already set on it survive.
		if (playerMaterial == null) {
			playerMaterial = new Material(body.GetComponent<Renderer>().material);
			if (isCustomAnimator) {
				customAnimator = GetComponent<CustomAnimator>();
				customAnimator.UpdateMaterial(playerMaterial);
			}
		}
	}

	/// <summary>
	/// A team of -1 chooses uniqueClothes; any other value indexes teamClothes and must be in
	/// range. Custom-animator players only get Instantiate.
	/// </summary>
	public void UpdateColor (PlayerPublic.Character c, int team = -1, bool addAccessory = true) {
		if (isCustomAnimator) {
			Instantiate();
			return;
		}
		character = c;
		UpdateColor(c, team == -1 ? c.uniqueClothes : c.teamClothes[team], addAccessory);
	}

	/// <summary>
	/// Base uniform scale, captured once from the transform; -1 means not yet captured.
	/// </summary>
	private float sizeValue = -1;

	public void ForceSizeValue(float newValue) {
		sizeValue = newValue;
	}

	/// <summary>
	/// Multiplies the captured base rather than the current scale, so repeated calls do not
	/// compound. Example: a base of 1 and character.size of 1.2 give 1.2 on every call.
	/// </summary>
	public void UpdateSize () {
		if (character == null) return;
		if (sizeValue == -1)
			sizeValue = transform.localScale.x;
		if (character != null)
			transform.localScale = new Vector3(sizeValue, sizeValue, sizeValue) * character.size;
	}

	/// <summary>
	/// When on, the body uses the character's team or unique nude texture with the swimsuit flag,
	/// so removeOnSwinsuit accessories are dropped. When off, the clothing texture is reapplied
	/// through the team overload.
	/// </summary>
	public void SetSwimSuit (bool set, int team = -1) {
		if (isCustomAnimator)
			return;
		SetSwimSuitBlendWeight(set);
		if (set) {
			UpdateColor(character, team != -1 ? character.teamNude[team] : character.uniqueNude, true, true);
		}
		else {
			UpdateColor(character, team != -1 ? team : -1, true);
		}
	}

	private void SetSwimSuitBlendWeight (bool set) {
		if (isCustomAnimator)
			return;
		// Blend shape 8 is driven fully on for the suit while shape 7 is zeroed; turning the suit
		// off restores shape 7 to the character's shortShorts weight.
		body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(8, set ? 100 : 0);
		// Don't have shortsShorts + swimsuit.
		body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(7, set ? 0 : character.shortShorts);
	}

	/// <summary>
	/// Order matters here. Instantiate must precede any material use, and UpdateHead must rebuild
	/// activeRenders before playerMaterial is assigned to them. UpdateSize runs last, once
	/// character is set.
	/// </summary>
	public void UpdateColor (PlayerPublic.Character c, Texture2D forceTexture, bool addAccessory = true, bool swimSuit = false) {
		if (isCustomAnimator) {
			Instantiate();
			return;
		}
		character = c;
		Instantiate();
		playerTexture = forceTexture;

		// Each index is a body-mesh blend shape, set from the matching character field.
		body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, c.womanBody);
		body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(3, c.bodyMass);
		body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(5, c.armMass);
		body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(6, c.legMass);
		body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(7, c.shortShorts);
		body.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(9, c.mutant);
		SetSwimSuitBlendWeight(swimSuit);

		UpdateHead(c, addAccessory, swimSuit);
		UpdateMaterial(forceTexture);


		UpateCharacter(body.gameObject, playerMaterial);
		for (int i = 0; i < activeRenders.Count; i++) {
			UpateCharacter(activeRenders[i].gameObject, playerMaterial);
		}

		UpdateSize();
	}

	/// <summary>
	/// Sets the tint to white with the given alpha, replacing any previous _Color. The same colour
	/// is passed to every tracked accessory.
	/// </summary>
	public void UpdateAlpha (float alpha) {
		Color a = Color.white;
		a.a = alpha;
		playerMaterial.SetColor("_Color", a);
		for (int i = 0; i < currentAccessory.Count; i++) {
			currentAccessory[i].SetColor(a);
		}
	}

	public void UpdateShader (string newShader) {
		if (playerMaterial == null) {
			playerMaterial = new Material(body.GetComponent<Renderer>().material);
		}
		// Shader.Find looks the shader up by name; the accessories then receive the same shader.
		playerMaterial.shader = Shader.Find(newShader);
		if (isCustomAnimator)
			customAnimator.UpdateBandShader(newShader);
		for (int i = 0; i < currentAccessory.Count; i++) {
			currentAccessory[i].SetShader(playerMaterial.shader);
		}
	}

	public void RemoveAccesory () {
		// Destroy old accessory.
		for (int i = 0; i < currentAccessory.Count; i++) {
			// Unity's null check skips entries whose objects were already destroyed.
			if (currentAccessory[i])
				Destroy(currentAccessory[i].gameObject);
		}
		currentAccessory = new List<PlayerAccessory>();
		currentNoneFaceAccesory = new List<GameObject>();
	}
	
	/// <summary>
	/// Tears down the previous face, head, hair, extra renderers and all tracked accessories, then
	/// instantiates new pieces from the character's prefab names. Each piece is parented to headObj
	/// with an identity local transform so it follows the head. An empty name skips that piece, and
	/// glasses of -1 means none.
	/// </summary>
	public void UpdateHead (PlayerPublic.Character c, bool addAccessory, bool swimSuit) {
		// Custom-animator characters keep their own head, so nothing is torn down.
		if (c.customAnimator) return;
		// Destroy old head.
		for (int i = 0; i < activeRenders.Count; i++) {
			if (activeRenders[i])
			Destroy(activeRenders[i].gameObject);
		}
		activeRenders = new List<Renderer>();
		
		// Destroy old accessory.
		for (int i = 0; i < currentAccessory.Count; i++) {
			if (currentAccessory[i])
			Destroy(currentAccessory[i].gameObject);
		}
		currentAccessory = new List<PlayerAccessory>();
		currentNoneFaceAccesory = new List<GameObject>();
		glasses = null;
		
		face = null;
		head = null;
		hair = null;
		
		// Get new face.
		if (c.face != string.Empty) {
			face = Instantiate(PlayerPublic.playerPublic.GetHeadVisualPrefab(c.face), headObj.transform.position, headObj.transform.rotation) as GameObject;
			face.transform.parent = headObj.transform;
			face.transform.localRotation = Quaternion.identity;
			face.transform.localPosition = Vector3.zero;
			face.transform.localScale = Vector3.one;
		}
		
		// Create new head.
		if (c.head != string.Empty) {
			head = Instantiate(PlayerPublic.playerPublic.GetHeadVisualPrefab(c.head), headObj.transform.position, headObj.transform.rotation) as GameObject;
			head.transform.parent = headObj.transform;
			head.transform.localRotation = Quaternion.identity;
			head.transform.localPosition = Vector3.zero;
			head.transform.localScale = Vector3.one;
			// Head and hair prefabs receive a back-reference to this component through PlayerFace.
			head.GetComponent<PlayerFace>().InstantiatePlayerFace(this);
		}
		
		// Get new hair.
		if (c.hair != string.Empty) {
			hair = Instantiate(PlayerPublic.playerPublic.GetHeadVisualPrefab(c.hair), headObj.transform.position, headObj.transform.rotation) as GameObject;
			hair.transform.parent = headObj.transform;
			hair.transform.localRotation = Quaternion.identity;
			hair.transform.localPosition = Vector3.zero;
			hair.transform.localScale = Vector3.one;
			hair.GetComponent<PlayerFace>().InstantiatePlayerFace(this);
		}
		
		if (c.glasses != -1) {
			// Glasses are added without the swimsuit flag, so they survive swimsuit mode.
			glasses = AddAccessory(c.glasses, true, false);
		}
		
		if (addAccessory) {
			// Get new paraphenilia.
			for (int i = 0; i < c.accessories.Count; i++) {
				// Passing swimSuit drops any accessory marked removeOnSwinsuit.
				AddAccessory(c.accessories[i], true, swimSuit);
			}
		}
		
		// Add additional rednders (upper body for instance).
		for (int i = 0; i < c.additionalRenders.Count; i++) {
			if (c.additionalRenders[i] != string.Empty) {
				GameObject head = Instantiate(PlayerPublic.playerPublic.GetHeadVisualPrefab(c.additionalRenders[i]), headObj.transform.position, headObj.transform.rotation) as GameObject;
				head.transform.parent = headObj.transform;
				head.transform.localRotation = Quaternion.identity;
				head.transform.localPosition = Vector3.zero;
				head.transform.localScale = Vector3.one;
				
				activeRenders.Add(head.GetComponent<Renderer>());
			}
		}
		
		activeRenders.Add(face.GetComponent<Renderer>());
		activeRenders.Add(head.GetComponent<Renderer>());
		if (hair)
		activeRenders.Add(hair.GetComponent<Renderer>());

		// BaseAnimator needs the new head and face objects to drive expressions.
		if (GetComponent<BaseAnimator>())
			GetComponent<BaseAnimator>().SetHeadAndFace(head, face);
		
		for (int i = 0; i < activeRenders.Count; i++) {
			activeRenders[i].enabled = true;
		}

	}

	/// <summary>
	/// Instantiates accessoryList[accessoryIndex] and returns it, or returns null when it is
	/// removed for swimsuit mode. With addToList false, the caller owns the object: later
	/// UpdateHead calls do not recolour, decal or destroy it.
	/// </summary>
	public GameObject AddAccessory (int accessoryIndex, bool addToList = true, bool removeNoneSwimsuit = false) {
		GameObject newAccessory = Instantiate(PlayerPublic.playerPublic.accessoryList[accessoryIndex], Vector3.zero, Quaternion.identity) as GameObject;
		
		PlayerAccessory accessoryScript = newAccessory.GetComponent<PlayerAccessory>();
		if (removeNoneSwimsuit && accessoryScript.removeOnSwinsuit) {
			Destroy(newAccessory);
			return null;
		}
		
		// Figure out where to put based off the name.
		if (accessoryScript.parentName != string.Empty) {
			// Throws KeyNotFoundException when the name is not a child of this object, so
			// Instantiate must have filled the dictionary first.
			newAccessory.transform.parent = transformDictionary[accessoryScript.parentName];
			newAccessory.transform.localPosition = accessoryScript.positionOffset;
			newAccessory.transform.localEulerAngles = accessoryScript.rotationOffset;
			newAccessory.transform.localScale = accessoryScript.localScale;
		}
		else {
			// Without a parent name, the accessory is only placed at the player's position and is
			// not parented.
			newAccessory.transform.position = transform.position;
		}
		
		if (accessoryScript.getPlayerTexture) {
			// Shares playerMaterial, so body decal, alpha and shader changes reach this accessory
			// too.
			accessoryScript.accessoryRender.material = playerMaterial;
		}
		
		if (accessoryScript.noneFacialAccessory) {
			currentNoneFaceAccesory.Add(newAccessory);
		}

		if (character != null && accessoryScript.useYheadPos) {
			accessoryScript.SetToYHeadPos(character.yHeadWearOffset);
		}
		
		if (addToList) {
			currentAccessory.Add(accessoryScript);
		}
		return newAccessory;
	}
	
	/// <summary>
	/// Applies to the player material and, for custom animators, to the band material; accessories
	/// are included only when withAccessory is set.
	/// </summary>
	public void SetDecal (Texture2D decalTexture, float alpha, bool withAccessory = false) {
		if (!playerMaterial) {
			SetPlayerMaterial();
		}
		playerMaterial.SetTexture("_DecalTex", decalTexture);
		playerMaterial.SetFloat("_DecalAmount", alpha);
		if (isCustomAnimator) {
			customAnimator.bandMaterial.SetTexture("_DecalTex", decalTexture);
			customAnimator.bandMaterial.SetFloat("_DecalAmount", alpha);
		}
		if (withAccessory) {
			for (int i = 0; i < currentAccessory.Count; i++) {
				currentAccessory[i].SetDecalTexture(decalTexture);
				currentAccessory[i].SetDecalAlpha(alpha);
			}
		}
	}

	/// <summary>
	/// Each call first stops any fades and clears decals on the player, band and accessories, so an
	/// empty name just clears. Otherwise the texture is looked up by name in decalTextures, where
	/// the last match wins. An unknown name leaves the decal cleared.
	/// </summary>
	public void SetDecal (string decal, float alpha, float despawnTime = -1, bool withAccessory = false, float despawnWait = 0) {
		if (!playerMaterial) {
			SetPlayerMaterial();
		}

		Texture2D tex = null;
		// Stopping by name works because FadeDecalOut is also started by name below.
		StopCoroutine("FadeDecalOut");
		StopCoroutine("FadeDecalIn");
		playerMaterial.SetTexture("_DecalTex", null);
		if (isCustomAnimator)
			customAnimator.bandMaterial.SetTexture("_DecalTex", null);
		for (int i = 0; i < currentAccessory.Count; i++) {
			if (currentAccessory[i]) {
				currentAccessory[i].SetDecalTexture(null);
				currentAccessory[i].SetDecalAlpha(0);
			} else {
				Debug.LogWarning("Error here with " + i + " for character " + name + " " + Time.time);
			}
		}

		if (decal == string.Empty) {
			return;
		}

		if (playerMaterial) {
			for (int i = 0; i < PlayerPublic.playerPublic.decalTextures.Count; i++) {
				if (PlayerPublic.playerPublic.decalTextures[i].name == decal) {
					tex = PlayerPublic.playerPublic.decalTextures[i];
				}
			}
		}

		if (!tex) return;

		SetDecal(tex, alpha, withAccessory);

        if (despawnTime > 0) {
			// The arguments are packed into a Vector3: x is the fade duration, y is 1 when
			// accessories fade too, and z is the delay before fading starts.
			StartCoroutine("FadeDecalOut", new Vector3(despawnTime, withAccessory ? 1 : 0, despawnWait));
        }
	}

	/// <summary>
	/// Example with a starting _DecalAmount of 0.8 and a duration of 2: at f=1, alpha is 0.5, so
	/// the player material gets 0.4 while the band and accessories get the raw 0.5. After the loop
	/// the decal texture is removed.
	/// </summary>
	IEnumerator FadeDecalOut (Vector3 despawnTime) {
		yield return new WaitForSeconds(despawnTime.z);
		float f = 0;
		
		float startAlpha = playerMaterial.GetFloat("_DecalAmount");
		while (f < despawnTime.x) {
			float alpha = Mathf.Clamp01(1 - f / despawnTime.x);
			playerMaterial.SetFloat("_DecalAmount", alpha * startAlpha);
			if (isCustomAnimator)
				customAnimator.bandMaterial.SetFloat("_DecalAmount", alpha);
			if (despawnTime.y == 1) {
				for (int i = 0; i < currentAccessory.Count; i++) {
					currentAccessory[i].SetDecalAlpha(alpha);
				}
			}
			// Waits one frame per step, and f advances by that frame's time.
			yield return 0;
			f += Time.deltaTime;
		}

		if (isCustomAnimator)
			customAnimator.bandMaterial.SetTexture("_DecalTex", null);
		playerMaterial.SetTexture("_DecalTex", null);
	}

	public void ForceDeactivateNonFaceAccessory () {
		for (int i = 0; i < currentNoneFaceAccesory.Count; i++) {
			// Removing each one from currentAccessory keeps the later accessory loops away from
			// the destroyed objects.
			currentAccessory.Remove(currentNoneFaceAccesory[i].GetComponent<PlayerAccessory>());
			Destroy(currentNoneFaceAccesory[i]);
		}
	}

	private void UpdateMaterial (Texture2D bodyTexture) {
		SetPlayerMaterial();

		playerMaterial.SetTexture("_MainTex", bodyTexture);

		// Reapplies the stored outline so a rebuilt look keeps it.
		UpdateOrthographic(orthographic);
	}

	public void UpdateOrthographic(float newOrthographic) {
		orthographic = newOrthographic;
		// A value of -1 leaves the current shader. Any other value switches to the outlined shader
		// and sets its width, also on the band material for custom animators.
		if (orthographic != -1f) {
			UpdateShader("Priritix/Diffuse Outlined O");
			playerMaterial.SetFloat("_Outline", orthographic);
			if (isCustomAnimator)
				customAnimator.bandMaterial.SetFloat("_Outline", orthographic);
		}
	}

    /// <summary>
    /// Sets _MainTex on every material of the object's renderer.
    /// </summary>
    private void UpateCharacter(GameObject player, Texture2D bodyTexture)
    {
        Material[] mats = player.GetComponent<Renderer>().materials;

		foreach (Material mat in mats) {
			mat.SetTexture("_MainTex", bodyTexture);
		}
    }

    /// <summary>
    /// Assigns the shared player material, so every renderer that receives it changes together.
    /// </summary>
    private void UpateCharacter(GameObject player, Material material)
    {
        player.GetComponent<Renderer>().material = material;
    }

    public void UpdateDecal(string decal)
    {
    }

	/// <summary>
	/// Only toggles renderers; the objects stay active.
	/// </summary>
	public void SetRender (bool enabled) {
		body.enabled = enabled;
		for (int i = 0; i < activeRenders.Count; i++) {
			activeRenders[i].enabled = enabled;
		}
		for (int i = 0; i < currentAccessory.Count; i++) {
			currentAccessory[i].SetRender(enabled);
		}
	}

	/// <summary>
	/// GetExpressionVector packs the head blend-shape index, head weight, face index and face
	/// weight into x, y, z and w. With a BaseAnimator, all 21 face shapes and 4 head shapes are
	/// zeroed first. Otherwise this object's own head and face are used and cleared only when
	/// forceReset is set.
	/// </summary>
	public void ForceExpression (BaseAnimator.FacialExpressions expression, bool forceReset = false) {
		
		Vector4 expressionVec = BaseAnimator.GetExpressionVector(expression);
		
		// Assumes that head and face are blend shape skinned mesh renerers.
		int headIndex = (int) expressionVec.x;
		float headValue = (float) expressionVec.y;
		int faceIndex = (int) expressionVec.z;
		float faceValue = (float) expressionVec.w;
		
		BaseAnimator mAnimator = GetComponent<BaseAnimator>();
		if (mAnimator != null) {
			for (int i = 0; i < 21; i++) {
				mAnimator.faceSkinned.SetBlendShapeWeight(i, 0);
			}
			for (int i = 0; i < 4; i++) {
				mAnimator.headSkinned.SetBlendShapeWeight(i, 0);
			}

			mAnimator.headSkinned.SetBlendShapeWeight(headIndex, headValue);
			mAnimator.faceSkinned.SetBlendShapeWeight(faceIndex, faceValue);
		}
		else {
			if (forceReset)
				ResetFace();
	
			head.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(headIndex, headValue);
			face.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(faceIndex, faceValue);
		}
	}

	public void ResetFace () {
		// Zeroes the same 21 face and 4 head shapes as ForceExpression; head and face must exist.
		SkinnedMeshRenderer headSkin = head.GetComponent<SkinnedMeshRenderer>();
		SkinnedMeshRenderer faceSkin = face.GetComponent<SkinnedMeshRenderer>();
		
		for (int i = 0; i < 21; i++) {
			faceSkin.SetBlendShapeWeight(i, 0);
		}
		for (int i = 0; i < 4; i++) {
			headSkin.SetBlendShapeWeight(i, 0);
		}
	}

	/// <summary>
	/// Accessories placed at the player without a parent are not in this hierarchy, so they are
	/// switched explicitly along with this component.
	/// </summary>
	void OnDisable() {
		for (int i = 0; i < currentAccessory.Count; i++) {
			if (currentAccessory[i])
				currentAccessory[i].gameObject.SetActive(false);
		}
	}
	
	void OnEnable () {
		for (int i = 0; i < currentAccessory.Count; i++) {
			currentAccessory[i].gameObject.SetActive(true);
		}
	}
}
