/*
 * Adapts the shared player character to arcade play. Start caches the arcade game manager and, for
 * three arcade modes, sets longer achievement validation times. Boss bodies and hands, super-boss
 * colliders and the laser cannon push the player away through HitBomb or a direct velocity change.
 * A bubble capture and its RemoveBubble counterpart switch the player between trapped and free,
 * and they also notify the parent Couple in team versus. SetGhostMode hands control to a
 * GhostPlayer component and removes this script.
 */
using UnityEngine;

namespace Splash
{
    public class ArcadePlayerCharacter : PlayerCharacter
    {
        ArcadeGameManager arcadeGameManager;

        protected override void Start()
        {
            base.Start();

            // arcadeGameManager stays null when the game manager is not an ArcadeGameManager.
            if (gameManager != null && gameManager is ArcadeGameManager)
            {
                arcadeGameManager = gameManager.GetComponent<ArcadeGameManager>();
            }

            if (ArcadeManager.instance != null)
            {
                switch (ArcadeManager.instance.arcadeIndex)
                {
                    case ArcadeIndex.SERENG_TARGET:
                    case ArcadeIndex.STORM_TARGET:
                    case ArcadeIndex.MECHANICA_CORRIDOR:
                        // These three modes get the same validation times; every other arcade
                        // index keeps the values set by base.Start.
                        playerAchievement.inAirValidationTime = 15f;
                        playerAchievement.outCameraValidationTime = 10f;
                        playerAchievement.groundValidationTime = 15f;
                        break;
                }
            }
        }

        public override void UpdateDeathStat()
        {
            // Death statistics are not updated while the arcade game manager is transitioning.
            if (arcadeGameManager.transitioning == false)
            {
                base.UpdateDeathStat();
            }

        }

        protected override void ManageOtherCollision(GameObject collidingObject)
        {
            if (collidingObject.layer == LayerMask.NameToLayer("Boss"))
            {
                Debug.Log("BOSS COLLISION WITH: " + collidingObject.name);
                if (collidingObject.GetComponent<BigBoss>() != null || collidingObject.GetComponent<BigBossHand>() != null)
                {
                    // Points from the boss toward the player, so the hit pushes the player away,
                    // and its length is passed as the hit distance.
                    Vector3 direction = centerPosition - collidingObject.transform.position;
                    HitBomb(direction.normalized, direction.magnitude, PlayerNumber.P4, false, false, false, true);
                }

                if (collidingObject.GetComponent<SuperBossCollision>())
                {
                    SuperBoss boss = collidingObject.GetComponent<SuperBossCollision>().super;
                    Vector3 direction = centerPosition - boss.transform.position;
                    // Direction is taken from the SuperBoss transform, not the collider, and the
                    // distance argument is zero.
                    HitBomb(direction.normalized, 0, PlayerNumber.P4, false, false, true, true);
                }
            }

            if (collidingObject.layer == LayerMask.NameToLayer("BossLaser"))
            {
                // Climbs three parents from the laser collider to reach the object whose name
                // identifies the cannon.
                GameObject bossObject = collidingObject.transform.parent.parent.parent.gameObject;
                Debug.Log("LASER ROOT NAME: " + bossObject.name);
                if (bossObject.name == "LaserCanonWata")
                {
                    // Mirror mode, the gold pack or any remaining invincibility makes the laser
                    // have no effect.
                    if (playerItems.MirrorMode || playerItems.GoldPack || currentInvincible > 0)
                    {
                        return;
                    }
                    else
                    {

                        // Launches the player directly away from the cannon at speed 50 and stores
                        // the same vector as the water-jet velocity, with the jet and hit timers
                        // restarted.
                        m_PlayerPhysics.SetVelocity((Vector2)(centerPosition - bossObject.transform.position).normalized * 50, 3);
                        hitWataType = GunMode.LaserCanon;
                        waterJetTimer.Reset();
                        waterJetVelocity = (Vector2)(centerPosition - bossObject.transform.position).normalized * 50;
                        playerFX.SpawnStar();
                        hitTimer.Reset();
                        if (superManager != null)
                        {
                            superManager.Hit(GunMode.LaserCanon);
                        }
                        return;
                    }
                }

            }

        }

        protected override void ManageBubbleCollision(GameObject collidingObject)
        {
            // Capture needs a collider whose name contains "Bubble", on a non-default layer, while
            // the player is neither preparing a super nor icey.
            if (collidingObject.name.Contains("Bubble") && collidingObject.layer != 0 && !superPrep && !icey)
            {
                BubbleWata otherBubble = collidingObject.GetComponent<BubbleWata>();

                // Skips bubbles already holding someone, the player's own bubbles, and captures
                // while invincible or already in a bubble.
                if (otherBubble.stuckPlayer != null || currentInvincible > 0 || bubble != null || otherBubble.playerNumber == playerNumber)
                {
                    return;
                }

                // The bubble's owner is recorded as the killer in case this capture ends in a
                // death.
                killerPlayer = otherBubble.playerNumber;
                isInBubble = true;

                superCollide = otherBubble.isSuper;
                superCollideTimer.Reset();

                // Kinematic mode and the disabled main box keep physics from moving or hitting the
                // player while trapped.
                m_PlayerPhysics.SetKinematic(true);

                if (waggle != null)
                {
                    waggle.gameObject.SetActive(true);
                    waggle.loop = true;
                    waggle.AnimationName = "waggle";
                    waggle.ResetAnimation(true);
                }
                m_PlayerPhysics.mainBox.enabled = false;

                bubble = otherBubble;
                otherBubble.SetStuckPlayer(this);

                otherBubble.finalScale = 0.3f;

                // Escape-input counters restart from zero for each new capture.
                joyBubbleCount = 0;
                previousBubbleJoyDir = 0f;

                if (gameManager != null && gameManager.gameData.versusMode == VersusMode.TeamVersus && transform.parent != null)
                    transform.parent.GetComponent<Couple>().inBubble(playerNumber, otherBubble);
            }
        }

        public override void RemoveBubble()
        {
            // Returning early when no bubble is held makes repeated calls harmless.
            if (bubble == null)
                return;

            if (gameManager.gameData.versusMode == VersusMode.TeamVersus && transform.parent != null)
            {
                transform.parent.GetComponent<Couple>().outBubble((int)playerNumber);
                // In team versus, the bubble's DistanceJoint2D is removed before the bubble
                // bursts.
                Destroy(bubble.GetComponent<DistanceJoint2D>());
            }

            isInBubble = false;
            m_PlayerPhysics.SetKinematic(false);
            bubble.stuckPlayer = null;
            bubble.Explosion();
            bubble = null;
            // Undoes the capture state: physics, the collider, foot contact and the waggle
            // animation are restored.
            GetComponent<BoxCollider2D>().enabled = true;
            previousBubbleJoyDir = 0f;
            m_Foot.foot = 0;
            if (waggle != null)
            {
                waggle.gameObject.SetActive(false);
            }
        }

        public override void SetGhostMode()
        {
            shadow.SetActive(false);

            clouds.gameObject.SetActive(true);

            // Falls back to finding the object named "GameManager" when no game manager was
            // assigned.
            if (gameManager == null)
            {
                gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            }

            // playerNumber minus one indexes the per-player character and control arrays.
            GetComponent<GhostPlayer>().charaName = gameManager.gameData.characters[(int)playerNumber - 1];
            GetComponent<GhostPlayer>().playerNumber = playerNumber;
            GetComponent<GhostPlayer>().teamNumber = teamNumber;
            GetComponent<GhostPlayer>().joystickNumber = gameManager.gameData.controls[(int)playerNumber - 1];
            GetComponent<GhostPlayer>().inputType = inputType;
            GetComponent<GhostPlayer>().enabled = true;

            // The super manager, collision handler and this script are destroyed, so from here
            // GhostPlayer alone drives the object.
            Destroy(superManager);
            Destroy(playerCollisions);
            Destroy(this);
        }
    }
}
