/*
 * Chooses the Spine skeleton animation for a player character each time AnimationUpdate is called,
 * and shows or hides the arm and gun meshes to match. The choice runs down a priority chain:
 * respawn or intro first, then grounded states, then airborne states, and within each group the
 * earlier branch wins. Inputs are the horizontal move value, a reactor value and an attack
 * direction, read together with flags and timers on PlayerCharacter. A dust timer kept across
 * calls paces the dust effect while walking.
 */
using UnityEngine;

using Spine;

namespace Splash
{
    public class PlayerAnim : MonoBehaviour
    {
        public PlayerCharacter player;
        public PlayerItems playerItems;
        public Spine.Unity.SkeletonAnimation skeletonAnim;
        public Arm armController;
        /// <summary>
        /// Kept across calls, so dust pacing continues from one frame to the next; it only advances
        /// on frames where the player is walking on the ground.
        /// </summary>
        private Chronometer dustTimer = new Chronometer(-1, 0.2f);

        // Use this for initialization
        void Start()
        {
            // Replaces any inspector-assigned references with components on the same GameObject;
            // if PlayerCharacter is absent, AnimationUpdate does nothing.
            player = GetComponent<PlayerCharacter>();
            playerItems = GetComponent<PlayerItems>();
        }

        // Update is called once per frame
        void Update()
        {

        }
        void FixedUpdate()
        {

        }
        /// <summary>
        /// The arm mesh is toggled only when m_ArmAnim exists, but a missing gun is first created
        /// through setupGun, so the gun renderer is always toggled.
        /// </summary>
        public void SetArmActive(bool active)
        {
            if(armController.m_ArmAnim != null)
                armController.m_ArmAnim.GetComponent<MeshRenderer>().enabled = active;
            if (armController.gun == null)
            {
                armController.setupGun();
            }
            armController.gun.GetComponent<MeshRenderer>().enabled = active;
        }
        //use this for player side states!
        public void AnimationUpdate(float move, float reactor, Vector3 attack)
        {
            
            if (player != null)
            {
                //state handling
                if (player.isRespawning || (player.gameManager != null && player.gameManager.Intro))
                {
                    // Respawn and intro override every grounded and airborne state.
                    SetArmActive(true);
                    skeletonAnim.AnimationName = "idle";
                    if (player.gameManager != null && player.gameManager.Intro)
                    {
                        // During the intro the sign of attack.x sets facing: attack.x = -0.3 while
                        // facing right flips the player and mirrors Clouds to x = -1.5 and
                        // BodyPart to x = -1. An attack.x of zero leaves facing as it is.
                        if (attack.x < 0 && player.m_FacingRight)
                        {
                            player.Flip();
                            transform.Find("Clouds").localScale = new Vector3(-1.5f, 1.5f, 1);
                            transform.Find("BodyPart").localScale = new Vector3(-1, 1, 1);
                        }
                        else if (attack.x > 0 && !player.m_FacingRight)
                        {
                            player.Flip();
                            transform.Find("Clouds").localScale = new Vector3(1.5f, 1.5f, 1);
                            transform.Find("BodyPart").localScale = new Vector3(1, 1, 1);
                        }
                    }
                }
                else if (player.grounded)
                {
                    // if gold pack
                    if (playerItems != null && playerItems.GoldPack)
                    {
                        SetArmActive(true);
                        skeletonAnim.AnimationName = "goldpack";
                    }
                    else
                    {
                        // The arm is hidden during superPrep. This runs before the skeletonAnim
                        // null check, so arm visibility still updates when there is no skeleton.
                        SetArmActive(!player.superPrep);
                        if (skeletonAnim == null) return;
                        // Bounce state
                        if (player.dashed || player.iceyDashed)
                        {
                            skeletonAnim.AnimationName = "bounce";
                        }
                        // Walking states
                        else if (move > 0.1f || move < -0.1f)
                        {
                            // dust gen
                            if (dustTimer.Over())
                            {
                                //play fx
                                if (player != null
                                    && player.charaName != CharaName.DJINN
                                    && player.charaName != CharaName.MECHANICA)
                                {
                                    GetComponent<PlayerFX>().dustFX();
                                }
                                dustTimer.Reset();
                            }
                            else
                            {
                                dustTimer.Update(Time.deltaTime);
                            }

                            // Moving toward the facing side plays walk. move = 0.5 while facing
                            // left plays walkback.
                            if (((move > 0.1f && player.m_FacingRight) ||
                            (move < -0.1f && !player.m_FacingRight)))
                            {
                                skeletonAnim.AnimationName = "walk";
                            }
                            else if (((move > 0.1f && !player.m_FacingRight) ||
                            (move < -0.1f && player.m_FacingRight)))
                            {
                                skeletonAnim.AnimationName = "walkback";
                            }
                        }
                        // shoot state
                        else if (attack != Vector3.zero && !player.shootAnimTimer.Over())
                        {
                            skeletonAnim.AnimationName = "shoot";
                        }
                        // idle state
                        else if (move < 0.1f && move > -0.1f)
                        {
                            // At exactly move = ±0.1 with no shoot, no branch matches and the
                            // previous animation name stays.
                            skeletonAnim.AnimationName = "idle";
                        }
                    }
                }
                else // in the air
                {
                    // In the air the gold pack comes first, then stomp prep while stompPrepTimer
                    // runs, then the dash itself.
                    if (skeletonAnim == null) return;
                    if (playerItems != null && playerItems.GoldPack)
                    {
                        SetArmActive(true);
                        skeletonAnim.AnimationName = "goldpack";
                    }
                    // stomp prep state
                    else if(!player.stompPrepTimer.Over() && player.hasPrep && !player.dashing && !player.stopDash)
                    {
                        SetArmActive(false);
                        skeletonAnim.AnimationName = "dashprep";
                        
                    }
                    // stomp state
                    else if (player.dashing && !player.stopDash)
                    {
                        SetArmActive(false);
                        skeletonAnim.AnimationName = "dash";
                    }
                    else if (player.superPrep)
                    {
                        // superPrep hides the arm but keeps whatever animation is already playing.
                        SetArmActive(false);
                    }
                    // jetburst state
                    else if (reactor > 0.5f)
                    {
                        SetArmActive(true);
                        // With reactor above 0.5, jetburst plays while jumpTimer runs, then jet.
                        if (!player.jumpTimer.Over())
                        {
                            skeletonAnim.AnimationName = "jetburst";
                        }
                        // jet state
                        else
                        {
                            skeletonAnim.AnimationName = "jet";
                        }
                    }
                    // fall state
                    else
                    {
                        // Fall is the airborne fallback when no other flag or input applies.
                        SetArmActive(true);
                        skeletonAnim.AnimationName = "fall";
                    }
                }

            }

        }
    }
}
