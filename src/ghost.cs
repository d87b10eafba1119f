/*
 * Floats a decorative ghost rightward on a sine-wave bob, then wraps it back with fresh random
 * motion. Start and each wrap draw the amplitude, period and speed. FixedUpdate moves x by speed.x
 * and sets y around originPos.y.
 */
using UnityEngine;

public class Ghost : MonoBehaviour
{
    [SerializeField]
    private float minSpeed = 0.1f, maxSpeed = 0.4f;
    private Vector3 speed;
    private float amplitude;
    private float period;
    private float time;
    private Vector3 originPos;
    // Use this for initialization
    void Start()
    {
        amplitude = Random.Range(1.0f, 2.0f);
        period = Random.Range(0.1f, 0.5f);
        speed = new Vector3(Random.Range(minSpeed, maxSpeed), Random.Range(minSpeed, maxSpeed), 0f);
        originPos = transform.localPosition;
    }

    void FixedUpdate()
    {
        time += Time.deltaTime;
        // period multiplies time, so it acts as cycles per second; 0.25 gives one bob every 4
        // seconds. z is forced to 0.
        transform.localPosition = new Vector3(transform.localPosition.x + speed.x * Time.deltaTime, (originPos.y + amplitude * Mathf.Sin(2 * Mathf.PI * time * period)), 0.0f);
        // Past local x = 12 the ghost returns to originPos.x, which never changes, at a new height
        // between -5 and 5. The new amplitude is drawn from 1.5 to 3, a wider range than at start.
        if (transform.localPosition.x > 12)
        {
            originPos = new Vector3(originPos.x, Random.Range(-5f, 5f), 0f);
            transform.localPosition = originPos;
            amplitude = Random.Range(1.5f, 3.0f);
            period = Random.Range(0.1f, 0.5f);
            speed = new Vector3(Random.Range(minSpeed, maxSpeed), Random.Range(minSpeed, maxSpeed), 0f);
            time = 0f;
        }
    }
}
