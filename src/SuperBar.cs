/*
 * Drives the special-power meter. Each frame Update clamps barFill, shows a skin per tenth of
 * fill, plays a short tick animation when the tenth changes, then picks a looping state animation
 * from the SuperManager's flags. Init must run before the first Update, since it is the only place
 * the skeleton is fetched.
 */
using UnityEngine;
using Spine.Unity;

namespace Splash
{
 public class SuperBar : MonoBehaviour
   {  
       public float barFill;
       public SuperManager m_SuperManager;
       public bool grey;
       
       SkeletonAnimation m_BarContainer;
       public SpriteRenderer button;
       public Sprite psButton;

       private int previousPercent;
       private bool ticking;

       private Chronometer newTickTimer = new Chronometer(-1f, 0.15f);

       public bool selected = true; 

       /// <summary>
       /// Shows the frozen animation once and hides the button when the super manager is disabled;
       /// m_SuperManager must be assigned before this call.
       /// </summary>
       public void Init()
       {
           m_BarContainer = GetComponent<SkeletonAnimation>();
           if (!m_SuperManager.enabled)
           {
               m_BarContainer.loop = false;
               m_BarContainer.AnimationName = TextLanguages.Instance.LocalizeAnimName("superbar_frozen");
               button.gameObject.SetActive(false);
           }
       }

       public void SetBarFill(float barfill)
       {
           barFill = barfill;
       }

       /// <summary>
       /// Same tenth-step mapping as the reserve bar, returned as a number, so 0.55 gives 50.
       /// </summary>
       private int GetSkinPercent()
       {
           var percent = 0;
           if (barFill >= 0.1f && barFill < 0.2f)
           {
               percent = 10;
           }
           else if (barFill >= 0.2f && barFill < 0.3f)
           {
               percent = 20;
           }
           else if (barFill >= 0.3f && barFill < 0.4f)
           {
               percent = 30;
           }
           else if (barFill >= 0.4f && barFill < 0.5f)
           {
               percent = 40;
           }
           else if (barFill >= 0.5f && barFill < 0.6f)
           {
               percent = 50;
           }
           else if (barFill >= 0.6f && barFill < 0.7f)
           {
               percent = 60;
           }
           else if (barFill >= 0.7f && barFill < 0.8f)
           {
               percent = 70;
           }
           else if (barFill >= 0.8f && barFill < 0.9f)
           {
               percent = 80;
           }
           else if (barFill >= 0.9f && barFill < 1)
           {
               percent = 90;
           }
           else if (barFill >= 1)
           {
               percent = 100;
           }
           return percent;
       }

       void Update() 
       {
           if (barFill > 1)
           {
               barFill = 1;
           }
           if (barFill < 0)
           {
               barFill = 0;
           }
           // Skin names here have no space, as in 50percent.
           var percentage = GetSkinPercent();
           m_BarContainer.skeleton.SetSkin(percentage + "percent");
           // previousPercent starts at 0, so an empty meter never ticks on the first frame; any
           // change, up or down, plays the tick once.
           if (percentage != previousPercent)
           {
               // Reaching 100 plays the ready voice only for players whose slot is not flagged in
               // gameData.ia, after checking that every component it uses is present.
               if (percentage == 100 && m_SuperManager != null && m_SuperManager.GetComponent<PlayerCharacter>() != null && m_SuperManager.gameManager != null && m_SuperManager.GetComponent<Player>() != null)
               {
                    if(!m_SuperManager.gameManager.gameData.ia[(int)m_SuperManager.GetComponent<Player>().playerNumber - 1])  
                        m_SuperManager.GetComponent<PlayerCharacter>().soundManager.PlayReadySuperVoice();
               }
               m_BarContainer.loop = false;
               m_BarContainer.AnimationName = TextLanguages.Instance.LocalizeAnimName("superbar_newtick");
               ticking = true;
               newTickTimer.Reset();
               previousPercent = percentage;
           }
           // Without an enabled super manager, the skin and tick still update, but no state
           // animation below is chosen.
           if (m_SuperManager == null || !m_SuperManager.enabled) return;
           // The state animation waits until the tick timer reports over, so the tick is not
           // replaced on the next frame.
           if (ticking)
           {
               newTickTimer.Update(Time.deltaTime);
               if (newTickTimer.Over())
               {
                   ticking = false;
               }
           }
           else
           {
               // Priority order: grey first, then super mode in use, then super ready, which alone
               // shows the button prompt.
               if (grey)
               {
                   m_BarContainer.loop = true;
                   m_BarContainer.AnimationName = TextLanguages.Instance.LocalizeAnimName("superbar_frozen");
                   button.gameObject.SetActive(false);
               }
               else if (m_SuperManager && m_SuperManager.superMode)
               {
                   m_BarContainer.loop = true;
                   m_BarContainer.AnimationName = TextLanguages.Instance.LocalizeAnimName("superbar_used");
                   button.gameObject.SetActive(false);
               }
               else if (m_SuperManager && m_SuperManager.superReady)
               {
                   m_BarContainer.loop = true;
                   m_BarContainer.AnimationName = TextLanguages.Instance.LocalizeAnimName("superbar_full");
                   button.gameObject.SetActive(true);
               }
               else
               {
                   m_BarContainer.loop = true;
                   m_BarContainer.AnimationName = TextLanguages.Instance.LocalizeAnimName("superbar_normal");
                   button.gameObject.SetActive(false);
               }
           }
       }
   }
}
