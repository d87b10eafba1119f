/*
 * Deactivates its own GameObject as soon as Start runs.
 */
using UnityEngine;

public class WinkingOnly : MonoBehaviour {

    // Use this for initialization
    void Start () {
        this.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update () {
		
	}
}
