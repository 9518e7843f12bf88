/*
 * Turns each ball hit into announcements, statistics and challenge callbacks. CheckShot reads the
 * ball's kill count, bounce count, curve flag and throw position to detect double and triple
 * kills, long shots and curved banana shots. It then updates the ball's counters and the
 * StatisticsManager taken from the GameManager in Start. The other methods pass single events on
 * to Announcements and the current level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnnouncerScript : MonoBehaviour {

    public StatisticsManager sm;
    public Announcements announcements;
    public bool lastShotWasWorldClass = false;

    /// <summary>
    /// Threshold in scaled distance units (see the conversion in CheckShot), not raw world units.
    /// </summary>
    int sniperDist = 18;
    /// <summary>
    /// Handed to Announcements only in Start.
    /// </summary>
    float announcerDelay = 0.45f;

    void Start() {
        this.sm = GameManager.gameManager.statisticsManager;
        announcements.SetAnnouncerDelay(announcerDelay);
    }
    public void CheckShot(PlayerMove shootee, BallInfo b, bool kill) {
        // Cleared on every call, so the flag does not outlive the next checked hit unless the
        // coroutine below sets it again.
        lastShotWasWorldClass = false;
        if (b.caster != null && !b.caster.specialPlayer) {
            // kills still holds the count from before this hit, so 1 means this is the ball's
            // second kill and 2 its third; teammate kills never trigger these.
            if (b.kills == 1 && kill && shootee.playerTeam != b.caster.playerTeam) {
                announcements.Double(b.caster.playerColor);
                GameManager.gameManager.currentLevel.Double();
                if (GameManager.gameManager.challengeManager.currentChallenge) {
                    GameManager.gameManager.challengeManager.currentChallenge.B_DoubleHit(shootee);
                }
            } else if (b.kills == 2 && kill && shootee.playerTeam != b.caster.playerTeam) {
                announcements.Triple(b.caster.playerColor);
            }
            // Get Distance. 
            int _dist = (int) (Vector3.Distance(shootee.transform.position, b.casterPos) * 0.6f);
            // Together with the next block, every kill at sniper range reaches the challenge
            // exactly once: here for bounced, curved or teammate shots, below for clean enemy
            // kills, which alone are announced and recorded.
            if (_dist >= sniperDist && kill && !(b.cleanShoot && shootee.playerTeam != b.caster.playerTeam) && GameManager.gameManager.challengeManager.currentChallenge) {
                GameManager.gameManager.challengeManager.currentChallenge.B_LongShot(shootee, _dist);
            }
            if (_dist >= sniperDist && kill && b.cleanShoot && shootee.playerTeam != b.caster.playerTeam) {
                if (GameManager.gameManager.challengeManager.currentChallenge) {
                    GameManager.gameManager.challengeManager.currentChallenge.B_LongShot(shootee, _dist);
                }
                if (!GameManager.gameManager.teamMode) {
                    announcements.LongShot(b.caster.playerColor, _dist);
                    b.caster.GetComponent <PlayerStatistics>().AddLongShot(_dist);
                }
                else if (GameManager.gameManager.teamMode) {
                    // In team mode the announcement uses the team's clothes colour instead of the
                    // player's own colour.
                    announcements.LongShot(PlayerPublic.playerPublic.clothesColorTeam[b.caster.playerTeam], _dist);
                    b.caster.GetComponent<PlayerStatistics>().AddLongShot(_dist);
                }
            }

            // Check Bananashot (curveball)
            if (_dist > 23 && b.bounce == 0 && kill && b.bCurveball) {
                // Stopping by name before restarting makes a new banana shot restart the 0.2
                // second window, so an older coroutine cannot clear the flag early; AI casters
                // never raise the flag.
                StopCoroutine("SetLastShotWasWorldClass");
                if (!b.caster.IsAI) StartCoroutine("SetLastShotWasWorldClass");
                if (GameManager.gameManager.challengeManager.currentChallenge) {
                    GameManager.gameManager.challengeManager.currentChallenge.B_BananaShot(shootee, _dist, b.caster);
                }
                announcements.BananaShot(b.caster.playerColor);
                GameManager.gameManager.slowMotionManager.QuickSlowDown();
                GameManager.gameManager.currentLevel.ImpressiveShot();
            }

            // Counters change only after all checks, so the checks above see the values from
            // before this hit.
            b.hits += 1;

            // Kills on a special player count toward the ball's multi-kill tally but are not sent
            // to the statistics.
            if (shootee.specialPlayer) {
                b.kills += 1;
            } else {
                if (kill && shootee.playerTeam != b.caster.playerTeam) {
                    b.kills += 1;
                    sm.AddKill(b.caster, shootee.GetComponent<PlayerMove>());
                }
                else if (kill && shootee.playerTeam == b.caster.playerTeam) {
                    sm.AddTeamKill(b.caster);
                }
            }

        }
    }

    /// <summary>
    /// Keeps lastShotWasWorldClass true for 0.2 seconds; it is started by name so StopCoroutine
    /// above can cancel it.
    /// </summary>
    IEnumerator SetLastShotWasWorldClass() {
        lastShotWasWorldClass = true;
        yield return new WaitForSeconds(0.2f);
        lastShotWasWorldClass = false;
    }
    public void Catch(PlayerMove playermove) {
    }
    public void TeamKill(PlayerMove playerMove) {
        announcements.TeamKill(playerMove);
    }
    public void FirstBlood(Color col) {
        announcements.FirstBlood(col);
    }
    public void Domination(PlayerMove player) {
        announcements.Domination(player);
        GameManager.gameManager.currentLevel.Dominating();
    }

    public void SuperStar(PlayerMove player) {
        announcements.SuperStar(player);

    }
}
