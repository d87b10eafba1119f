/*
 * Gimmicks read the manager's levelGimmick flag into isActive at Start and give subclasses an
 * empty PlayerFall hook; DeathStat pairs a death type with a water death number.
 */
using UnityEngine;

namespace Splash {
    public class LevelGimmick : MonoBehaviour {
        protected GameManager gameManager;

        public bool isActive;

        protected virtual void Start() {
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            isActive = gameManager.gameData.levelGimmick;
        }

        public virtual void PlayerFall() {

        }
    }

    [System.Serializable]
    public struct DeathStat {
        public DeathType deathType { get; set; }
        
        public int waterDeathType { get; set; }
    }
}
