/*
 * Destroys its own GameObject ttl seconds after it starts.
 */
using UnityEngine;

public class TmpObject : MonoBehaviour {

    public float ttl;

    // Use this for initialization
    void Start ()
    {
        Destroy(gameObject, ttl);
    }

}
