/*
 * A stomp button for the casino slot machine. A dashing player's foot entering its trigger calls
 * PressButton, which drops the platform, plays the activated animation, updates the label and
 * starts the machine through the parent CasinoManager. After that animation the label shows
 * loading until ActivateButton raises the platform back to its starting height and makes it
 * pressable again.
 */
using Spine.Unity;
using UnityEngine;

namespace Splash
{
    public class SlotPlatform : MonoBehaviour
    {
        private CasinoManager casinoManager;
        [SerializeField]
        private SkeletonAnimation m_Anim;
        /// <summary>
        /// Height recorded in Start, where the rise stops.
        /// </summary>
        private float originY;
        private bool falling;
        private float fallingSpeed = 30f;
        private float lowerY = -2f;
        public TextMesh platformText;
        private bool activating;
        private Chronometer activatedAnimTimer = new Chronometer(-1f, 0f);
        private float activateSpeed = 2f;
        /// <summary>
        /// Cleared by PressButton and set again only when the rise reaches originY, so a press
        /// during a spin does nothing.
        /// </summary>
        private bool readyToSpin = true;

        void Start()
        {
            originY = transform.position.y;
            // The platform must be a child of the object holding CasinoManager; the timer period
            // is the activated animation's length.
            casinoManager = transform.parent.GetComponent<CasinoManager>();
            activatedAnimTimer.period = m_Anim.skeletonDataAsset.GetSkeletonData(true).FindAnimation("activated").duration;
            platformText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.casino_air_stomp) + "\n" + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.casino_to_spin);
        }

        public void ActivateButton()
        {
            activating = true;
        }

        void Update()
        {
            if (falling)
            {
                // Falls at 30 units per second and clamps at lowerY: from y 0 at 60 frames per
                // second it moves 0.5 per frame and snaps from -2.5 to -2 on the fifth frame.
                transform.position -= new Vector3(0, fallingSpeed * Time.deltaTime, 0);
                if (transform.position.y < lowerY)
                {
                    falling = false;
                    transform.position = new Vector3(transform.position.x, lowerY, transform.position.z);
                }
            }

            if (activating)
            {
                // Rises at 2 units per second, so from -2 back to an origin of 0 takes about one
                // second, then snaps to originY.
                transform.position += new Vector3(0, activateSpeed * Time.deltaTime, 0);
                if (transform.position.y > originY)
                {
                    activating = false;
                    readyToSpin = true;
                    m_Anim.AnimationName = "idle";
                    platformText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.casino_air_stomp) + "\n" + SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.casino_to_spin);
                    TextOutline.UpdateOutlines(platformText);
                    transform.position = new Vector3(transform.position.x, originY, transform.position.z);
                }
            }
            activatedAnimTimer.Update(Time.deltaTime);
            // The animation name check makes this switch happen once per press, though the timer
            // is updated every frame.
            if (activatedAnimTimer.Over() && m_Anim.AnimationName == "activated")
            {
                m_Anim.loop = true;
                m_Anim.AnimationName = "inactive";
                platformText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.casino_loading) + "\n";
                TextOutline.UpdateOutlines(platformText);
            }
        }

        public void PressButton(PlayerCharacter pChar = null)
        {
            if (readyToSpin == true)
            {
                if (pChar != null)
                {
                    // pChar defaults to null; when a player is given, its dash is stopped.
                    pChar.stopDashFunction(true);
                }
                falling = true;
                readyToSpin = false;
                m_Anim.loop = false;
                m_Anim.AnimationName = "activated";
                activatedAnimTimer.Reset();
                platformText.text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.casino_spinning) + "\n";
                TextOutline.UpdateOutlines(platformText);
                casinoManager.ActivateSlotMachine();
            }
        }

        void OnTriggerEnter2D(Collider2D collider)
        {
            // Matches the collider by object name, then reads the player from its Foot; only a
            // dash in progress or a finished dash presses the button.
            if (collider.gameObject.name == "Foot")
            {
                PlayerCharacter pCharacter = collider.gameObject.GetComponent<Foot>().m_Player;
                if (pCharacter.dashing || pCharacter.dashed)
                {
                    PressButton(pCharacter);
                }
            }
        }
    }
}
