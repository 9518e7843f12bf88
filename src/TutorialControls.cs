/*
 * Spawns a controller diagram chosen by the game's controller type and parents it under this
 * object. It then shows one helper (stick, trigger or bumper) with one of its two sub-parts lit,
 * plus a caption. Instantiate runs only once, from Start or from the first UpdateTutorialControls
 * call, whichever comes first, so callers may update before Start has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialControls : MonoBehaviour 
{
    /// <summary>
    /// These values choose which helper UpdateTutorialControls shows; None hides all three helpers.
    /// </summary>
    public enum ControllerType { None = 0, LStick, RStick, LTrigger, RTrigger, LBumper, RBumper}

    /// <summary>
    /// Indexed by the integer value of GameManager.gameManager.controllerType, so each controller
    /// type needs a prefab at that position or the lookup throws.
    /// </summary>
    public List<GameObject> controllerPrefabs = new List<GameObject>();
    public GameObject helperStick;
    public GameObject helperTrigger;
    public GameObject helperBumper;
    public tk2dTextMesh helperObjText;

    /// <summary>
    /// Layer applied to the whole spawned hierarchy; -1 keeps the prefab's own layers.
    /// </summary>
    public int SetNewLayer = -1;
    /// <summary>
    /// Prevents a second diagram from being spawned when both Start and UpdateTutorialControls call
    /// Instantiate.
    /// </summary>
    private bool instantiated = false;

	void Start () 
	{
        Instantiate();
	}

    public void Instantiate()
    {
        if (instantiated)
            return;

        instantiated = true;

        GameObject temp = Instantiate(controllerPrefabs[(int)GameManager.gameManager.controllerType], Vector3.zero, Quaternion.identity) as GameObject;
        Transform tTransform = temp.transform;
        // Parent the object first, then reset local position, rotation and scale, so the diagram
        // sits exactly on this object wherever it was spawned.
        tTransform.parent = transform;
        tTransform.localPosition = Vector3.zero;
        tTransform.localEulerAngles = Vector3.zero;
        tTransform.localScale = Vector3.one;

        // Every prefab must have the stick, trigger and bumper helpers as its first three
        // children, in that order; these replace any helpers assigned in the Inspector.
        helperStick = tTransform.GetChild(0).gameObject;
        helperTrigger = tTransform.GetChild(1).gameObject;
        helperBumper = tTransform.GetChild(2).gameObject;

        if (SetNewLayer != -1)
        {
            SetLayerRecursively(temp, SetNewLayer);
        }
    }

    /// <summary>
    /// Depth-first: sets this object's layer, then recurses into each child's subtree.
    /// </summary>
    private void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    public void UpdateTutorialControls(string text, ControllerType helperType)
    {
        // Calling this here lets updates work even before Start has run.
        Instantiate();

        // None hides every helper and both stick sub-parts; the trigger and bumper sub-parts keep
        // their state, hidden with their parents.
        if(helperType == ControllerType.None)
        {
            helperTrigger.SetActive(false);
            helperBumper.SetActive(false);
            helperStick.SetActive(false);

            // Stick sub-parts live at child 0, child 1, then children 0 and 1, while triggers and
            // bumpers use child 0, child 0; changing a prefab's hierarchy breaks these paths.
            helperStick.transform.GetChild(0).GetChild(1).GetChild(0).gameObject.SetActive(false);
            helperStick.transform.GetChild(0).GetChild(1).GetChild(1).gameObject.SetActive(false);
        }
        else if(helperType == ControllerType.LStick)
        {
            helperTrigger.SetActive(false);
            helperBumper.SetActive(false);
            helperStick.SetActive(true);

            // Left variants (LStick, LTrigger, LBumper) enable sub-part 0 and right variants
            // enable sub-part 1, and each disables the other sub-part.
            helperStick.transform.GetChild(0).GetChild(1).GetChild(0).gameObject.SetActive(true);
            helperStick.transform.GetChild(0).GetChild(1).GetChild(1).gameObject.SetActive(false);
        }
        else if(helperType == ControllerType.RStick)
        {
            helperTrigger.SetActive(false);
            helperBumper.SetActive(false);
            helperStick.SetActive(true);

            helperStick.transform.GetChild(0).GetChild(1).GetChild(0).gameObject.SetActive(false);
            helperStick.transform.GetChild(0).GetChild(1).GetChild(1).gameObject.SetActive(true);
        }
        else if(helperType == ControllerType.LTrigger)
        {
            helperTrigger.SetActive(true);
            helperBumper.SetActive(false);
            helperStick.SetActive(false);

            helperTrigger.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(true);
            helperTrigger.transform.GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive(false);
        }
        else if(helperType == ControllerType.RTrigger)
        {
            helperTrigger.SetActive(true);
            helperBumper.SetActive(false);
            helperStick.SetActive(false);

            helperTrigger.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(false);
            helperTrigger.transform.GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive(true);
        }
        else if(helperType == ControllerType.LBumper)
        {
            helperTrigger.SetActive(false);
            helperBumper.SetActive(true);
            helperStick.SetActive(false);

            helperBumper.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(true);
            helperBumper.transform.GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive(false);
        }
        else if(helperType == ControllerType.RBumper)
        {
            helperTrigger.SetActive(false);
            helperBumper.SetActive(true);
            helperStick.SetActive(false);

            helperBumper.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(false);
            helperBumper.transform.GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive(true);
        }

        // The caption is set for every helper type, including None.
        helperObjText.text = text;
    }
}
