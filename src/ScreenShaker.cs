using UnityEngine;

namespace Splash
{
	/// <summary>
	/// The camera's shake offset. ZoomingCamera adds deltaPos to the camera position; a shake swings
	/// it back and forth along one axis and fades it out over shakePeriod.
	/// </summary>
	public class ScreenShaker : MonoBehaviour
	{
		public Vector3 deltaPos = Vector3.zero;

		[SerializeField] private float amplitude = 0.3f;
		[SerializeField] private float frequency = 15f;
		[SerializeField] private float shakePeriod = 0.4f;

		private Vector3 shakeAxis = Vector3.zero;
		private float shakeAmplitude;
		private Chronometer shakeTimer = new Chronometer(-1f, 0.4f);

		/// <summary>
		/// A player ejected through the top or bottom shakes the screen vertically, otherwise
		/// sideways.
		/// </summary>
		public void initShake(bool verticalHit)
		{
			StartShake(verticalHit ? Vector3.up : Vector3.right, amplitude);
		}

		/// <summary>
		/// A small kick along a heavy shot's direction.
		/// </summary>
		public void shakeDirection(Vector3 dir)
		{
			StartShake(dir.normalized, amplitude / 3f);
		}

		private void StartShake(Vector3 axis, float newAmplitude)
		{
			shakeAxis = axis;
			shakeAmplitude = newAmplitude;
			shakeTimer.period = shakePeriod;
			shakeTimer.Reset();
		}

		void Update()
		{
			shakeTimer.Update(Time.deltaTime);
			if (shakeTimer.Over())
			{
				deltaPos = Vector3.zero;
				return;
			}
			float swing = Mathf.Cos(2f * Mathf.PI * frequency * shakeTimer.CurrentTime());
			deltaPos = shakeAxis * shakeAmplitude * (1f - shakeTimer.Current()) * swing;
		}
	}
}
