/*
 * At start, sets four platform animations to an idle variant coloured for each player slot.
 */
using UnityEngine;

namespace Splash {
    public class MechanicaManager : MonoBehaviour {
        [SerializeField]
        Spine.Unity.SkeletonAnimation[] platforms;
        GameManager gameManager;
        // Use this for initialization
        void Start() {
            gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
            // The loop is fixed at four, so platforms and teamNumber need at least four entries.
            // Team versus alternates two colours by slot parity. Otherwise the slot's team number
            // selects the colour, and team 0 leaves the animation as it is.
            for (int i = 0; i < 4; i++) {
                if(gameManager.gameData.versusMode == VersusMode.TeamVersus) {
                    platforms[i].AnimationName = "idle_" + GameConst.newPlayerColor[i % 2];
                }else {
                    if (gameManager.gameData.teamNumber[i] != 0) {
                        platforms[i].AnimationName = "idle_" + GameConst.newPlayerColor[gameManager.gameData.teamNumber[i] - 1];
                    }
                }
            }
        }
    }
}
