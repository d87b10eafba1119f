/*
 * Loops a SpriteRenderer through imgs, showing the next sprite each time the timer reports over
 * and then resetting the timer. index wraps to 0 at the end of the array.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Splash
{
    public class SpeedLines : MonoBehaviour
    {
        public Sprite[] imgs;
        SpriteRenderer lineRenderer;

        private int index = 0;
        
        private Chronometer timer = new Chronometer (0.09f, 0.09f);

        void Start () 
        {
            lineRenderer = GetComponent<SpriteRenderer> ();
        }
        
        void Update () 
        {
            timer.Update (Time.deltaTime);

            if(timer.Over())
            {
                index++;
                
                if (index == imgs.Length)
                {
                    index = 0;
                }
                lineRenderer.sprite = imgs[index];
                timer.Reset ();
            }
        }
    }
}
