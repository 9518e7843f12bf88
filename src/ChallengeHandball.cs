/*
 * Plays a handball round between two teams: a point goes to a team when the ball enters a goal,
 * and first to pointsToWin wins. StartUp works out the two team numbers, colours the goals and
 * turns off normal ball spawning. BetweenGoals runs every kick-off: it puts all characters under
 * AI control, lines the teams up in front of the goals, drops a single ball and then hands control
 * back. B_AddPoints scores each goal and starts the next kick-off unless the target has been
 * reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeHandball : BaseChallenge
{
    public GameObject goal1, goal2;
    public int team1, team2;
    /// <summary>
    /// Once a team's score equals this, B_AddPoints stops starting kick-offs.
    /// </summary>
    public int pointsToWin = 3;

    public override void StartUp()
    {
        base.StartUp();
        GameManager.gameManager.SetScoreBoard();
        // team1 ends up as the team of the last non-null character, and team2 as the last non-null
        // character whose team differs. If all characters share one team, team2 keeps its previous
        // value.
        for (int i = 0; i < GameManager.gameManager.Characters.Count; i++)
        {
            if (GameManager.gameManager.Characters[i])
            {
                team1 = GameManager.gameManager.Characters[i].playerTeam;
            }
        }
        for (int i = 0; i < GameManager.gameManager.Characters.Count; i++)
        {
            if (GameManager.gameManager.Characters[i])
            {
                if (GameManager.gameManager.Characters[i].playerTeam != team1)
                {
                    team2 = GameManager.gameManager.Characters[i].playerTeam;
                }
            }
        }
        if (GameManager.gameManager.teamMode)
        {
            // Each goal takes the colour of the team it is opposite to: goal1 scores for team1, so
            // it shows team2's colour.
            goal1.GetComponent<Renderer>().material.color = PlayerPublic.playerPublic.clothesColorTeam[team2];
            goal2.GetComponent<Renderer>().material.color = PlayerPublic.playerPublic.clothesColorTeam[team1];
        }
        // Regular spawning is off, so each kick-off spawns exactly one ball. The first kick-off is
        // offset using this object's own x position.
        GameManager.gameManager.ballmanager.ToggleBallSpawn(false);
        StartCoroutine(BetweenGoals(gameObject));
    }

    public override void EvaluateChallenge()
    {
        base.EvaluateChallenge();
        // Progress is the best score divided by pointsToWin plus 0.001. Example: a best score of 2
        // with pointsToWin 3 gives about 0.668.
        int score = -1;
        for (int i = 0; i < GameManager.gameManager.currentLevel.playerScores.Count; i++)
        {
            if (GameManager.gameManager.currentLevel.playerScores[i].score > score)
            {
                score = GameManager.gameManager.currentLevel.playerScores[i].score;
            }
        }
        SetProgress((float)score / (float)pointsToWin + 0.001f);
    }

    public override void B_AddPoints(GameObject obj)
    {
        GameManager.gameManager.ballmanager.ResetBalls();
        int player = 0;
        // Any object other than goal1 counts as goal2. The team number is used directly as the
        // index into playerScores.
        if (obj == goal1)
        {
            player = team1;
        }
        else 
        {
            player = team2;
        }
        CameraScript.cameraScript.StartShake(0, 5);
        GameManager.gameManager.currentLevel.playerScores[player].ScoreUp();
        // The next kick-off starts only when the score is not exactly pointsToWin.
        if (GameManager.gameManager.currentLevel.playerScores[player].score != pointsToWin)
        {
            StartCoroutine(BetweenGoals(obj));
        }
    }

    IEnumerator BetweenGoals(GameObject goal)
    {
        List<PlayerMove> team1List = new List<PlayerMove>();
        List<PlayerMove> team2List = new List<PlayerMove>();
        foreach (PlayerMove player in GameManager.gameManager.Characters)
        {
            if (player != null)
            {
                // During repositioning, every character is AI-driven with its collider off.
                player.AIOverwrite = true;
                player.AIscript.gameObject.SetActive(true);
                player.SetCollider(false);
                if (player.playerTeam == team1)
                {
                    team1List.Add(player);
                }
                else if (player.playerTeam == team2)
                {
                    team2List.Add(player);
                }
            }
        }
        // team2 lines up from goal1 and team1 from goal2, spaced 5 units apart. Example: goal1 at
        // x = -20 puts team2 at x = -15, -10 and so on.
        for (int i = 0; i < team2List.Count; i++)
        {
            Vector3 startPos = goal1.transform.position;
            startPos.x += 5 * (i + 1);
            startPos.y = 0;
            team2List[i].teamPosition = startPos;
        }
        for (int i = 0; i < team1List.Count; i++)
        {
            Vector3 startPos = goal2.transform.position;
            startPos.x -= 5 * (i + 1);
            startPos.y = 0;
            team1List[i].teamPosition = startPos;
        }
        GameManager.gameManager.moveToStartPos = true;
        yield return new WaitForSeconds(1.5f);
        GameObject ball = GameManager.gameManager.ballmanager.SpawnBall(false);
        Vector3 ballPosition = ball.transform.position;
        // The ball is shifted toward the goal just scored on by that goal's x divided by 2.5. A
        // goal at x = 20 moves the ball 8 units.
        ballPosition.x += goal.transform.position.x / 2.5f;
        ball.transform.position = ballPosition;
        yield return new WaitForSeconds(1.5f);
        GameManager.gameManager.moveToStartPos = false;
        foreach (PlayerMove player in GameManager.gameManager.Characters)
        {
            if (player != null)
            {
                // AI characters keep AIOverwrite set; only human players get their control back.
                if (!player.IsAI)
                {
                    player.AIOverwrite = false;
                }
                player.SetCollider(true);
            }
        }
    }
}
