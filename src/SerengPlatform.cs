/*
 * A floating platform that tracks the feet touching it and turns its collider off when it drifts
 * out of view. SerengManager calls CheckIsOnCamera from FixedUpdate, comparing the platform's
 * height with the camera's movingPos.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Splash
{
    public class SerengPlatform : MonoBehaviour
    {

        protected MovingCamera zCamera;
        protected List<Foot> foots = new List<Foot>();
        protected virtual void Start()
        {
            zCamera = Camera.main.GetComponent<MovingCamera>();
        }
        public virtual void CheckIsOnCamera()
        {
            // Out of view means more than 6 units from movingPos.y: with movingPos.y 10, heights
            // below 4 or above 16 count. Each tracked foot's counter drops by one before the list
            // is cleared and the collider disabled.
            if (zCamera.movingPos.y + 6 < transform.position.y || zCamera.movingPos.y - 6 > transform.position.y)
            {
                foreach (var foot in foots)
                {
                    foot.foot--;
                }
                foots.Clear();
                GetComponent<BoxCollider2D>().enabled = false;

            }
            else
            {
                GetComponent<BoxCollider2D>().enabled = true;
            }
        }

        protected virtual void FixedUpdate()
        {

        }

        void OnTriggerEnter2D(Collider2D collider)
        {
            // The Contains check keeps one entry per foot.
            if (collider.gameObject.GetComponent<Foot>() != null && !foots.Contains(collider.gameObject.GetComponent<Foot>()))
            {
                foots.Add(collider.gameObject.GetComponent<Foot>());
            }
        }
        void OnTriggerExit2D(Collider2D collider)
        {
            if (collider.gameObject.GetComponent<Foot>() != null && foots.Contains(collider.gameObject.GetComponent<Foot>()))
            {
                foots.Remove(collider.gameObject.GetComponent<Foot>());
            }
        }
    }
}
