/*
 * Flashing pop-up text that lives for ttl seconds. Start copies text into the mesh and schedules
 * its destruction, and FixedUpdate reshapes the text by timer phase and alternates between two
 * colors.
 */
using UnityEngine;

namespace Splash
{
    public class TextItem : MonoBehaviour
    {
        private Chronometer timer;
        private TextMesh textMesh;
        /// <summary>
        /// Must be set before Start, which copies it to the mesh only once.
        /// </summary>
        public string text;
        private float ttl = .666f;
        private float flashPeriod = .1f;

        private Color color1 = new Color(254f / 255f, 19f / 255f, 0);
        private Color color2 = new Color(254f / 255f, 209 / 255f, 0);

        // Use this for initialization
        void Start ()
        {
            textMesh = GetComponent<TextMesh> ();
            textMesh.text = text;
            textMesh.UpdateOutlines();

            timer = new Chronometer (ttl, ttl);
            Destroy (gameObject, ttl);
            textMesh.UpdateOutlines();
        }
        
        void FixedUpdate ()
        {
            timer.Update (Time.deltaTime);
            

            // Below 0.1 of timer time the text widens by 10 a second while thinning by 1; above
            // 0.5 it grows in both axes by 1 a second.
            if(timer.time < .1f)
            {
                transform.localScale += new Vector3(10f * Time.deltaTime, -1f * Time.deltaTime, 0);
            }
            else if (timer.time > .5f)
            {
                transform.localScale += new Vector3(1f * Time.deltaTime,1f * Time.deltaTime, 0);
            }

            // The color alternates every flashPeriod. At time 0.15 the remainder modulo 0.2 is
            // 0.15, above 0.1, so color1 (red); at time 0.25 it is 0.05, so color2 (amber).
            if (timer.time % (2*flashPeriod) > flashPeriod)
            {
                textMesh.color = color1;
            }
            else
            {
                textMesh.color = color2;
            }
        }
    }
}
