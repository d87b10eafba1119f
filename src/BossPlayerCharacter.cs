/*
 * Adapts the arcade player to a boss fight. Each frame the super bar is filled from the damage the
 * boss has taken, less the supers already used. Water from a player that reaches this character
 * counts as a hit on the boss lifebar and can charge the shooter's super. Movement input is
 * ignored once the game manager reports the game exited.
 */
using UnityEngine;

namespace Splash {
    public class BossPlayerCharacter : ArcadePlayerCharacter {

        public BossLifebar bossLifebar;

        public int superNmb;
        public const float totalSuperNmb = 2.2f;

        protected override void Update() {
            base.Update();

            if (superManager != null) {
                // superUse is read from the achievement tracker each frame, and a negative value
                // is raised to 0.
                superNmb = GetComponent<PlayerAchievement>().superUse;
                if (superNmb < 0) {
                    superNmb = 0;
                }
                // Fill is the share of the boss's life lost, scaled to 2.2 bars, minus the supers
                // already used. For example, half the life left gives 1.1. After one super that
                // leaves 0.1. With no supers used it is capped at 1.
                float currentSuperFill = 1 - bossLifebar.currentLife / bossLifebar.totalLife;
                currentSuperFill *= totalSuperNmb;
                // The cap applies whenever the remaining fill reaches 1. For example, no life left
                // gives 2.2, and with one super used the resulting 1.2 becomes 1.
                if(currentSuperFill - superNmb < 1) {
                    currentSuperFill -= superNmb;
                } else {
                    currentSuperFill = 1;
                }
                superManager.m_SuperBar.SetBarFill(currentSuperFill);
            }
        }


        /// <summary>
        /// Ignores objects with no Wata, rain, and CanonWater. A mega shot always sets the hit
        /// type. An ordinary shot is dropped while hitTimer runs after a MEGA or BOMB hit, so it
        /// cannot replace that stronger hit.
        /// </summary>
        protected override void ManageWataCollision(GameObject collidingObject) {
            base.ManageWataCollision(collidingObject);
            var wataAttacked = collidingObject.GetComponent<Wata>();
            if (wataAttacked == null) {
                return;
            }
            if (wataAttacked.isRain) {
                // NOTHING
            } else {
                if (collidingObject.GetComponent<CanonWater>() == null) {
                    if (wataAttacked.isMega) {
                        hitWataType = wataAttacked.playerGunMode;
                    } else {
                        if (hitTimer.Over() || (lastTypeWater != HitType.MEGA && lastTypeWater != HitType.BOMB)) {
                            this.lastTypeWater = HitType.DEFAULT;
                            hitWataType = wataAttacked.playerGunMode;
                        } else {
                            return;
                        }
                    }
                    // Touch point when touched by another player
                    if (wataAttacked.originPlayerNumber != PlayerNumber.NONE) {
                        if (gameManager != null) {
                            gameManager.UpdateWataStat(wataAttacked.originPlayerNumber - 1, touched: true);
                            playerAchievement.wataHit += 1;
                            // The players array is indexed by player number minus one. The
                            // shooter's super charges only if that player and its SuperManager
                            // exist, the shooter is not this character and it is not already in
                            // super mode.
                            if (gameManager.players[(int)wataAttacked.originPlayerNumber - 1] != null 
                                && gameManager.players[(int)wataAttacked.originPlayerNumber - 1].GetComponent<SuperManager>() != null 
                                && wataAttacked.originPlayerNumber != playerNumber 
                                && !gameManager.players[(int)wataAttacked.originPlayerNumber - 1].GetComponent<SuperManager>().superMode) {
                                gameManager.players[(int)wataAttacked.originPlayerNumber - 1].GetComponent<SuperManager>().Shoot(wataAttacked.playerGunMode);
                            }
                        }
                        // The boss is hit for any shot that has an owner, even when no game
                        // manager is set.
                        bossLifebar.Hit(hitWataType);
                    }
                }
            }
        }

        /// <summary>
        /// Input is dropped once the game has exited.
        /// </summary>
        public override void Move(float move, bool superButton, float reactor, Vector3 attack, bool dashPrepButton, bool jump) {
            if (gameManager.Exited)
                return;
            base.Move(move, superButton, reactor, attack, dashPrepButton, jump);
        }
    }
}
