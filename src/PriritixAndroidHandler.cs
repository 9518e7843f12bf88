/*
 * Keeps a single persistent object that activates the Play Games platform, signs the user in
 * through Unity's Social API and reports achievements. GetAchievement and IncrementAchievement do
 * nothing until a SignIn call has succeeded, because both check isSignedIn.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

using UnityEngine.SocialPlatforms;

public class PriritixAndroidHandler : MonoBehaviour
{
    public static PriritixAndroidHandler instance;
    public bool isSignedIn = false;

    void Awake()
    {
        // Any later copy destroys itself, so only the first instance survives scene loads.
        if (instance)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(transform.gameObject);
        instance = this;
        
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
    }

    public void SignIn()
    {
        // Authentication is asynchronous, so isSignedIn stays false until this callback reports
        // success.
        Social.localUser.Authenticate((bool success) =>
        {
            Debug.Log("DID THE USER SIGN IN!? " + success);
            isSignedIn = success;
        });
    }

    public void GetAchievement(string achievementID)
    {
        if (isSignedIn)
        {
            // A progress of 100 reports the achievement as fully complete.
            Social.ReportProgress(achievementID, 100.0, (bool success) => {
                Debug.Log("Got the achievement? " + success);
              });
        }
    }

    public void IncrementAchievement(string achievementID)
    {
        if (isSignedIn)
        {
            // Adds one step to an incremental achievement and ignores the result.
            PlayGamesPlatform.Instance.IncrementAchievement(achievementID, 1, (bool success) =>
                {

                });
        }
    }
}
