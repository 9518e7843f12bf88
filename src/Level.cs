/*
 * Base component for a playable arena. On Awake it registers itself as the game manager's current
 * level and preloads its music and sound clips, which DisableLevel unloads again. Outside code
 * drives it through public entry points such as EnableLevel, DisableLevel and RunBetweenRounds,
 * and these call empty virtual hooks that subclasses override for their own behaviour. Per-level
 * hazards are kept in a serializable list whose enabled flags subclasses read by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level : MonoBehaviour
{
    //RUNTIME
    private float sqrdRadius;

    //LEVELS
    public enum BallSpawnMethod { Fall, ExplodeOut }

    //PUBLIC

    //Level Info
    public int levelRadius = 810;
    public float crosshairPos = -28.41195f;
    public List<ScoreInstanceScript> playerScores = new List<ScoreInstanceScript>();
    public List<LevelHazard> levelHazards = new List<LevelHazard>();
    public bool dangerousEdges;
    public bool slowBallMaterial;
    public bool swimsuit;
    public bool walls;

    public BallSpawnMethod ballSpawnMethod;

    /// <summary>
    /// Serializable so hazard entries can be edited in the inspector; subclasses read enabled to
    /// decide whether a hazard runs.
    /// </summary>
    [System.Serializable]
    public class LevelHazard
    {
        public GameObject iconPrefab;
        public string name = "hazard";
        public bool enabled = true;
    }

    //Level Instances
    public List<GameObject> spawnInstances;

    //Level Options
    public bool showMoveInPositions;
    public List<Vector3> moveInPositions;

    //Probability
    public List<Vector3> eventMoveException = new List<Vector3>();

    //POOLING
    public ObjectPool.ObjectPoolEntry[] LevelUniqueEntries;

    //GRAPHICS
    public Animation bell;

    private void Awake()
    {
        // Registering in Awake makes this level reachable through the game manager before any
        // Start method runs.
        GameManager.gameManager.currentLevel = this;
        levelMusic.LoadAudioData();

        for (int s = 0; s < levelSound.Count; s++)
        {
            levelSound[s].LoadAudioData();
        }
    }
    private void Start()
    {
        sqrdRadius = Mathf.Sqrt(levelRadius);
    }

    /// <summary>
    /// Sets the same flag on every hazard; an empty list leaves nothing changed.
    /// </summary>
    public void SetAllLevelHazards(bool set)
    {
        for (int i = 0; i < levelHazards.Count; i++)
        {
            levelHazards[i].enabled = set;
        }
    }

    public float GetSQRDRadius()
    {
        return sqrdRadius;
    }

    #region Events

    public void RunBetweenRounds()
    {
        // Challenge hazards are updated first, then the level's own between-round work runs; the
        // Unity object check skips the update when no challenge is active.
        if (GameManager.gameManager.challengeManager.currentChallenge)
        {
            GameManager.gameManager.challengeManager.currentChallenge.UpdateHazards();
        }

        RunBetweenRoundsUnique();
    }

    public void EnableLevel()
    {
        EnableLevelUnique();
    }
    public virtual void EnableLevelUnique()
    {

    }

    public void DisableLevel()
    {
        DisableLevelUnique();
        // Audio preloaded in Awake is released only after the subclass cleanup has run.
        levelMusic.UnloadAudioData();

        for (int s = 0; s < levelSound.Count; s++)
        {
            levelSound[s].UnloadAudioData();
        }
    }
    public virtual void DisableLevelUnique()
    {
    }

    public virtual void RunBetweenRoundsUnique()
    {
    }

    public virtual void RemoveRandomLevelHazards()
    {

    }
    public virtual void ResetLevel()
    {

    }
    public virtual void OpenDoor()
    {

    }
    public virtual void CloseDoor()
    {

    }
    public virtual void EnterArena()
    {

    }
    public virtual void EndRound()
    {

    }
    public virtual void EndMatch()
    {

    }
    public virtual void NutShot()
    {

    }
    public virtual void ImpressiveShot()
    {

    }
    public virtual void Double()
    {

    }
    public virtual void SuperStar()
    {

    }
    public virtual void Dominating()
    {

    }

    public virtual void BallHitGround(Vector3 pos)
    {

    }
    #endregion

    public List<AudioClip> levelSound = new List<AudioClip>();
    public AudioClip levelMusic;
}
