/*
 * Bobs an object up and down around its starting height. Each instance gets its own random
 * amplitude, period and starting phase, so neighbouring rocks move out of step.
 */
using UnityEngine;

namespace Splash
{
	public class FloatingRock : MonoBehaviour
	{
		private float floatingTimer;
		private float floatingPeriod;
		private float originY;
		private float amplitude;

		// Start is called before the first frame update
		void Start()
		{
			amplitude = Random.Range(0.1f, 0.75f);
			floatingPeriod = Random.Range(5f, 15f);
			floatingTimer = Random.Range(0, floatingPeriod);

			originY = transform.position.y;
		}

		// Update is called once per frame
		void FixedUpdate()
		{
			// (360 / period) × Deg2Rad equals 2π / period, so y follows a sine wave with one full
			// cycle every floatingPeriod seconds.
			transform.position = new Vector3(transform.position.x, originY + amplitude * Mathf.Sin((360 / floatingPeriod) * floatingTimer * Mathf.Deg2Rad), transform.position.z);
			floatingTimer += Time.deltaTime;
		}
	}
}
