/*
 * Runs a side-scrolling corridor level that follows the first player. Each FixedUpdate it finds
 * which child CorridorScreen holds the player and moves the camera's movingPos relative to the
 * last known screen, within that screen's extends. It then shifts the moving objects by the
 * camera's change, starts idle pipes near the player and spawns an arc of targets the first time
 * the player passes each sentinel spawn point. Reaching lastPlatform passes the remaining time to
 * the arcade manager and exits the game. Nothing runs during the intro or after exit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Splash {
    public class MechanicaCorridorManager : LevelGimmick {


        [SerializeField]
        private CorridorScreen[] screens = null;
        public CorridorScreen currentScreen, previousScreen;

        private const int levelLength = 9;

        private ArcadeGameManager arcadeGameManager;

        private MovingCamera movingCamera;
        public GameObject[] movingObjects;

        private List<Pipe> pipes;

        [SerializeField] private GameObject corridorLevel;
        private PlayerCharacter targetPlayer;

        [SerializeField] GameObject[] sentiGunSpawnPoints;
        /// <summary>
        /// One flag per spawn point, so each point spawns targets only once.
        /// </summary>
        private bool[] sentiGunPointsUsed;

        [SerializeField] private MovingPlatform lastPlatform;

        protected override void Start() {
            base.Start();

            sentiGunPointsUsed = new bool[sentiGunSpawnPoints.Length];

            pipes = new List<Pipe>();
            foreach (Transform child in corridorLevel.transform) {
                if (child.GetComponent<Pipe>() != null) {
                    pipes.Add(child.GetComponent<Pipe>());
                }
            }


            movingCamera = Camera.main.GetComponent<MovingCamera>();

            // Replaces the serialized screens with this object's children; each child needs a
            // CorridorScreen because Contains is called on every entry.
            screens = new CorridorScreen[transform.childCount];
            for (var i = 0; i < transform.childCount; i++) {
                screens[i] = transform.GetChild(i).GetComponent<CorridorScreen>();
            }

            arcadeGameManager = gameManager.GetComponent<ArcadeGameManager>();


            // Only this first player drives the screens, camera, pipes and spawns.
            targetPlayer = gameManager.players[0].GetComponent<PlayerCharacter>();
        }

        protected void FixedUpdate()
        {
            if (gameManager.Exited || gameManager.Intro) {
                return;
            }
            UpdateCurrentScreen();
            // previousScreen keeps the last screen the player was on, so the camera stays anchored
            // to it while the player is between screens.
            if (currentScreen != null) {
                previousScreen = currentScreen;
            }
            UpdateCameraPosition();
            UpdatePipes();
            // Standing on lastPlatform ends the level and carries the remaining time over to the
            // arcade manager.
            if (targetPlayer.platform == lastPlatform) {
                arcadeGameManager.arcadeManager.finishMechanicaTime = false;
                arcadeGameManager.arcadeManager.remainingTime = gameManager.remainingTime;
                arcadeGameManager.ExitGame(null);
            }
            //Spawn sentinels
            for (int i = 0; i < sentiGunPointsUsed.Length ; i++) {
                if (i < sentiGunSpawnPoints.Length) {
                    if (sentiGunPointsUsed[i]) {
                        continue;
                    }
                    var camSize = Camera.main.Size();
                    // Points above camSize.y trigger once the player is both above them and past
                    // them in x. Points below -camSize.y trigger once the player is below and past
                    // them. All other points trigger once the player passes them in x.
                    if (sentiGunSpawnPoints[i].transform.position.y > camSize.y) {
                        if (targetPlayer.transform.position.y > sentiGunSpawnPoints[i].transform.position.y) {
                            if (targetPlayer.transform.position.x > sentiGunSpawnPoints[i].transform.position.x) {
                                SpawnSentinel();
                                sentiGunPointsUsed[i] = true;
                            }
                        }
                    } else if (sentiGunSpawnPoints[i].transform.position.y < -camSize.y) {
                        if (targetPlayer.transform.position.y < sentiGunSpawnPoints[i].transform.position.y) {
                            if (targetPlayer.transform.position.x > sentiGunSpawnPoints[i].transform.position.x) {
                                SpawnSentinel();
                                sentiGunPointsUsed[i] = true;
                            }
                        }
                    } else {
                        if (targetPlayer.transform.position.x > sentiGunSpawnPoints[i].transform.position.x) {
                            SpawnSentinel();
                            sentiGunPointsUsed[i] = true;
                        }
                    }
                }
            }
        }

        private void SpawnSentinel() {
            // Places five targets for the current difficulty on an arc around the player, with z
            // dropped. The offset (2 * size.x, 0) is rotated by -40, -20, 0, 20 and 40 degrees, so
            // every target lands on the player's positive-x side.
            Vector3 spawnPoint = targetPlayer.transform.position.to2();
            for (int i = -2; i <= 2; i++) {
                var target = Instantiate(arcadeGameManager.targets[(int)arcadeGameManager.arcadeManager.difficulty]);
                target.transform.position = spawnPoint + Quaternion.AngleAxis(i * 20, Vector3.forward) * (Vector3)(2f * Camera.main.Size().timesY(0));
                arcadeGameManager.currentTargets.Add(target);
            }
        }

        /// <summary>
        /// The last screen whose bounds hold the player wins. While the player respawns,
        /// currentScreen keeps its old value, and if no screen matches it becomes null.
        /// </summary>
        void UpdateCurrentScreen() {
            if (targetPlayer == null) {
                return;
            }
            if (targetPlayer.isRespawning)
            {
                return;
            }
            currentScreen = null;
            foreach (var screen in screens) {
                if (screen.Contains(targetPlayer.transform.position)) {
                    currentScreen = screen;
                }
            }
        }

        void UpdateCameraPosition() {
            var size = (Vector3)Camera.main.Size();
            foreach (var obj in movingObjects)
            {
                if (obj != null)
                {
                    // Parallax sprites slide across the level. With t = camera x / (2 * size.x) /
                    // 9, clamped to 0..1 by Lerp, the sprite sits at camera x + (half sprite width
                    // - size.x) when t is 0, so its left edge is size.x left of the camera. At t =
                    // 1, nine double widths along, it sits at camera x - (half width - size.x).
                    if (obj.GetComponent<Parrallax>() != null)
                    {
                        var objSize = obj.GetComponent<SpriteRenderer>().sprite.bounds.size;
                        obj.transform.position = obj.transform.position.withX(movingCamera.movingPos.x + Mathf.Lerp(1f, -1f, movingCamera.movingPos.x / (2 * size.x) / 9f) * (objSize.x / 2f - size.x));
                    }
                }
            }
            if (previousScreen == null) {
                return;
            } else {
                Vector3 screenPos = previousScreen.transform.position;
                Vector3 playerPos = targetPlayer.transform.position;
                Vector3 oldCameraMovingPos = movingCamera.movingPos;
                // Offset of the player from the screen center, clamped per side below. An extend
                // of 0 keeps the camera from moving past the center on that side, -1 or 1 lets it
                // go up to one size further, and any other value leaves that side unclamped. For
                // example, maxX 1, size.x 8 and a player 10 right of center give 8.
                Vector3 cameraDistToScreen = playerPos - screenPos;

                // Min x
                if (cameraDistToScreen.x < 0 && previousScreen.extends.minX == 0) {
                    cameraDistToScreen = cameraDistToScreen.timesX(0);
                }
                if (cameraDistToScreen.x < -size.x && previousScreen.extends.minX == -1) {
                    cameraDistToScreen = cameraDistToScreen.withX(-size.x);
                }

                // Min y
                if (cameraDistToScreen.y < 0 && previousScreen.extends.minY == 0) {
                    cameraDistToScreen = cameraDistToScreen.timesY(0);
                }
                if (cameraDistToScreen.y < -size.y && previousScreen.extends.minY == -1) {
                    cameraDistToScreen = cameraDistToScreen.withY(-size.y);
                }

                // Max x
                if (cameraDistToScreen.x > 0 && previousScreen.extends.maxX == 0) {
                    cameraDistToScreen = cameraDistToScreen.timesX(0);
                }
                if (cameraDistToScreen.x > size.x && previousScreen.extends.maxX == 1) {
                    cameraDistToScreen = cameraDistToScreen.withX(size.x);
                }
                // Max y
                if (cameraDistToScreen.y > 0 && previousScreen.extends.maxY == 0) {
                    cameraDistToScreen = cameraDistToScreen.timesY(0);
                }
                if (cameraDistToScreen.y > size.y && previousScreen.extends.maxY == 1) {
                    cameraDistToScreen = cameraDistToScreen.withY(size.y);
                }

                // Moving objects are shifted by the camera's change this step, so they keep their
                // place on screen. Parallax sprites were set from the old camera position above
                // and receive this shift as well.
                movingCamera.movingPos = screenPos + cameraDistToScreen;

                foreach (var obj in movingObjects) {
                    if (obj != null) {
                        obj.transform.position += movingCamera.movingPos - oldCameraMovingPos;
                    }
                }
            }
        }

        /// <summary>
        /// An idle pipe starts its splash once it is within one camera Size().x of the player
        /// horizontally.
        /// </summary>
        private void UpdatePipes()
        {
            if (targetPlayer != null) {
                foreach (var pipe in pipes) {
                    if (pipe.m_PipeState == Pipe.PipeState.IDLE) {
                        if (Mathf.Abs(targetPlayer.transform.position.x - pipe.transform.position.x) < movingCamera.GetComponent<Camera>().Size().x) {
                            pipe.BeginSplash();
                        }
                    }
                }
            }
        }
    }
}
