/*
 * Shows a boss letter with the Gwa or Ha skin and turns it into a falling fireball once
 * SetTransition is called. The letter clip plays with no timer running, since Update only advances
 * animTimer in the TRANSITION state. SetTransition gives the letter a random tilt and plays the
 * transform clip once. When that clip's time is up, Update spawns a tracking boss fireball at the
 * letter's position heading down, then destroys the letter.
 */
using Spine.Unity;
using UnityEngine;

namespace Splash {
    public class BigBossLetter : MonoBehaviour {

        private enum LetterState {LETTER, TRANSITION, EXPLODE}
        /// <summary>
        /// Starts as LETTER, the default enum value, in which Update does nothing.
        /// </summary>
        private LetterState state;

        public enum Letter {GWA, HA}
        public Letter letter;

        private SkeletonAnimation m_Anim;

        private Chronometer animTimer = new Chronometer(-1f, 2.5f);
        private bool isLetter = true;

        [SerializeField] private Fireball fireballPrefab;

        void Start() {
            m_Anim = GetComponent<SkeletonAnimation>();
            switch(letter) {
                case Letter.GWA:
                    m_Anim.skeleton.SetSkin("Gwa");
                    break;
                case Letter.HA:
                    m_Anim.skeleton.SetSkin("Ha");
                    break;
            }
            m_Anim.AnimationName = "letter";
            animTimer.period = m_Anim.GetAnimDuration("letter");
            animTimer.Reset();
        }

        public void SetTransition() {
            // The random tilt is between 0 and 180 degrees around z.
            transform.eulerAngles = Vector3.forward * Random.Range(0f, 180f);
            isLetter = false;
            m_Anim.loop = false;
            m_Anim.AnimationName = "transform";
            animTimer.period = m_Anim.GetAnimDuration("transform");
            animTimer.Reset();
            state = LetterState.TRANSITION;
        }

        void Update() {
            switch(state) {
                case LetterState.TRANSITION:
                    animTimer.Update(Time.deltaTime);
                    if (animTimer.Over()) {
                        Fireball ball = Instantiate(fireballPrefab);
                        ball.IsBoss = true;
                        ball.Tracking = true;
                        ball.direction = Vector2.down;
                        ball.transform.position = transform.position;
                        ball.transform.localScale = Vector3.one;
                        ball.speed = 3f;
                        Destroy(gameObject);
                        state = LetterState.EXPLODE;
                    }
                    break;
            }
        }
    }
}
