/*
 * Runs the game-over menu. ComeUp slides it from its starting height to y -2.5 over the come-up
 * timer, and only then do MoveUp, MoveDown and Confirm act on the child MenuEntry objects.
 * Selection wraps around the children. Confirming Continue asks the parent ArcadeScreenMenu to
 * continue and slides the menu back down, while Exit returns to the menu; both choices make the
 * menu ignore input afterwards.
 */
using UnityEngine;

namespace Splash {
    public class GameOverOptions : MonoBehaviour {
        private enum GameOverIndex { CONTINUE, EXIT }
        private GameOverIndex index;
        private MenuEntry[] entries;

        /// <summary>
        /// isActive is set only when the slide up finishes, so input during the slide does nothing.
        /// </summary>
        private bool comingUp, comingDown, isActive;
        private Chronometer comeUpTimer = new Chronometer(-1, 1.5f), comeDownTimer = new Chronometer(-1, 1.5f);
        private ArcadeScreenMenu arcadeScreenMenu;

        private float originY;
        private const float targetY = -2.5f;

        void Start() {
            originY = transform.localPosition.y;
            arcadeScreenMenu = transform.parent.GetComponent<ArcadeScreenMenu>();
            // One entry per child in child order, so child 0 maps to CONTINUE and child 1 to EXIT.
            entries = new MenuEntry[transform.childCount];

            for (var i=0; i<transform.childCount; i++) {
                entries[i] = transform.GetChild(i).GetComponent<MenuEntry>();
            }
        }

        void Update() {
            if (comingDown) {
                comeDownTimer.Update(Time.deltaTime);
                if (comeDownTimer.Over()) {
                    comingDown = false;
                } else {
                    transform.localPosition = transform.localPosition.withY(Mathf.Lerp(targetY, originY, comeDownTimer.Current()));
                }
            }

            if (comingUp) {
                comeUpTimer.Update(Time.deltaTime);
                if (comeUpTimer.Over()) {
                    comingUp = false;
                    isActive = true;
                    // The final frame places the menu exactly at targetY, which also sets x and z
                    // to zero.
                    transform.localPosition = Vector3.zero.withY(targetY);
                } else {
                    transform.localPosition = transform.localPosition.withY(Mathf.Lerp(originY, targetY, comeUpTimer.Current()));
                }
            }
        }

        public void ComeUp() {
            comeUpTimer.Reset();
            comingUp = true;
        }

        public void MoveDown() {
            if (isActive) {
                entries[(int)index].UnSelect(true);
                index++;
                // Wraps past the last child: with two entries, 1 + 1 = 2 goes back to CONTINUE.
                if ((int)index >= transform.childCount) {
                    index = GameOverIndex.CONTINUE;
                }
                entries[(int)index].Select(true);
            }
        }

        public void MoveUp() {
            if (isActive) {
                entries[(int)index].UnSelect(true);
                index--;
                // Moving up from CONTINUE gives -1, which wraps to the last child, EXIT when there
                // are two entries.
                if ((int)index < 0) {
                    index = (GameOverIndex)(transform.childCount - 1);
                }
                entries[(int)index].Select(true);
            }
        }

        public void Confirm() {
            if (isActive) {
                switch (index) {
                    case GameOverIndex.CONTINUE:
                        arcadeScreenMenu.ContinueAfterGameOver();
                        isActive = false;
                        comingDown = true;
                        // The slide down starts only after a Continue; Exit leaves the menu where
                        // it is.
                        comeDownTimer.Reset();
                        break;
                    case GameOverIndex.EXIT:
                        arcadeScreenMenu.GoBackToMenu();
                        isActive = false;
                        break;
                }
            }
        }
    }
}
