using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks how long each character has been hiding and who leads on points, so the AI can pick out
/// campers and leaders.
/// </summary>
public class AIDifficultyManager : MonoBehaviour {
	
	public static AIDifficultyManager instance;
	private bool atMatchPoint;
	private List<PlayerMove> mostPoints = new List<PlayerMove>();
	
	/// <summary>
	/// The hiding list is filled here so FixedUpdate can index it from the first frame.
	/// </summary>
	void Awake() {
		AIDifficultyManager.instance = this;

		ResetHiding();
	}
	
	#region Hiding

		public float hidingThreshold = 4.0f;										// The amount of time till you have to come out of hiding (and look for the opposing players)
		public List<float> hiding = new List<float>();
		
		/// <summary>
		/// Hiding time builds while a character is near cover without a ball, or is standing almost
		/// still and not semi-stunned. It falls at half that rate otherwise and never drops below
		/// zero.
		/// </summary>
		void FixedUpdate() {
			if (!GameManager.gameManager.roundEnded) {
				for (int i = 0; i < GameManager.gameManager.Characters.Count; i++) {
					if (GameManager.gameManager.Characters [i]) {
						// The && binds tighter than ||, so a still, not-stunned character counts
						// as hiding even without cover or while holding a ball.
						if (!GameManager.gameManager.Characters [i].playerShoot.hasBall && GameManager.gameManager.Characters [i].AIscript.nearCover.Count > 0 && GameManager.gameManager.Characters [i].AIscript.nearCover [0] &&
						    (GameManager.gameManager.Characters [i].AIscript.nearCover [0].transform.position - GameManager.gameManager.Characters [i].transform.position).sqrMagnitude < 50 || !GameManager.gameManager.Characters [i].semiStunned && GameManager.gameManager.Characters [i].LS.sqrMagnitude < 0.3f) {
							hiding [i] += Time.fixedDeltaTime;
						} else if (hiding [i] > 0) {
							hiding [i] -= Time.fixedDeltaTime * 0.5f;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Six slots, one per character index. FixedUpdate and GetHidingPlayer index this list by
		/// character position, so more than six characters would run past its end.
		/// </summary>
		public void ResetHiding() {
			hiding = new List<float>();
			for (int i = 0; i < 6; i ++) {
				hiding.Add(0);
			}
		}
		
		/// <summary>
		/// Collects every character whose score equals the highest one. Outside team mode, teams
		/// are numbered from 1, so one is taken off to get the score index.
		/// </summary>
		public void FindMostPoints() {			
			this.mostPoints = new List<PlayerMove>();
			int mostPoints = -1;
			int team = -1;
			int characterCount = 0;
			
			for (int i = 0; i < GameManager.gameManager.Characters.Count; i++) {
				if (GameManager.gameManager.Characters [i]) {
					characterCount ++;
					
					team = GameManager.gameManager.Characters[i].playerTeam;
					
					if (GameManager.gameManager.currentLevel.playerScores [team - (GameManager.gameManager.teamMode ? 0 : 1)].score > mostPoints) {
						mostPoints = GameManager.gameManager.currentLevel.playerScores [team - (GameManager.gameManager.teamMode ? 0 : 1)].score;
					}
				}
			}
			
			// If every score is zero, no leader is stored.
			if (mostPoints > 0) {
				for (int i = 0; i < GameManager.gameManager.Characters.Count; i ++) {
					if (GameManager.gameManager.Characters [i]) {
						team = GameManager.gameManager.Characters[i].playerTeam;
						
						if ( GameManager.gameManager.currentLevel.playerScores [team - (GameManager.gameManager.teamMode ? 0 : 1)].score == mostPoints) {
							this.mostPoints.Add (GameManager.gameManager.Characters[i]);
						}
					}
				}
				
				// Once set, atMatchPoint is never cleared by this class.
				if (mostPoints == GameManager.gameManager.pointsToWin -1) {
					atMatchPoint = true;
				}
			}
			
			// If every character is tied for the lead, no one counts as the leader. With 3
			// characters all on 2 points the list is emptied.
			if (this.mostPoints.Count == characterCount) {
				this.mostPoints = new List<PlayerMove>();
			}
		}
		
		/// <summary>
		/// Gets the player that has the most points.
		/// </summary>
		/// <returns>The most points player.</returns>
		public PlayerMove GetMostPointsPlayer() {
			if (mostPoints.Count > 0) {
				mostPoints.RemoveAll(delegate(PlayerMove item) {
							return item.ragdoll;
						});
			}

			if (mostPoints.Count > 0) {
				return mostPoints [Random.Range (0, mostPoints.Count)];
			} else {
				return null;
			}
		}
		
		/// <summary>
		/// Returns the character with the longest hiding time above hidingThreshold, or null. A
		/// hiding time equal to the threshold does not count.
		/// </summary>
		public PlayerMove GetHidingPlayer() {
			int mostHiding = -1;
			float hidingAmount = hidingThreshold;
			for (int i = 0; i < hiding.Count; i++) {
				if ((GameManager.gameManager.Characters [i]) && !GameManager.gameManager.Characters [i].ragdoll && hiding [i] > hidingAmount) {
					hidingAmount = hiding [i];
					mostHiding = i;
				}
			}
			
			if (mostHiding != -1) {
				return GameManager.gameManager.Characters [mostHiding];
			} else {
				return null;
			}
		}

		public bool IsAtMatchPoint() {
			return atMatchPoint;
		}
		
	#endregion
	
	#region Difficulties

		[System.Serializable]
		public class Difficulty : System.ICloneable {
		
			public string name;												//The name of the difficulty 
			public bool show;												//Show the difficulty in the options menu
			public float baseSpeed = 1.0f;									//Basic Speed for the AI
			
			//Dodging
			public bool dodgeForBall;										//The AI will dodge for a ball
			public float dodgeForBallChance;								//If the AI picks up a ball, he will try to dodge a throw with that chance
                		
			public bool dodgeFromBall;										//The AI will dodge from a ball
			public float dodgeFromBallChance;

			public bool dodgeForHazards;									//The AI will dodge for Hazards
			public float dodgeForHazardsChance;

			public float dodgeRandomChance;
			
			//Punching
			public bool punchForBall;										//The AI will try to attack players holding a ball near him
			public float punchForBallChance;								//The chance for the AI to punch ball holders

			public bool punchForHazards;									//The AI will punch/throw you off hazards
			public float punchForHazardsChance;								//The chance for the AI to throw you off a hazard

			public bool punchOut;											//The AI will punch/throw you out of shoot radius
			public float punchOutChance;									//The chance for the AI to throw you away from his shooting radius
			
			//Picking up balls
			public float reactionWait;										//Seconds that the AI wait when reacting (for example when he spots a ball)
			[Range(0,1)]										 			//Percentage
			public float waitToPickUpChance;								//Chance for you to run to a ball even though you could pick it up
			[Range(0,1)]										 			//Percentage
			public float chanceToGoForBall;									//Chance for you get a ball closer to you (when there are balls closer to the enemy)
			public bool canPickupFakeBall;
			public float pickupFakeBallChance;
			public bool canPickupStunballs = true;							//The AI will try to pickup stunballs
			
			//Shooting
			public bool canFriendlyFire;									//Try to shoot at teammates
			public bool goForWeak;											//Go for stunned players

			
			//Aiming
			public bool useAutoAim;
			public bool useAutoAimSpecial;
			public bool canNutShot;											//The AI will try to predict it's adversaries' future position
			public float aimLerp;
			public bool canPowerball;										//The AI will try to use the Power Ball for enemy players
			public float powerBallChance;									//Chance for the AI to use a Power Ball
			public bool canCurveBall;										//The AI will try to curve his ball
			public float curveBallChance;									//Chance for the AI to curve the ball
			public bool canShootBackAway;									//The AI will shoot behind him to get some distance
			public float shootBackAwayChance;								//The chance for the AI to decide use shoot back
			public bool canTrickshot;										//The AI will shoot the ball behind him, so it rebounces and comes back at the AI from behind
			public float TrickshotChance;									//The chance for the AI to decide to trickshot
			public bool canWaitToStartShoot;								//The AI will wait to shoot and charge his power bigger
			public float waitToStartShootChance;
			public float waitToStartShootMin; 								//Charge the waiting time at a minimum
			public float waitToStartShootMax; 								//Charge the waiting time at a maximum
			public float standStillWithBallChance;							//Chance for the AI to stand still with ball
			public bool canShootRandom;										//Chance for the AI to to decide to roll his Power bar and then decide to shoot at a hopefully random position
			public float shootRandomChance;									//The chance for the AI to decide to roll his Power bar and then decide to shoot at a hopefully random position
			public float shootRandomMin;									//Charge the waiting time at a minimum 	
			public  float shootRandomMax;									//Charge the waiting time at a max

			//Other
			public bool canCatchBalls;										//Chance for the AI to to decide to catch a ball
			public float canCatchBallsChance;								//The chance for the AI to decide to catch a ball
			public bool awareOfDangerousEdges;
			public bool canHideWhenStars;									//The AI can decide to hide/camp in the bushes
			public float hideWhenStarsChance;
			public bool canHide = true;
			public List<AIScript.AIAbilities> AIAbilities = new List<AIScript.AIAbilities>();
			public List<float> AIAbilitiesRange = new List<float>();		//The AI's min and max wait at the beginning of the match, then randomly chooses one
			
			/// <summary>
			/// MemberwiseClone is a shallow copy, so the AIAbilities lists stay shared with the
			/// original preset.
			/// </summary>
			public object Clone() {
				Difficulty clone = (Difficulty) this.MemberwiseClone();
				return clone;
			}
		}
		
		//List of difficulties
		public List<Difficulty> difficulties = new List<Difficulty>();
		
		
		#endregion
}
