using UnityEngine;

namespace Splash
{
	/// <summary>
	/// A splash droplet: flies out along initAngle (degrees) at a random speed up to maxSpeed and
	/// is removed after timeToLive seconds.
	/// </summary>
	public class WataEffect : MonoBehaviour
	{
		public float initAngle;
		public float maxSpeed = 10f;
		public float timeToLive = 1f;

		private Vector3 velocity;

		void Start()
		{
			float speed = Random.Range(maxSpeed / 2f, maxSpeed);
			velocity = new Vector3(Mathf.Cos(initAngle / 180f * Mathf.PI), Mathf.Sin(initAngle / 180f * Mathf.PI), 0f) * speed;
			transform.eulerAngles = new Vector3(0f, 0f, initAngle);
			Destroy(gameObject, timeToLive);
		}

		void Update()
		{
			transform.position += velocity * Time.deltaTime;
		}
	}
}
