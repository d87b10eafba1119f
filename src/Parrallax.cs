/*
 * Stores an amplitude value; its Start and Update are empty.
 */
using UnityEngine;

namespace Splash
{
	public class Parrallax : MonoBehaviour
{
	public float amplitude;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
}
