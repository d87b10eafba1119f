/*
 * Shows the reserve weapon. FixedUpdate clamps barFill to 0..1 and selects the frame skeleton's
 * skin by tenths, and SetChangeGun swaps the icon inside the frame when the weapon mode changes.
 * The frame and its skeleton are found in Start, which SetChangeGun also calls if it runs first.
 */
using UnityEngine;
using Spine.Unity;

namespace Splash
{
    public class ReserveBar : MonoBehaviour
    {
        public float barFill = 1f;
        public bool grey;

        /// <summary>
        /// Icon prefabs indexed by the GunMode integer value, so their order must follow the enum.
        /// </summary>
        [SerializeField] private GameObject[] gunsIcon; 

        private GameObject frame;

        public GunMode gunMode;
        SkeletonAnimation m_FrameSkeleton;
        
        void Start () 
        {
            frame = transform.Find("Frame").gameObject;
            m_FrameSkeleton = frame.GetComponent<SkeletonAnimation>();
        }

        /// <summary>
        /// Maps barFill to a skin name in steps of ten, rounding down: 0.37 gives 30 percent, 1
        /// gives 100 percent, and anything up to and including 0.1 gives 0 percent. The name has a
        /// space before percent, unlike the super meter's skins.
        /// </summary>
        private string GetSkinPercent()
        {
            var percent = 0;
            if (barFill > 0.1f && barFill < 0.2f)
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
            return percent +" percent"; 
        }
        
        void FixedUpdate () 
        {
            if (barFill > 1)
            {
                barFill = 1;
            }
            if (barFill < 0)
            {
                barFill = 0;
            }
            m_FrameSkeleton.skeleton.SetSkin(GetSkinPercent());
        }

        /// <summary>
        /// Returns when the mode is unchanged. Otherwise it removes every child of the frame, back
        /// to front, and instantiates the icon for the new mode, slightly left of centre and
        /// rotated 90 degrees.
        /// </summary>
        public void SetChangeGun (GunMode gunMode)
        {
            if (this.gunMode == gunMode)
            {
                return;
            } 
            if (frame == null)
            {
                Start ();
            } 
            this.gunMode = gunMode;
            for (var i = frame.transform.childCount - 1; i >= 0; i--)
            {
                Destroy (frame.transform.GetChild (i).gameObject);
            }
            var g = GameObject.Instantiate (gunsIcon [(int)gunMode]);
            g.transform.parent = frame.transform;
            g.transform.localPosition = new Vector3 (-0.1f,0, 0);

            // These modes get a larger scale than the rest.
            if (gunMode == GunMode.DoubleGun || gunMode == GunMode.HomingGun || gunMode == GunMode.BubbleGun || gunMode == GunMode.Bazooka || gunMode == GunMode.WateringCan)
            {
                g.transform.localScale = new Vector3 (0.224f, 0.224f, 0.224f);
            }
            else
            {
               g.transform.localScale = new Vector3 (0.16f, 0.16f, 0.16f);
            }
            
            g.transform.localEulerAngles = new Vector3 (0, 0, 90);
            
        }


    }

}
