/*
 * Chooses the Spine animation name for a title-screen character each time AnimationUpdate is given
 * the horizontal move, reactor input and attack direction. On the ground it picks bounce after a
 * dash, walk or walkback when moving, shoot while attacking, or idle. In the air it picks
 * dashprep, dash, jet or jetburst, or fall, hiding the arm and gun during the dash phases. Nothing
 * changes when the player or m_Anim is missing.
 */
using UnityEngine;
using Spine.Unity;

namespace Splash{ 
public class MenuPlayerAnim : MonoBehaviour {
    public MenuPlayerCharacter player;
    public SkeletonAnimation m_Anim;
    public Arm armController;

    Chronometer dustTimer = new Chronometer(-1f, 0.2f);

    void Start ()
    {
        player = GetComponent<MenuPlayerCharacter>();
    }

    void Update () {}
    void FixedUpdate () {}

    public void setArmActive(bool active)
    {
        // Sets the gun up on first use, so its renderer can be toggled along with the arm's first
        // child.
        armController.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = active;
        if (armController.gun == null)
            armController.setupGun();
        armController.gun.GetComponent<MeshRenderer>().enabled = active;
    }

    public void AnimationUpdate(float move, float reactor, Vector3 attack)
    {
        if (player != null)
        {
            if (player.grounded)
            {
                if (m_Anim == null)
                    return;
                if (player.dashed)
                {
                    m_Anim.AnimationName = "bounce";
                }
                else if (move > 0.1f || move < -0.1f)
                {
                    // While moving, dust plays each time the timer runs out, and then the timer
                    // restarts. Otherwise the timer advances by the frame time. DJINN and
                    // MECHANICA never make dust.
                    if (dustTimer.Over())
                    {
                        if (player != null && player.charaName != CharaName.DJINN && player.charaName != CharaName.MECHANICA)
                        {
                            GetComponent<PlayerFX>().dustFX();
                        }
                        dustTimer.Reset();
                    }
                    else
                    {
                        dustTimer.Update(Time.deltaTime);
                    }
                    // Walk means moving the way the character faces. For example, move 0.5 while
                    // facing left gives walkback.
                    if ((move > 0.1f && player.m_FacingRight) || (move < -0.1f && !player.m_FacingRight))
                    {
                        m_Anim.AnimationName = "walk";
                    }
                    else if ((move > 0.1f && !player.m_FacingRight) || (move < -0.1f && player.m_FacingRight))
                    {
                        m_Anim.AnimationName = "walkback";
                    }
                }
                else
                {
                    // Shoot needs a nonzero attack and a running shootAnimTimer. At exactly ±0.1,
                    // neither this branch nor the walk branch applies, so the animation stays as
                    // it was.
                    if (attack != Vector3.zero && !player.shootAnimTimer.Over())
                    {
                        m_Anim.AnimationName = "shoot";
                    }
                    else if (move < 0.1f && move > -0.1f)
                    {
                        m_Anim.AnimationName = "idle";
                    }
                }
            }
            else
            {
                if (m_Anim == null)
                    return;
                // Dash preparation shows while the stomp-prep timer runs, hasPrep is set, and no
                // dash is active or stopped.
                if (!player.stompPrepTimer.Over() && player.hasPrep && !player.dashing && !player.stopDash)
                {
                    setArmActive(false);
                    m_Anim.AnimationName = "dashprep";
                }
                else if (player.dashing && !player.stopDash)
                {
                    setArmActive(false);
                    m_Anim.AnimationName = "dash";
                }
                else if (reactor > 0.5f)
                {
                    setArmActive(true);
                    if (!player.jumpTimer.Over())
                    {
                        m_Anim.AnimationName = "jetburst";
                    }
                    else
                    {
                        m_Anim.AnimationName = "jet";
                    }
                }
                else
                {
                    setArmActive(true);
                    m_Anim.AnimationName = "fall";
                }
            }
        }
    }
}
}
