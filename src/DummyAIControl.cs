/*
 * Drives a computer-controlled player. On each physics tick where the GameManager is set, it
 * produces a movement vector, an attack vector and a one-tick dash request, and passes them to the
 * enabled GhostPlayer or PlayerCharacter Move call. Start fetches the shared managers and sets
 * timer periods from the difficulty. FixedUpdate then runs a decision state machine: wander, chase
 * a player, go for an item, flee a dangerous player or flee a super; the chasing and fleeing
 * states steer through the PathfindingManager. Afterwards SaveWhenOut pushes the player back on
 * screen, two timers alternate idle and auto-aimed shooting, and CheckForDash can queue a delayed
 * dash at an opponent below. The direction field is shared output that each stage may overwrite,
 * so later stages win over earlier ones.
 */
using UnityEngine;

namespace Splash {
    [RequireComponent(typeof(Player))]
    public class DummyAIControl : MonoBehaviour
    {
        protected Arm armController;

        protected bool m_Jump;
        /// <summary>
        /// One-tick dash request. SaveWhenOut, FleeSuper and the dash check in FixedUpdate raise
        /// it, Move receives it, and FixedUpdate clears it at the end of the same tick.
        /// </summary>
        [SerializeField] protected bool m_Dash = false;
        protected float m_Reactor;

        /// <summary>
        /// Aim vector passed to Move. Zero means no shot this tick, and ghosts always get
        /// Vector3.down instead.
        /// </summary>
        protected Vector3 m_Attack;

        protected bool dashing = false;
        protected GameObject pauseScreen;
        protected bool pauseWasPressed = false;

        /// <summary>
        /// Read in Start to pick timer periods, and again in chooseDirection and FixedUpdate for
        /// movement intensity, item pursuit and chasing. A value other than EASY, NORMAL or HARD
        /// leaves the field defaults in place.
        /// </summary>
        public AIDifficulty difficulty;

        /// <summary>
        /// Movement input for the tick as x then y. It is written in order by chooseDirection or
        /// the decision states, then SaveWhenOut, then the dash logic, and is read by Move.
        /// </summary>
        public Vector3 direction = new Vector3();
        /// <summary>
        /// Sets how often a wandering AI re-rolls its direction. Start replaces this 0.5 period
        /// with 3, 1 or 0.5 by difficulty.
        /// </summary>
        protected Chronometer directionTimer = new Chronometer(-1f, 0.5f);
        /// <summary>
        /// Upper bounds of the random scale applied to a chosen direction. The matching lower
        /// bounds, 0.25 and 0.375, are written inline in chooseDirection.
        /// </summary>
        const float directionEasyMaxIntensity = 0.5f;
        const float directionNormalMaxIntensity = 0.75f;

        /// <summary>
        /// Fetched in Start. FixedUpdate dereferences it directly, so the object must carry a
        /// PlayerCharacter.
        /// </summary>
        protected PlayerCharacter pChar;
        /// <summary>
        /// Recomputed by SaveWhenOut on each non-ghost tick. CheckForDash refuses to dash while it
        /// is true.
        /// </summary>
        protected bool outside = false;
        protected GameManager gameManager;
        /// <summary>
        /// Accumulates only while the player is off screen, and triggers a dash back when it runs
        /// out. Start sets its period to 2 on EASY, 0.5 on NORMAL and -1 on HARD.
        /// </summary>
        private Chronometer outsideTimer = new Chronometer(-1f, 1f);
//Start
//Sets up the people/values and difficulty
        protected void Start()
        {
            // Start depends on scene objects named GameManager and PathfindingManager and on a
            // child named ArmPivot. A missing one makes GetComponent run on null and throw before
            // the timers below are set.
            pChar = GetComponent<PlayerCharacter>();
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            armController = transform.Find("ArmPivot").GetComponent<Arm>();
            pathfindingManager = GameObject.Find("PathfindingManager").GetComponent<PathfindingManager>();

            // HARD keeps the NORMAL dash reaction and re-rolls direction every 0.5 seconds, and
            // gets -1 for the outside and idle-shooting periods. EASY has the longest period on
            // every timer it sets.
            switch (difficulty)
            {
                case AIDifficulty.EASY:
                    dashReaction = dashReactionEasy;
                    outsideTimer.period = 2f;
                    directionTimer.period = 3f;
                    idleShootingTimer.period = idleShootingEasyPeriod;
                    break;
                case AIDifficulty.NORMAL:
                    dashReaction = dashReactionNormal;
                    directionTimer.period = 1f;
                    outsideTimer.period = 0.5f;
                    idleShootingTimer.period = idleShootingNormalPeriod;
                    break;
                case AIDifficulty.HARD:
                    dashReaction = dashReactionNormal;
                    directionTimer.period = 0.5f;
                    outsideTimer.period = -1f;
                    idleShootingTimer.period = -1f;
                    break;
            }

            // Copied after the switch, so the wait before a queued dash equals the same
            // dashReaction used as the prediction horizon in CheckForDash.
            dashWaitTimer.period = dashReaction;
        }

//chooseDirection
//Randomly chooses a direction and changes the intensity
//If the mode is a team mode, it will follow the input of the human partner
        protected void chooseDirection()
        {            
            //Team mode: direction is based off of the other player
            if(gameManager.gameData.versusMode == VersusMode.TeamVersus)
            {
                // Follows the partner only when the partner is human-driven (no DummyAIControl, or
                // a disabled one) and isInBubble, hasPrep and icey are all false for this player.
                // The partner must then carry a UserControl.
                if (pChar.couplePartner != null && (pChar.couplePartner.GetComponent<DummyAIControl>() == null || pChar.couplePartner.GetComponent<DummyAIControl>().enabled == false) 
                    && pChar.isInBubble == false && pChar.hasPrep == false && pChar.icey == false)
                {
                    // The partner's m_Move becomes x and m_Reactor becomes y. The timer is not
                    // reset on this branch, unlike the random branches.
                    direction = new Vector2(pChar.couplePartner.GetComponent<UserControl>().m_Move, pChar.couplePartner.GetComponent<UserControl>().m_Reactor);
                }
                else
                {
                    directionTimer.Reset();
                    // Random heading with non-negative y, so wandering never aims downward.
                    // Normalizing gives length 1 before the difficulty scale. Example: (-0.6, 0.8)
                    // on EASY with a roll of 0.4 becomes (-0.24, 0.32).
                    direction = new Vector3(Random.Range(-1f, 1f), Random.Range(0f, 1f)).normalized;
                }
            }
            else //Not team mode
            {
                directionTimer.Reset();
                direction = new Vector3(Random.Range(-1f, 1f), Random.Range(0f, 1f)).normalized;
            }

            
            //Changes intensity of the direction depending on AI difficulty
            switch (difficulty)
            {
                // EASY moves at 25–50 percent and NORMAL at 37.5–75 percent of the chosen vector,
                // the partner's input included. HARD and any other value keep it unscaled.
                case AIDifficulty.EASY:
                    direction *= Random.Range(0.25f, directionEasyMaxIntensity);
                    break;
                case AIDifficulty.NORMAL:
                    direction *= Random.Range(0.375f, directionNormalMaxIntensity);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Seconds the AI looks ahead when predicting a dash target, and also the wait before it
        /// applies a queued dash. HARD uses the NORMAL value.
        /// </summary>
        public const float dashReactionEasy = 0.5f;
        public const float dashReactionNormal = 0.2f;
        protected float dashReaction = dashReactionNormal;
        /// <summary>
        /// Start replaces this period with dashReaction. It is reset when a dash is queued.
        /// </summary>
        protected Chronometer dashWaitTimer = new Chronometer(-1f,0f);
        protected bool readyToDash = false;
        /// <summary>
        /// Dash heading queued in FixedUpdate. Vector3.zero means nothing is queued.
        /// </summary>
        protected Vector3 nextDashDirection = Vector3.zero;
        /// <summary>
        /// Set by CheckForDash whenever a candidate is found, even if the ray check then blocks the
        /// dash. FixedUpdate only requires it to be non-null when queuing.
        /// </summary>
        protected PlayerCharacter dashingTargetPlayer;
        /// <summary>
        /// Maximum length, in world units, of the predicted offset to a dash target.
        /// </summary>
        protected const float maxDashRange = 4.0f;

        /// <summary>
        /// Looked up in Start. In the chase, item and flee states, AStarGeneratePath followed by
        /// GetDirection supplies the steering.
        /// </summary>
        private PathfindingManager pathfindingManager;
        //For normal stuff
        private Chronometer pathfindingTickTimer = new Chronometer(-1f, 0.25f);
        /// <summary>
        /// Bounds how long PLAYER_FLEE and SUPER_FLEE last, and how long PLAYER_TARGET lasts on
        /// HARD without a dangerous item. Each entry into those states resets it. The pathfinding
        /// tick timer above is likewise shared by every pathing state.
        /// </summary>
        private Chronometer commitDecisionTimer = new Chronometer(-1f, 2f);
        /// <summary>
        /// State of the FixedUpdate switch. The chase, item and flee states fall back to NONE,
        /// which picks the next state.
        /// </summary>
        private AIDecision currentDecision = AIDecision.NONE;
        /// <summary>
        /// The first non-null entry of the spawned item list at the time ITEM_TARGET was chosen,
        /// not the nearest item.
        /// </summary>
        private Item itemTargeted;
        /// <summary>
        /// Chase target in PLAYER_TARGET. In PLAYER_FLEE it is the threat, re-picked every tick.
        /// </summary>
        private PlayerCharacter playerTargeted;
        //Super specific
        private Super currentSuper;

        //SaveWhenOut
        //Checks the screen boundaries and makes sure the player is within the boundaries
        protected void SaveWhenOut()
        {
            // Half-width and half-height of the orthographic view. Example: orthographicSize 5 and
            // aspect 16/9 give about 8.89 by 5. The player then counts as outside beyond x =
            // ±8.89, above 7.5 or below -2.5, with the last two shifted by movingPos.y.
            Vector3 screenSize = new Vector3(Camera.main.orthographicSize * Camera.main.aspect, Camera.main.orthographicSize);
            float screenTop = screenSize.y;
            float screenMove = 0f;
            // Only the vertical limits follow a MovingCamera. The horizontal limits stay centred
            // on x = 0.
            if (Camera.main.GetComponent<MovingCamera>() != null)
            {
                screenMove = Camera.main.GetComponent<MovingCamera>().movingPos.y;
            }
            float screenRight = screenSize.x;

            // Cleared first, so a player who is back inside loses the flag on this tick.
            outside = false;

            if (transform.position.x > screenRight)
            {
                // Overriding one axis with ±1 keeps the other axis. The normalization below then
                // turns (-1, 0.5) into about (-0.89, 0.45).
                direction = new Vector3(-1, direction.y);
                outside = true;
            }
            else if (transform.position.x < -screenRight)
            {
                direction = new Vector3(1, direction.y);
                outside = true;
            }
            // The allowed vertical band is asymmetric: it reaches 1.5 times the half-height above
            // the shifted centre and only 0.5 times below it.
            if (transform.position.y > screenTop * 1.5f + screenMove)
            {
                direction = new Vector3(direction.x, -1);
                outside = true;
            }
            else if (transform.position.y < -screenTop * 0.5f + screenMove)
            {
                direction = new Vector3(direction.x, 1);
                outside = true;
            }

            //While outside, runs the outside timer
            if (outside)
            {
                // Time off screen accumulates across ticks. The reset in the else branch means
                // brief excursions never trigger the dash.
                outsideTimer.Update(Time.deltaTime);
                //If timer is up, dashes back in
                if (outsideTimer.Over())
                {
                    // Resetting at once means a player who is still outside requests another dash
                    // only after a further full period.
                    m_Dash = true;
                    outsideTimer.Reset();
                }
            }
            else //Resets outside timer when not outside
            {
                outsideTimer.Reset();
            }
            if (outside)
            {
                // Normalized only when corrected, so in-bounds input keeps its difficulty-scaled
                // length.
                direction.Normalize();
            }
        }

        //ControlYSpeed
        protected float ControlYSpeed()
        {
            // Constant result; no state or input is consulted.
            return 0f;
        }

        //ChaseOtherPlayer
        protected Vector3 ChaseOtherPlayer()
        {
            // Constant result; no state or input is consulted.
            return Vector3.zero;
        }

        //PredictPositionAfterDelta
        protected Vector2 PredictPositionAfterDelta(Vector2 currentPosition, Vector2 speed, float deltaTime)
        {
            // Linear extrapolation with no gravity or collision. Example: position (1, 2), speed
            // (3, 0) and deltaTime 0.2 give (1.6, 2).
            return currentPosition + speed * deltaTime;
        }

        //CheckForDash
        //Looks for the closest opposing player below and in range, returns the direction to dash at it
        protected Vector3 CheckForDash()
        {
            //If the player is out, they won't do a dash
            if (outside)
            {
                // Returning zero is the no-dash signal that FixedUpdate tests for.
                return Vector3.zero;
            }

            GameObject targetPlayer = null;
            // -1 marks that no candidate has been found yet.
            float bestDistance = -1;
            Vector3 toTarget;
            
            foreach (GameObject player in pChar.gameManager.players)
            {
                // Skips empty slots, this object itself, and objects lacking either component. The
                // same filter opens CheckClosestMeanPlayer and GetClosestPlayer.
                if (player == null || player == this.gameObject || player.GetComponent<PlayerCharacter>() == null || player.GetComponent<PlayerPhysics>() == null)
                {
                    continue;
                }
                PlayerCharacter otherPChar = player.GetComponent<PlayerCharacter>();
                // Only players that are enabled, not respawning, dashed, iceyDashed or spiked, and
                // that have physics are considered.
                if (otherPChar.enabled && !otherPChar.isRespawning && !otherPChar.dashed && !otherPChar.iceyDashed && !otherPChar.spiked && otherPChar.m_PlayerPhysics != null)
                {
                    //Controls what players the AI will target based on teams
                    if (pChar.teamNumber == otherPChar.teamNumber)
                    {
                        //Same team? Goes throught that and finds another player to use for checks
                        continue;
                    }

                    //Controls whether or not the AI will dash at player
                    if (otherPChar.playerItems != null)
                    {                       
                        // Opponents wearing the SpikeHelmet are never dash targets.
                        if (otherPChar.playerItems.SpikeHelmet)
                        {
                            //Don't target
                            continue;
                        }
                    }

                    // 2D offset from this player to where the opponent will be after dashReaction
                    // seconds; z becomes 0.
                    toTarget = PredictPositionAfterDelta(player.transform.position, otherPChar.m_PlayerPhysics.GetVelocity(), dashReaction) - transform.position.to2();

                    // Accepts only targets that are below and more to the side than below, that is
                    // within 45 degrees under horizontal, and nearer than maxDashRange. Example:
                    // offset (3, -1) passes with length about 3.16. (1, -2) is too steep, and (4,
                    // -2) at about 4.47 is too far.
                    if (toTarget.y < 0 && Mathf.Abs(toTarget.x) > Mathf.Abs(toTarget.y))
                    {
                        if(toTarget.magnitude < maxDashRange)
                        {
                            // Keeps the nearest accepted opponent.
                            if (bestDistance < 0 || (toTarget.magnitude < bestDistance))
                            {
                                bestDistance = toTarget.magnitude;
                                targetPlayer = player;
                            }
                        }                    
                    }
                }
            }
            /*End of look over all players*/


            if (targetPlayer != null)
            {
                dashingTargetPlayer = targetPlayer.GetComponent<PlayerCharacter>();
                // Recomputed because after the loop toTarget holds the offset of the last player
                // examined, which need not be the chosen one.
                toTarget = PredictPositionAfterDelta(targetPlayer.transform.position, targetPlayer.GetComponent<PlayerPhysics>().GetVelocity(), dashReaction) - transform.position.to2(); //Update it to the last running check                
                // The ray is cast from this player toward the target and is limited to the span
                // between the two.
                RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, targetPlayer.transform.position - transform.position, (targetPlayer.transform.position - transform.position).magnitude);

                // Any hit on the Ground or MovingPlatform layer cancels the dash. Hits on other
                // layers, players included, do not block it.
                foreach (var hit in hits)
                {
                    GameObject collision = hit.collider.gameObject;

                    //Something solid in the way, no dash
                    if (LayerMask.LayerToName(collision.layer) == "Ground")
                    {
                        return Vector3.zero;
                    }

                    if (LayerMask.LayerToName(collision.layer) == "MovingPlatform")
                    {
                        return Vector3.zero;
                    }
                }

                // Unit vector toward the predicted position; its length carries no distance.
                return toTarget.normalized;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Finds the nearest opponent, by straight-line distance, that carries a SpikeHelmet, a
        /// GoldPack, or an IceyGun, ScatterGun or BubbleGun. It returns null when there is none or
        /// pChar is missing. Unlike the dash and chase searches, it does not look at enabled,
        /// respawn or dash state. FixedUpdate uses it both to enter PLAYER_FLEE and to re-pick the
        /// threat on each tick while fleeing.
        /// </summary>
        private PlayerCharacter CheckClosestMeanPlayer()
        {
            if (pChar == null)
            {
                return null;
            }
            PlayerCharacter closestPlayer = null;
            float distanceFromClosest = -1;

            foreach (GameObject player in pChar.gameManager.players)
            {
                if (player == null || player == this.gameObject || player.GetComponent<PlayerCharacter>() == null || player.GetComponent<PlayerPhysics>() == null)
                {
                    continue;
                }
                PlayerCharacter playerPChar = player.GetComponent<PlayerCharacter>();

                if (pChar.teamNumber == playerPChar.teamNumber)
                {
                    continue;
                }

                if (playerPChar.playerItems != null)
                {
                    if (playerPChar.playerItems.SpikeHelmet || playerPChar.playerItems.gunMode == GunMode.IceyGun || playerPChar.playerItems.gunMode == GunMode.ScatterGun 
                        || playerPChar.playerItems.gunMode == GunMode.BubbleGun || playerPChar.playerItems.GoldPack == true)
                    {                        
                        float distance = (playerPChar.transform.position - pChar.transform.position).magnitude;
                        // -1 stands for no candidate yet, so the first match always wins. Later
                        // matches replace it only when strictly closer, so ties keep the earlier
                        // entry in gameManager.players.
                        if (distanceFromClosest < 0 || distanceFromClosest > distance)
                        {
                            distanceFromClosest = distance;
                            closestPlayer = playerPChar;
                        }
                    }
                }
            }

            return closestPlayer;
        }

        /// <summary>
        /// Returns the nearest other player who is enabled and not respawning, dashed, iceyDashed,
        /// icey, spiked or cloudRespawn. Team numbers are not compared here. Ties keep the earlier
        /// entry in gameManager.players, and FixedUpdate uses the result to pick a PLAYER_TARGET.
        /// </summary>
        private PlayerCharacter GetClosestPlayer()
        {
            float closestPlayerDistance = -1;
            PlayerCharacter closestPlayer = null;
            if (pChar == null)
            {
                return null;
            }
            foreach (GameObject player in pChar.gameManager.players)
            {
                if (player == null || player == this.gameObject || player.GetComponent<PlayerCharacter>() == null || player.GetComponent<PlayerPhysics>() == null)
                {
                    continue;
                }
                PlayerCharacter playerPChar = player.GetComponent<PlayerCharacter>();
                if (playerPChar != null)
                {
                    if (playerPChar.enabled && !playerPChar.isRespawning && !playerPChar.dashed && !playerPChar.iceyDashed && !playerPChar.icey && !playerPChar.spiked && !playerPChar.cloudRespawn)
                    {
                        float distance = (playerPChar.transform.position - pChar.transform.position).magnitude;
                        if (closestPlayerDistance < 0 || closestPlayerDistance > distance)
                        {
                            closestPlayerDistance = distance;
                            closestPlayer = playerPChar;
                        }
                    }
                }
            }
            return closestPlayer;
        }

//Check super dangers
#region Super Hitboxes
        /*
         * For each super:
         * If the player is in the danger zone, it returns true
         */
        private bool IsInSuperDangerZone()
        {
            // FixedUpdate's NONE state fills currentSuper just before this call. Each branch tests
            // the AI's own transform position against one shape for that super type. Types without
            // a branch, and a null super, return false.
            if (currentSuper == null)
            {
                return false;
            }
            else if (currentSuper is SuperLuchadette)
            {
                //Gets bounds of both children, then check if pChar's set is within bounds
                SuperLuchadette lucha = (SuperLuchadette)currentSuper;
                if (lucha.m_LeftSuperZone == null || lucha.m_RightSuperZone == null)
                {
                    return false;
                }
                // MeshRenderer bounds are world-space boxes, so Contains compares z as well.
                // Either zone alone is enough.
                if (lucha.m_LeftSuperZone.GetComponent<MeshRenderer>().bounds.Contains(transform.position))
                {
                    return true;
                }
                if (lucha.m_RightSuperZone.GetComponent<MeshRenderer>().bounds.Contains(transform.position))
                {
                    return true;
                }
            }
            else if (currentSuper is SuperOwl)
            {
                //Checks bounds of owl and if player is in it
                SuperOwl owl = (SuperOwl)currentSuper;
                
                if (owl != null)
                {
                    // Box centred on rotationCenter with three times the mesh size. Example: a 2
                    // by 2 mesh gives a 6 by 6 box, reaching 3 units from the centre on each axis.
                    Bounds bounds = new Bounds(owl.rotationCenter, owl.GetComponent<MeshRenderer>().bounds.size * 1.5f * 2);
                    return bounds.Contains(transform.position);
                }
            }
            else if (currentSuper is SuperCat)
            {
                //Distance between cat and red button
                //If ai is within the line, it is in danger
                //Also checks when rush needs to go down
                SuperCat cat = (SuperCat)currentSuper;
                // Danger on the cat's path is a strip along the segment from cat to red button.
                // The projection must fall strictly between the ends, and the perpendicular
                // distance must be under half the mesh height. Example: segment (10, 0), player
                // offset (4, 1) and height 3 give projection 4 and distance 1 < 1.5, so the player
                // is in danger.
                Vector3 catVector = cat.m_RedButton.transform.position - cat.transform.position;
                Vector3 playerVector = transform.position - cat.transform.position;
                float dotProduct = Vector3.Dot(playerVector, catVector.normalized);
                Vector3 playerProject = Vector3.Project(playerVector, catVector.normalized);
                if (dotProduct > 0 && dotProduct < catVector.magnitude)
                {
                    if ((playerVector - playerProject).magnitude < cat.GetComponent<MeshRenderer>().bounds.size.y/2)
                    {
                        return true;
                    }
                }

                //If rush is active (and would hit), return true
                if (cat.rushing)
                {
                    // While the cat is rushing, a circle with the same half height around the red
                    // button is also dangerous.
                    if ((transform.position - cat.m_RedButton.transform.position).magnitude < cat.GetComponent<MeshRenderer>().bounds.size.y/2)
                    {
                        return true;
                    }
                }
            }
            else if (currentSuper is SuperRobo)
            {
                //If player is within the range of the supermove, it is in danger

                SuperRobo robo = (SuperRobo)currentSuper;
                // Fixed radius of 6 units around the robo.
                if ((transform.position - robo.transform.position).magnitude < 6)
                {
                    return true;
                }
            }
            else if (currentSuper is SuperHunter)
            {
                //Checks if the player is targeted by the hunter
                SuperHunter hunter = (SuperHunter)currentSuper;
                // Only the player the hunter has targeted is in danger; distance does not matter.
                if (hunter.targetPlayer == pChar)
                {
                    return true;
                }
            }
            else if (currentSuper is SuperKoala)
            {
                //Within a range around the koala
                if ((transform.position - currentSuper.transform.position).magnitude < 3)
                {
                    // The koala's danger zone is a fixed radius of 3 units.
                    return true;
                }
            }
            else if (currentSuper is SuperLucha)
            {
                //On the arrow and not falling
                SuperLucha lucha = (SuperLucha)currentSuper;
                // Only the arrow's x extent matters, so any height counts while the super is not
                // falling.
                if (!lucha.falling)
                {
                    //Arrow back and forth
                    if (transform.position.x < lucha.m_Arrow.transform.position.x + lucha.m_Arrow.GetComponent<MeshRenderer>().bounds.size.x / 2f &&
                        transform.position.x > lucha.m_Arrow.transform.position.x - lucha.m_Arrow.GetComponent<MeshRenderer>().bounds.size.x / 2f)
                    {
                        return true;
                    }
                }
            }
            else if (currentSuper is SuperShin)
            {
                //Within the aim range of the chip
                SuperShin shin = (SuperShin)currentSuper;
                // The radius is the super's own aimRange.
                if ((transform.position - shin.transform.position).magnitude < shin.aimRange)
                {
                    return true;
                }
            }
            else if (currentSuper is SuperShinobi)
            {
                SuperShinobi ninja = (SuperShinobi)currentSuper;
                //Checks if player is in shuriken shot
                if (ninja.state == SuperShinobi.SuperState.SHURIKEN)
                {
                    // Each shuriken path is treated as an infinite line through its position.
                    // Removing the along-path part of the offset leaves the perpendicular
                    // distance, which must be under 1.5. The lines are taken with true and then
                    // false, and either one alone is enough.
                    Vector3 shurDir = ninja.GetShurikenDirection(true);
                    Vector3 shurPos = ninja.GetShurikenPosition(true);
                    Vector3 playerDist = transform.position - shurPos;
                    //If close enough, dodge direction
                    Vector3 playerDistProject = playerDist - Vector3.Project(playerDist, shurDir.normalized);
                    if (playerDistProject.magnitude < 1.5f)
                    {
                        return true;
                    }
                    shurDir = ninja.GetShurikenDirection(false);
                    shurPos = ninja.GetShurikenPosition(false);
                    playerDist = transform.position - shurPos;

                    //If close enough, dodge direction
                    playerDistProject = playerDist - Vector3.Project(playerDist, shurDir.normalized);
                    if (playerDistProject.magnitude < 1.5f)
                    {
                        return true;
                    }
                }
            }
            else if (currentSuper is SuperMoose)
            {
                SuperMoose moose = (SuperMoose)currentSuper;
                // Only checked while dashing. The strip extends the full mesh height on each side
                // of the velocity line, and the line continues behind the moose as well.
                if (moose.dashing)
                {
                    //Find the straight line, get size from the width of the moose
                    Vector3 mooseVelocity = moose.currentVelocity;
                    Vector3 playerDisplacement = transform.position - moose.transform.position;
                    // This removes the part along the moose's velocity, so the test is on distance
                    // from its path compared against the mesh height.
                    Vector3 scalarProject = playerDisplacement - Vector3.Project(playerDisplacement, mooseVelocity.normalized);
                    if (scalarProject.magnitude < moose.GetComponent<MeshRenderer>().bounds.size.y)
                    {
                        return true;
                    }
                }
            }
            else if (currentSuper is SuperDjinn)
            {
                //Just the chests give bonus
            }

            //Failsafe, player never in danger
            return false;
        }
#endregion 

        /// <summary>
        /// Steers direction away from the hazard of currentSuper while in SUPER_FLEE. It does not
        /// re-check the danger zone, so the state lasts until commitDecisionTimer runs out, the
        /// super becomes null, or a hunter is seen. When the timer runs out, this tick's steering
        /// still happens before NONE takes over. A branch whose condition fails leaves direction as
        /// it was, and SuperKoala and SuperDjinn never steer.
        /// </summary>
        private void FleeSuper()
        {
            //Go back to none after 
            if (currentSuper == null)
            {
                currentDecision = AIDecision.NONE;
                return;
            }
            commitDecisionTimer.Update(Time.deltaTime);
            if (commitDecisionTimer.Over())
            {
                currentDecision = AIDecision.NONE;
            }
            if (currentSuper is SuperLuchadette)
            {
                //Gets bounds of both children, then check if pChar's set is within bounds
                SuperLuchadette lucha = (SuperLuchadette)currentSuper;
                if (lucha.m_LeftSuperZone == null || lucha.m_RightSuperZone == null)
                {
                    return;
                }
                if (lucha.m_LeftSuperZone.GetComponent<MeshRenderer>().bounds.Contains(transform.position))
                {
                    // Moves away from the zone's transform position. If both zones contain the
                    // player, the right zone decides.
                    direction = (transform.position - lucha.m_LeftSuperZone.transform.position).normalized;
                }
                if (lucha.m_RightSuperZone.GetComponent<MeshRenderer>().bounds.Contains(transform.position))
                {
                    direction = (transform.position - lucha.m_RightSuperZone.transform.position).normalized;
                }
            }
            else if (currentSuper is SuperOwl)
            {
                // Flees the owl's transform position, not the rotationCenter used for the danger
                // test.
                SuperOwl owl = (SuperOwl)currentSuper;

                //Runs away from the center of the owl
                direction = (transform.position - owl.transform.position).normalized;
            }
            else if (currentSuper is SuperCat)
            {
                //Distance between cat and red button
                //If ai is within the line, moves out
                //Also checks when rush needs to go down
                SuperCat cat = (SuperCat)currentSuper;
                Vector3 catVector = cat.m_RedButton.transform.position - cat.transform.position;
                Vector3 playerVector = transform.position - cat.transform.position;
                float dotProduct = Vector3.Dot(playerVector, catVector.normalized);
                Vector3 playerProject = Vector3.Project(playerVector, catVector.normalized);
                if (dotProduct > 0 && dotProduct < catVector.magnitude)
                {
                    if ((playerVector - playerProject).magnitude < cat.GetComponent<MeshRenderer>().bounds.size.y / 2)
                    {
                        // The normalized perpendicular offset from the path pushes the player
                        // sideways out of the strip. The rush check below overrides it when both
                        // apply.
                        direction = (playerVector - playerProject).normalized;
                    }
                }

                //If rush is active (and would hit), moves away from it
                if (cat.rushing)
                {
                    if ((transform.position - cat.m_RedButton.transform.position).magnitude < cat.GetComponent<MeshRenderer>().bounds.size.y / 2)
                    {
                        direction = (transform.position - cat.m_RedButton.transform.position).normalized;
                    }
                }

            }
            else if (currentSuper is SuperRobo)
            {
                //If player is within the range of the supermove, have go away in the opposite direction

                SuperRobo robo = (SuperRobo)currentSuper;
                if ((transform.position - robo.transform.position).magnitude < 6)
                {
                    // Radially outward while inside the 6-unit radius.
                    direction = (transform.position - robo.transform.position).normalized;
                }
            }
            else if (currentSuper is SuperHunter)
            {
                //Not gonna do anything
                currentDecision = AIDecision.NONE;
                // A hunter super is answered by leaving the state at once. NONE may re-enter
                // SUPER_FLEE on the next tick while the player is still targeted.
                return;
            }
            else if (currentSuper is SuperKoala)
            {
            }
            else if (currentSuper is SuperLucha)
            {
                //Moves off the arrow
                SuperLucha lucha = (SuperLucha)currentSuper;
                // withX replaces x with the sign of the offset from the arrow, so the AI moves at
                // full horizontal speed away from it while y is kept. Exactly at the arrow's
                // centre, Mathf.Sign gives 1.
                if (!lucha.falling)
                {
                    //Arrow back and forth
                    if (transform.position.x < lucha.m_Arrow.transform.position.x + lucha.m_Arrow.GetComponent<MeshRenderer>().bounds.size.x / 2f &&
                        transform.position.x > lucha.m_Arrow.transform.position.x - lucha.m_Arrow.GetComponent<MeshRenderer>().bounds.size.x / 2f)
                    {
                        //Go away from it
                        direction = direction.withX(Mathf.Sign(transform.position.x - lucha.m_Arrow.transform.position.x));
                    }
                }
            }
            else if (currentSuper is SuperShin)
            {
                //Dashes away when within the range
                SuperShin shin = (SuperShin)currentSuper;
                if ((transform.position - shin.transform.position).magnitude < shin.aimRange)
                {
                    // The dash and the downward direction both reach Move this tick. m_Dash is
                    // cleared at the end of FixedUpdate and raised again on each tick the player
                    // stays in range.
                    m_Dash = true;
                    direction = Vector3.down; //Kinda like down cause that's the most open spot it seems
                }
            }
            else if (currentSuper is SuperShinobi)
            {
                SuperShinobi ninja = (SuperShinobi)currentSuper;
                if (ninja.state == SuperShinobi.SuperState.SHURIKEN)
                {
                    Vector3 shurDir = ninja.GetShurikenDirection(true);
                    Vector3 shurPos = ninja.GetShurikenPosition(true);
                    Vector3 playerDist = transform.position - shurPos;
                    //If close enough, dodge direction
                    Vector3 playerDistProject = playerDist - Vector3.Project(playerDist, shurDir.normalized);
                    
                    if (playerDistProject.magnitude < 1.5f)
                    {
                        // The second shuriken is checked afterwards and overrides this when both
                        // are close.
                        direction = playerDistProject.normalized;
                    }
                    shurDir = ninja.GetShurikenDirection(false);
                    shurPos = ninja.GetShurikenPosition(false);
                    playerDist = transform.position - shurPos;

                    //If close enough, dodge direction
                    playerDistProject = playerDist - Vector3.Project(playerDist, shurDir.normalized);
                    if (playerDistProject.magnitude < 1.5f)
                    {
                        direction = playerDistProject.normalized;
                    }

                }
            }
            else if (currentSuper is SuperMoose)
            {
                SuperMoose moose = (SuperMoose)currentSuper;
                if (moose.dashing)
                {
                    //Find the straight line, get size from the width of the moose
                    Vector3 mooseVelocity = moose.currentVelocity;
                    Vector3 playerDisplacement = transform.position - moose.transform.position;
                    Vector3 scalarProject = playerDisplacement - Vector3.Project(playerDisplacement, mooseVelocity.normalized);
                    if (scalarProject.magnitude < moose.GetComponent<MeshRenderer>().bounds.size.y)
                    {
                        // Pushes sideways, away from the moose's line of travel.
                        direction = scalarProject.normalized;
                    }
                }
            }

            else if (currentSuper is SuperDjinn)
            {
                //Just the chests
            }
        }

        //Combat Option - priority, just flings at other player
        private Chronometer idleShootingTimer = new Chronometer(-1f, 3f);
        /// <summary>
        /// idleShootingTimer counts quiet time, and actuallyShootingTimer counts the following
        /// burst in which the AI fires on every tick. Start sets the idle period to 4 on EASY, 2 on
        /// NORMAL and -1 on HARD.
        /// </summary>
        private Chronometer actuallyShootingTimer = new Chronometer(-1f, 1f);
        /// <summary>
        /// Initial idle periods. After each burst, FixedUpdate re-rolls them to 2–4 seconds on EASY
        /// and 1–2 on NORMAL.
        /// </summary>
        const float idleShootingEasyPeriod = 4f;
        const float idleShootingNormalPeriod = 2f;

        /// <summary>
        /// Each tick runs in a fixed order: the decision switch; then, for non-ghosts, SaveWhenOut,
        /// shooting and the dash check; then Move; then clearing m_Dash. Each step can overwrite
        /// direction, so a queued dash overrides the off-screen correction, which in turn overrides
        /// the decision's steering.
        /// </summary>
        public virtual void FixedUpdate()
        {
            // Nothing, not even Move, is issued while the character has no GameManager.
            if(pChar.gameManager == null)
            {
                return;
            }
            switch (currentDecision)
            {
                case AIDecision.PLAYER_TARGET:
                    //Chases a player while holding a dangerous item
                    //Stops when the item is gone (HARD without an item keeps chasing until the commit time ends)
                    commitDecisionTimer.Update(Time.deltaTime);
                    // Leaves the chase when the AI holds no GoldPack, ScatterGun, IceyGun,
                    // BubbleGun or SpikeHelmet, except that HARD first waits for
                    // commitDecisionTimer. While such an item is held, the timer is ignored and
                    // the chase continues. Example: on HARD with no item the chase ends after the
                    // 2-second period; on NORMAL without one it ends on the first tick.
                    if ((pChar.playerItems == null || !pChar.playerItems.GoldPack && pChar.playerItems.gunMode != GunMode.ScatterGun
                        && pChar.playerItems.gunMode != GunMode.IceyGun && pChar.playerItems.gunMode != GunMode.BubbleGun && !pChar.playerItems.SpikeHelmet)
                        && (difficulty != AIDifficulty.HARD || commitDecisionTimer.Over()))
                    {
                        currentDecision = AIDecision.NONE;
                        break;
                    }
                    // The chase ends, and playerTargeted is cleared, if the target is null,
                    // disabled, respawning, dashed, iceyDashed, spiked or cloudRespawn.
                    if (playerTargeted != null && playerTargeted.enabled && !playerTargeted.isRespawning && !playerTargeted.dashed &&
                        !playerTargeted.iceyDashed && !playerTargeted.spiked && !playerTargeted.cloudRespawn)
                    {
                        //PATHFINDING
                        pathfindingTickTimer.Update(Time.deltaTime);
                        // Paths are recomputed only when pathfindingTickTimer runs out; between
                        // recomputations direction keeps its last value.
                        if (pathfindingTickTimer.Over())
                        {
                            PathfindingStatus targetStatus = pathfindingManager.AStarGeneratePath(pChar.centerPosition, playerTargeted.centerPosition);

                            if (targetStatus == PathfindingStatus.SUCCESS)
                            {
                                // GetDirection is read from the path just generated, so it must
                                // follow a successful AStarGeneratePath.
                                direction = pathfindingManager.GetDirection(pChar.centerPosition).normalized;
                                pathfindingTickTimer.Reset();
                            }
                            else
                            {
                                // Without a path, the AI heads in a straight line for the target.
                                direction = (playerTargeted.centerPosition - pChar.centerPosition).normalized;
                                pathfindingTickTimer.Reset();
                            }
                        }
                    }
                    else
                    {
                        currentDecision = AIDecision.NONE;
                        playerTargeted = null;
                    }
                    break;
                case AIDecision.ITEM_TARGET:
                    //Goes for the targeted item
                    if (itemTargeted == null || pChar.isInBubble || pChar.icey)
                    {
                        // A null item, being in a bubble, or being icey ends the pursuit.
                        currentDecision = AIDecision.NONE;
                    }
                    else
                    {
                        //PATHFINDING
                        pathfindingTickTimer.Update(Time.deltaTime);
                        if (pathfindingTickTimer.Over())
                        {
                            PathfindingStatus targetStatus = pathfindingManager.AStarGeneratePath(pChar.centerPosition, itemTargeted.transform.position);

                            if (targetStatus == PathfindingStatus.SUCCESS)
                            {
                                direction = pathfindingManager.GetDirection(pChar.centerPosition).normalized;
                                pathfindingTickTimer.Reset();
                            }
                            else
                            {
                                // A failed path keeps the previous direction rather than aiming
                                // straight at the item.
                                pathfindingTickTimer.Reset();
                            }
                        }
                    }

                    break;
                case AIDecision.PLAYER_FLEE:
                    //Tries it's hardest to get away from a player, and keeps going for "commitDecisionTimer".
                    commitDecisionTimer.Update(Time.deltaTime);
                    if (commitDecisionTimer.Over())
                    {
                        currentDecision = AIDecision.NONE;
                    }
                    else
                    {
                        //Point in the opposite direction as the closest player until time is out
                        playerTargeted = CheckClosestMeanPlayer();
                        // The threat is re-picked each tick, so the AI flees whichever dangerous
                        // opponent is currently nearest, and stops once none is left.
                        if (playerTargeted == null)
                        {
                            currentDecision = AIDecision.NONE;
                        }
                        else
                        {
                            Vector3 pointingDirection = transform.position - playerTargeted.transform.position;

                            //PATHFINDING
                            pathfindingTickTimer.Update(Time.deltaTime);
                            if (pathfindingTickTimer.Over())
                            {
                                // Targets a point 2 units beyond the AI on the line away from the
                                // threat. Example: with the AI centre at (0, 0) and the threat 3
                                // units to its right, the goal is (-2, 0).
                                PathfindingStatus targetStatus = pathfindingManager.AStarGeneratePath(pChar.centerPosition, pChar.centerPosition + pointingDirection.normalized * 2);

                                if (targetStatus == PathfindingStatus.SUCCESS)
                                {
                                    direction = pathfindingManager.GetDirection(pChar.centerPosition).normalized;
                                    pathfindingTickTimer.Reset();
                                }
                                else
                                {
                                    pathfindingTickTimer.Reset();
                                }
                            }
                        }
                    }

                    break;
                case AIDecision.SUPER_FLEE:
                    FleeSuper();
                    break;
                case AIDecision.GIMMICK_FLEE:
                    // Changes nothing, so direction keeps its last value.
                    break;
                case AIDecision.NONE:
                    //Chooses random direction on a timer or new choice
                    directionTimer.Update(Time.deltaTime);
                    // While in a bubble or icey, the direction is re-rolled on every tick
                    // regardless of the timer.
                    if(directionTimer.Over() || pChar.isInBubble || pChar.icey)
                    {
                        chooseDirection();
                    }

                    //If super mode running, sets decision up
                    if (gameManager.SuperRunning())
                    {
                        //Only continue if the super is all good and it can run away
                        if (pChar.superManager != null && !pChar.superManager.superMode && !pChar.isInvincible())
                        {
                            if (pChar.playerItems != null && pChar.playerItems.GoldPack == true)
                            {
                                //Don't run away if you got gold
                            }
                            else
                            {
                                // FindObjectOfType returns one active Super; if several are
                                // running, only that one is tested.
                                currentSuper = FindObjectOfType<Super>();
                                if (IsInSuperDangerZone())
                                {
                                    currentDecision = AIDecision.SUPER_FLEE;
                                    commitDecisionTimer.Reset();
                                    Debug.Log("CURRENT SUPER IS: " + currentSuper);
                                }
                            }

                        }
                    }

                    //If a player is dangerous to the Ai, begin fleeing
                    PlayerCharacter playerToFlee = CheckClosestMeanPlayer();
                    // These checks run even after SUPER_FLEE was just chosen and can overwrite it.
                    // A dangerous opponent switches to PLAYER_FLEE; otherwise an item and then a
                    // chase may replace it, with the last assignment winning.
                    if (playerToFlee != null)
                    {
                        currentDecision = AIDecision.PLAYER_FLEE;
                        playerTargeted = playerToFlee;
                        commitDecisionTimer.Reset();
                    }                
                    else //Player check
                    {
                        //If there is an item, sets it to ITEM_TARGET
                        if(gameManager.spawnedItems.Count != 0 && difficulty != AIDifficulty.EASY)
                        {
                            // EASY never seeks items. Other difficulties take the first non-null
                            // item in list order, not the closest one.
                            foreach (Item item in gameManager.spawnedItems)
                            {
                                if (item != null)
                                {
                                    itemTargeted = item;
                                    currentDecision = AIDecision.ITEM_TARGET;
                                    break;
                                }
                            }
                        }

                        // A chase starts when the AI holds a GoldPack, ScatterGun, IceyGun or
                        // SpikeHelmet, or always on HARD. A BubbleGun alone does not start one,
                        // though it keeps an existing chase going. A chase overrides an item
                        // choice made just above.
                        if (pChar.playerItems != null && (pChar.playerItems.GoldPack || pChar.playerItems.gunMode == GunMode.ScatterGun || pChar.playerItems.gunMode == GunMode.IceyGun 
                            || pChar.playerItems.SpikeHelmet) || difficulty == AIDifficulty.HARD)
                        {
                            PlayerCharacter playerToChase = GetClosestPlayer();
                            if (playerToChase != null)
                            {
                                currentDecision = AIDecision.PLAYER_TARGET;
                                playerTargeted = playerToChase;
                                commitDecisionTimer.Reset();
                            }                                
                        }

                    }
                    break;
            }

            // Ghosts skip screen correction, shooting and dashing; only non-ghost players run this
            // block.
            if (!(GetComponent<GhostPlayer>() != null && GetComponent<GhostPlayer>().enabled))
            {
                SaveWhenOut();

                // The AI fires on every tick of a burst. The burst ends when actuallyShootingTimer
                // runs out, after which the idle period is re-rolled and counting restarts.
                if (idleShootingTimer.Over())
                {
                    actuallyShootingTimer.Update(Time.deltaTime);
                    if (actuallyShootingTimer.Over())
                    {
                        switch (difficulty)
                        {
                            case AIDifficulty.EASY:
                                idleShootingTimer.period = Random.Range(2f, 4f);
                                break;
                            case AIDifficulty.NORMAL:
                                idleShootingTimer.period = Random.Range(1f, 2f);                                
                                break;
                        }
                        idleShootingTimer.Reset();
                    }

                    //Using auto-aim, points bullet towards it's general direction
                    m_Attack = GetComponent<PlayerActions>().AutoAim(Vector3.right, 5f, true);
                    if (m_Attack == Vector3.right)
                    {
                        m_Attack = Vector3.zero;
                    }
                }
                else
                {
                    // Quiet phase: there is no attack, idle time accumulates, and the burst timer
                    // is held at its start.
                    m_Attack = Vector3.zero;
                    idleShootingTimer.Update(Time.deltaTime);
                    actuallyShootingTimer.Reset();
                }


                //Dash priority down here
                Vector3 dashDirection = CheckForDash();
                // Two-step dash. On the tick a target is first seen, m_Dash is raised and the
                // heading is stored; movement is held at zero on ticks where a target is still
                // seen. Once dashWaitTimer runs for dashReaction seconds, the stored heading
                // becomes direction and the queue is cleared. New sightings are ignored while a
                // heading is queued.
                if (dashDirection != Vector3.zero)//Something worth dashing at
                {
                    if (dashingTargetPlayer != null && nextDashDirection == Vector3.zero)
                    {
                        //If you SEE something, dash next time you can
                        //Change direction to dash direction in chosen directional period time
                        nextDashDirection = dashDirection;
                        m_Dash = true;
                        direction = direction.withY(0);
                        //Starts dash timer, when it overs stop any directional path
                        dashWaitTimer.Reset();
                    }
                    if (nextDashDirection != Vector3.zero)
                    {
                        //Stop any movement, only go towards dash direction
                        direction = Vector3.zero;
                    }
                }
                // Runs every tick, including ticks without a sighting, so the wait counts from the
                // reset above.
                dashWaitTimer.Update(Time.deltaTime);
                if(dashWaitTimer.Over() && (nextDashDirection != Vector3.zero))
                {
                    direction = nextDashDirection;
                    nextDashDirection = Vector3.zero;
                }
            }
            else
            {
                m_Attack = Vector3.zero;
            }


            //Ghost priority check
            if(GetComponent<GhostPlayer>() != null && GetComponent<GhostPlayer>().enabled)
            {
                // Ghosts always attack straight down, discarding any m_Attack chosen earlier.
                m_Attack = Vector3.down;
                GetComponent<GhostPlayer>().Move(direction.x, true, direction.y, m_Attack, m_Dash, m_Jump);
            }
            else if (GetComponent<PlayerCharacter>() != null && GetComponent<PlayerCharacter>().enabled)
            {
                // Both Move calls take x movement, a constant true, y movement, attack, dash and
                // jump in that order.
                GetComponent<PlayerCharacter>().Move(direction.x, true, direction.y, m_Attack, m_Dash, m_Jump);
            }           


            //Finally, resets bools after finishing controlling
            {
                // Clearing here makes m_Dash a one-tick request; whatever raised it earlier in
                // this tick has already reached Move.
                m_Dash = false;
            }
        }
    }
}
