/*
 * Runs a scripted sequence of cutscene steps by moving a camera rig, handing props to characters,
 * setting animator parameters and starting timed coroutines. The camera object named crossfadeCam
 * copies a target's pose each frame in CamPan, and the shared cameraSetPosition flag gates that
 * copying as well as both zoom loops. Characters are looked up by index from the dialog manager:
 * indices 0 and 1 get "nextClipB" and "nextClipJ" triggers, and indices 2 to 5 get prop and action
 * animations. The ChangeChapterThreeCam methods step the rig animator's integer "pos" from 2 to 8,
 * and ChapterThree sets it to 1. The bus animation starts frozen at speed 0 and resumes when speed
 * is set back to 1.
 */
using UnityEngine;
using System.Collections;

public class DialogEvent : MonoBehaviour
{
    /// <summary>
    /// Every camera routine here moves this object, and it must carry a Camera component because
    /// its field of view is changed.
    /// </summary>
    public GameObject crossfadeCam;
    public GameObject jerome, bjorn;
    public GameObject stick;
    public GameObject chapterThreeCam, chapterThreeCharacterPos, chapterThreeCharacterPosOnce, chapterThreeBus;
    public GameObject beehive;
    public GameObject honeyBarrel;
    public GameObject beeStick;

    public GameObject beeStickPhysics;
    public GameObject beehiveDrop;
    public GameObject bees;
    public GameObject beehiveThrow;

    public SoundScript s_Bees, s_BeeHiveFall, s_Throw;

    /// <summary>
    /// Each of CamPan and the two zoom coroutines sets this to true when it starts, so an earlier
    /// SetCameraFollow(false) is undone as soon as a new one begins.
    /// </summary>
    public bool cameraSetPosition = true;

    /// <summary>
    /// Loops until timer seconds of accumulated deltaTime have passed. While the flag is false the
    /// loop keeps counting but skips the copy, so the full duration still elapses.
    /// </summary>
    IEnumerator CamPan(GameObject target, float timer)
    {
        cameraSetPosition = true;

        float endTime = 0;

        while(endTime < timer)
        {
            if(cameraSetPosition)
            {
                crossfadeCam.transform.position = target.transform.position;
                crossfadeCam.transform.rotation = target.transform.rotation;
            }

            // Waits one frame before adding deltaTime, so the first copy happens at once when the
            // coroutine starts.
            yield return 0;
            endTime += Time.deltaTime;
        }
    }

    public void SetCameraFollow(bool set)
    {
        cameraSetPosition = set;
    }

    public void GiveObject(GameObject character, GameObject giveObject)
    {
        // If the character's bone hierarchy differs from this path, Find returns null and the next
        // line throws.
        Transform targetBone = character.transform.Find("Human_Pelvis/Human_Spine1/Human_Spine2/Human_Spine3/Human_Chest/Human_RArm1/Human_RArm2/Human_RArmHand");

        giveObject.transform.position = targetBone.position;
        giveObject.transform.rotation = targetBone.rotation;
        // The pose is copied before parenting, so the object sits exactly on the hand bone and
        // then moves with it.
        giveObject.transform.parent = targetBone;
    }

    public void SlowZoomIn()
    {
        // Because it is started by name, each call adds another loop, and two running loops both
        // move the camera.
        StartCoroutine("ZoomInAnimation");
    }

    public void SlowZoomOut()
    {
        StartCoroutine("ZoomOutAnimation");
    }

    IEnumerator ZoomInAnimation()
    {
        cameraSetPosition = true;

        float endTime = 0;

        while(endTime < 10)
        {
            if(cameraSetPosition)
            {
                // Moves along world +Z rather than the camera's own forward, by a fixed step each
                // frame. The distance therefore depends on frame rate: at 60 fps, 10 s gives about
                // 600 × 0.0075 = 4.5 units.
                crossfadeCam.transform.position = crossfadeCam.transform.position + Vector3.forward * 0.0075f;
            }

            yield return 0;
            endTime += Time.deltaTime;
        }
    }

    IEnumerator ZoomOutAnimation()
    {
        cameraSetPosition = true;

        float endTime = 0;

        while(endTime < 10)
        {
            if(cameraSetPosition)
            {
                // Mirror of the zoom-in step: it moves toward world -Z by the same
                // frame-rate-dependent amount.
                crossfadeCam.transform.position = crossfadeCam.transform.position - Vector3.forward * 0.0075f;
            }

            yield return 0;
            endTime += Time.deltaTime;
        }
    }

    public void ChapterThree()
    {
        chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 1);
        crossfadeCam.transform.position = chapterThreeCam.transform.position;
        // A timer of 999999 s keeps the camera locked to chapterThreeCam for the whole scene.
        // Later "pos" changes move that rig through its animator, and the camera follows.
        StartCoroutine(CamPan(chapterThreeCam, 999999));

        chapterThreeCharacterPos.GetComponent<Animator>().SetBool("approachRoundabout", true);
        chapterThreeCharacterPosOnce.GetComponent<Animator>().SetBool("approachRoundabout", true);
        // Playing and then setting speed to 0 holds the bus on its starting frame until a later
        // call sets the speed back to 1.
        chapterThreeBus.GetComponent<Animation>().Play();
        chapterThreeBus.GetComponent<Animation>()["StoryChapterThree"].speed = 0;

        // Indices 2, 3 and 4 receive the stick, hive and barrel, and the same indices become
        // hippie01 to hippie03 below.
        GiveObject(GameManager.gameManager.dialogManager.GetCharacterByIndex(2), beeStick);
        GiveObject(GameManager.gameManager.dialogManager.GetCharacterByIndex(3), beehive);
        GiveObject(GameManager.gameManager.dialogManager.GetCharacterByIndex(4), honeyBarrel);

        // The field of view is widened step by step later: to 30 in Cam3 and to 36 in Cam4.
        crossfadeCam.GetComponent<Camera>().fieldOfView = 23;

        StartCoroutine("LookDelay");

        GameObject hippie01 = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
        GameObject hippie02 = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
        GameObject hippie03 = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);
        GameObject hippie04 = GameManager.gameManager.dialogManager.GetCharacterByIndex(5);

        hippie01.GetComponent<Animator>().SetBool("punchBeehive", true);
        hippie02.GetComponent<Animator>().SetBool("shakeHoney", true);
        hippie03.GetComponent<Animator>().SetBool("carryBarrel", true);
        hippie04.GetComponent<Animator>().SetBool("counting", true);
    }

    /// <summary>
    /// Two seconds after ChapterThree, both lead characters are advanced to their next clip.
    /// </summary>
    IEnumerator LookDelay()
    {
        yield return new WaitForSeconds(2);

        GameManager.gameManager.dialogManager.GetCharacterByIndex(1).GetComponent<Animator>().SetTrigger("nextClipJ");
        GameManager.gameManager.dialogManager.GetCharacterByIndex(0).GetComponent<Animator>().SetTrigger("nextClipB");
    }

    public void ChangeChapterThreeCam2()
    {
        chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 2);

        GameManager.gameManager.dialogManager.GetCharacterByIndex(1).GetComponent<Animator>().SetTrigger("nextClipJ");
        GameManager.gameManager.dialogManager.GetCharacterByIndex(0).GetComponent<Animator>().SetTrigger("nextClipB");
    }

    public void ChangeChapterThreeCam3()
    {
        chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 3);
        crossfadeCam.GetComponent<Camera>().fieldOfView = 30;
    }

    public void ChangeChapterThreeCam4()
    {
        chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 4);
        crossfadeCam.GetComponent<Camera>().fieldOfView = 36;

        GameManager.gameManager.dialogManager.GetCharacterByIndex(0).GetComponent<Animator>().SetTrigger("nextClipB");
    }

    public void ChangeChapterThreeCam5()
    {
        chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 5);
    }

    public void ChangeChapterThreeCam6()
    {
        chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 6);
    }

    public void ChangeChapterThreeCam7()
    {
        chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 7);

        // The hive falls one second after the camera switches to position 7.
        StartCoroutine("BeeHiveDrop");
    }

    IEnumerator BeeHiveDrop()
    {
        yield return new WaitForSeconds(1.0f);

        beehiveDrop.GetComponent<Animation>().Play();
        s_BeeHiveFall.PlaySound(0, false);
        GameManager.gameManager.dialogManager.GetCharacterByIndex(1).GetComponent<Animator>().SetTrigger("nextClipJ");
    }

    public void ChapterThreeHoldBjorn()
    {
        GameManager.gameManager.dialogManager.GetCharacterByIndex(1).GetComponent<Animator>().SetTrigger("nextClipJ");
    }

    public void ChangeChapterThreeCam8()
    {
        chapterThreeCam.transform.parent.GetComponent<Animator>().SetInteger("pos", 8);
        // Timeline from this call: the throw starts at 2 s, the bees appear at 3 s, and hippie01's
        // flailing is cleared at 4.6 s.
        StartCoroutine("StartHippieFlailing");
    }

    IEnumerator StartHippieFlailing()
    {
        yield return new WaitForSeconds(2.0f);

        beehiveThrow.SetActive(true);
        beehiveThrow.GetComponent<Animation>().Play();

        yield return new WaitForSeconds(1);

        bees.SetActive(true);
        // The bees start at one tenth of their size and iTween grows their local scale to 1 over
        // 0.5 s with a cubic ease-out.
        bees.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        s_Bees.PlaySound(0, false);

        iTween.ScaleTo(bees,
            iTween.Hash("scale", Vector3.one, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));

        // The stick held in the hand is swapped for its physics-driven copy.
        beeStick.SetActive(false);
        beeStickPhysics.SetActive(true);

        GameObject hippie01 = GameManager.gameManager.dialogManager.GetCharacterByIndex(2);
        GameObject hippie02 = GameManager.gameManager.dialogManager.GetCharacterByIndex(3);
        GameObject hippie03 = GameManager.gameManager.dialogManager.GetCharacterByIndex(4);
        GameObject hippie04 = GameManager.gameManager.dialogManager.GetCharacterByIndex(5);

        // Each hippie gets "flailing" set, and layer 1 is given weight 1 through its
        // StoryAnimator.
        hippie01.GetComponent<Animator>().SetBool("flailing", true);
        hippie01.GetComponent<StoryAnimator>().SetLayerWeight(1, 1);
        hippie02.GetComponent<Animator>().SetBool("flailing", true);
        hippie02.GetComponent<StoryAnimator>().SetLayerWeight(1, 1);
        hippie03.GetComponent<Animator>().SetBool("flailing", true);
        hippie03.GetComponent<StoryAnimator>().SetLayerWeight(1, 1);
        hippie04.GetComponent<Animator>().SetBool("flailing", true);
        hippie04.GetComponent<StoryAnimator>().SetLayerWeight(1, 1);

        // The idle-action bools set in ChapterThree are cleared so that they no longer compete
        // with flailing.
        hippie01.GetComponent<Animator>().SetBool("punchBeehive", false);
        hippie02.GetComponent<Animator>().SetBool("shakeHoney", false);
        hippie03.GetComponent<Animator>().SetBool("carryBarrel", false);
        hippie04.GetComponent<Animator>().SetBool("counting", false);

        chapterThreeCharacterPos.GetComponent<Animator>().SetBool("runAround", true);
        chapterThreeCharacterPosOnce.GetComponent<Animator>().SetBool("runAround", true);

        yield return new WaitForSeconds(1.6f);

        // Only hippie01's flailing is turned off, so the other three keep flailing.
        hippie01.GetComponent<Animator>().SetBool("flailing", false);
    }

    /// <summary>
    /// After 8 s this releases the bus animation that ChapterThree froze at speed 0.
    /// </summary>
    IEnumerator ChapterThreeStartBus()
    {
        yield return new WaitForSeconds(8.0f);

        chapterThreeBus.GetComponent<Animation>()["StoryChapterThree"].speed = 1;
    }


    /// <summary>
    /// Releases the frozen bus animation immediately, with no delay.
    /// </summary>
    void ChapterFourStart()
    {
        chapterThreeBus.GetComponent<Animation>()["StoryChapterThree"].speed = 1;
    }
}
