/*
 * At start, registers itself as its assigned boss's collision component.
 */
using UnityEngine;

namespace Splash{
public class SuperBossCollision : MonoBehaviour {
	public SuperBoss super;
	public int previousPlayer;

	private void Start()
	{

		super.collision = this;
	}
}
}
