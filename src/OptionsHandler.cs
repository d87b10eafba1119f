/*
 * A component whose Start and Update methods do nothing.
 */
using UnityEngine;

public class OptionsHandler : MonoBehaviour {
	private void Start () {
	}
	
	private void Update () {
	}
}
