using UnityEngine;

namespace Splash
{
	/// <summary>
	/// The djinn rains treasure: chests (item pickups) drop from the top of the stage at spread
	/// positions, and the djinn floats with the stick until the super ends.
	/// </summary>
	public class SuperDjinn : Super
	{
		[SerializeField] private Item[] chestPrefabs;
		[SerializeField] private int chestCount = 3;
		[SerializeField] private float floatSpeed = 4f;
		[SerializeField] private float superPeriod = 2f;

		protected override void Start()
		{
			base.Start();
			superTimer.period = superPeriod;
			superTimer.Reset();

			float halfHeight = Camera.main.GetComponent<ZoomingCamera>().originCameraSize;
			float halfWidth = halfHeight * Camera.main.aspect - 2f;
			for (int i = 0; i < chestCount; i++)
			{
				Item chest = Instantiate(chestPrefabs[Random.Range(0, chestPrefabs.Length)]);
				// One chest in each equal slice of the width.
				float x = -halfWidth + 2f * halfWidth * (i + Random.Range(0f, 1f)) / chestCount;
				chest.transform.position = new Vector3(x, halfHeight, 0f);
				if (Camera.main.GetComponent<MovingCamera>() != null)
				{
					chest.transform.position += new Vector3(0f, Camera.main.GetComponent<MovingCamera>().movingPos.y, 0f);
				}
				chest.gameManager = m_GameManager;
			}
		}

		protected override void Update()
		{
			base.Update();
			StayOnScreen();

			superTimer.Update(Time.deltaTime);
			if (superTimer.Over())
			{
				Finish();
			}
		}

		protected override void Move(Vector2 move, Vector2 attack, bool button)
		{
			transform.position += new Vector3(move.x, move.y, 0f) * floatSpeed * Time.deltaTime;
		}
	}
}
