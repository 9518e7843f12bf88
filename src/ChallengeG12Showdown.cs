/*
 * Sets up a one-on-one showdown between characters 0 and 1 in team mode, with team 1 made to look
 * like team 0. In single player, character 1's AI level follows the difficulty, and the indicator
 * for the human player is hidden for four seconds after they are killed.
 */
using UnityEngine;
using System.Collections;

public class ChallengeG12Showdown : BaseChallenge
{
    public override void InstantiateChallenge(ChallengeManager cm, ChallengeManager.StartType setStartType)
    {
        // Teams are assigned before team mode, team division and the AI lists are refreshed, and
        // all of this happens before the base instantiation.
        GameManager.gameManager.Characters[0].playerTeam = 0;
        GameManager.gameManager.Characters[1].playerTeam = 1;
        GameManager.gameManager.SetTeamMode(true);
        GameManager.gameManager.DivideTeams();
        GameManager.gameManager.UpdateAILists();
        // Team 1 gets team 0's clothes, fake-ball colour and team colour, so the two sides cannot
        // be told apart by colour.
        PlayerPublic.playerPublic.characters[1].teamClothes[1] = PlayerPublic.playerPublic.characters[1].teamClothes[0];
        PlayerPublic.playerPublic.teamFakeBallColors[1] = PlayerPublic.playerPublic.teamFakeBallColors[0];
        PlayerPublic.playerPublic.teamColors[1] = PlayerPublic.playerPublic.teamColors[0];

        base.InstantiateChallenge(cm, setStartType);
    }

    public override void DuringStartTransaction()
    { 
        base.DuringStartTransaction();
        // Set after the base call so this value is the one left in place.
        canRestart = false;
    }

    public override void SetChallengeDifficulty(ChallengeDifficulty d)
    {
        base.SetChallengeDifficulty(d);
        // Both branches differ only in the difficulty index, 1 for CASUAL and 2 otherwise, and
        // apply only in single player.
        if (challengeDifficulty == ChallengeDifficulty.CASUAL)
        {
            if (GameManager.gameManager.singlePlayer)
            {
                GameManager.gameManager.Characters[1].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[1]);
                GameManager.gameManager.Characters[1].AIscript.isSinglePlayerStory = false;
            }
        }
        else
        {
            if (GameManager.gameManager.singlePlayer)
            {
                GameManager.gameManager.Characters[1].AIscript.SetAIDifficulty(AIDifficultyManager.instance.difficulties[2]);
                GameManager.gameManager.Characters[1].AIscript.isSinglePlayerStory = false;
            }
        }
        // Runs in every mode, so character 1 always targets character 0.
        GameManager.gameManager.Characters[1].AIscript.enemies.Add(GameManager.gameManager.Characters[0]);
    }

    public override void B_PlayerKilled(PlayerMove player, GameObject ball)
    {
        if (GameManager.gameManager.singlePlayer)
        {
            // Only the death of character 0, the human player in single player, hides the
            // indicator. EnableAfter shows it again 4 seconds later.
            if (player == GameManager.gameManager.Characters[0])
            {
                GameManager.gameManager.challengeManager.EnableSingleplayerIndicator(false);
                StartCoroutine(EnableAfter());
            }
        }

        base.B_PlayerKilled(player, ball);
    }

    IEnumerator EnableAfter()
    {
        yield return new WaitForSeconds(4f);
        GameManager.gameManager.challengeManager.EnableSingleplayerIndicator(true);
    }

    public override void StartUp()
    {
        base.StartUp();
    }

    public override void PlaceCharacters()
    {
        GameManager.gameManager.Characters[0].transform.position = new Vector3(-12.9f, 0, -2.4f);
        GameManager.gameManager.Characters[1].transform.position = new Vector3(-3.7f, 0, 4.6f);
        base.PlaceCharacters();
    }

    public override void OnChallengeDestroy()
    {
        base.OnChallengeDestroy();
    }
}
