/*
 * While the left mouse button is held, a timer paces the shots. Each shot places a water prefab at
 * this object, aims it at the cursor at speed 20, and links it to the previous shot so that
 * consecutive waters form a chain. Releasing the button resets the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Splash
{
	public class CannonShooter : MonoBehaviour
{
	[SerializeField]
	private CanonWater canonWaterPrefab;

	private Chronometer shootingTimer = new Chronometer(-1f, 0.05f);

	private List<CanonWater> watas = new List<CanonWater>();

	private void Start()
	{
	}

	private void Update()
	{
		// Destroyed waters compare equal to null under Unity's == overload, so pruning them first
		// keeps Last() from linking a new water to a dead one.
		this.watas.RemoveAll((CanonWater w) => w == null);
		if (Input.GetMouseButton(0))
		{
			this.shootingTimer.Update(Time.deltaTime);
			if (this.shootingTimer.Over())
			{
				Vector3 mouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition).withZ(0f);
				Vector3 direction = mouseWorld - base.transform.position;
				// Atan2 gives a signed angle, so aims below the horizontal stay below it.
				float initAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
				CanonWater canonWater = UnityEngine.Object.Instantiate<CanonWater>(this.canonWaterPrefab);
				canonWater.transform.position = base.transform.position;
				canonWater.initAngle = initAngle;
				canonWater.initSpeed = 20f;
				if (this.watas.Count != 0)
				{
					canonWater.rightWata = this.watas.Last<CanonWater>();
					canonWater.rightWata.leftWata = canonWater;
					canonWater.rightWata.betweenWata.leftWata = canonWater;
				}
				this.watas.Add(canonWater);
				this.shootingTimer.Reset();
				return;
			}
		}
		else
		{
			this.shootingTimer.Reset();
		}
	}
}
}
