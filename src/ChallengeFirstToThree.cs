/*
 * Reports challenge progress as the highest player score in the current level divided by three.
 */
using UnityEngine;

public class ChallengeFirstToThree : BaseChallenge
{
    public override void StartUp()
    {
        base.StartUp();

		GameManager.gameManager.PlayPriritix(3, -1);
	}

    public override void EvaluateChallenge()
    {
        base.EvaluateChallenge();
        
        // Starting at -1 lets a score of 0 still become the maximum.
        int winScore = -1;
        for (int i = 0; i < GameManager.gameManager.currentLevel.playerScores.Count; i++)
        {
            if (GameManager.gameManager.currentLevel.playerScores[i].score > winScore)
                winScore = GameManager.gameManager.currentLevel.playerScores[i].score;
        }

        // A top score of 3 gives 1.01 and a top score of 0 gives 0.01.
        SetProgress(winScore / 3f + 0.01f);
    }
}
