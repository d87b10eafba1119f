/*
 * Holds the per-character face sprite that PlayerUI draws once per life.
 */
using UnityEngine;

namespace Splash
{
    public class StatContainer : MonoBehaviour
    {
        public Sprite scoreFace;

        // Use this for initialization
        void Start ()
        {
        }

        // Update is called once per frame
        void Update ()
        {
        }
    }
}
