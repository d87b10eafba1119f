using Spine.Unity;
using UnityEngine;

/// <summary>
/// Owl sitting in a nest; freed when the nest breaks.
/// </summary>
public class SerengTinyOwl : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void FreeOwl()
    {
        GetComponent<SkeletonAnimation>().AnimationName = "dead";
        GetComponent<CircleCollider2D>().enabled = true;
        // Given a light body so it drops, then destroyed one second later.
        Rigidbody2D rbody = gameObject.AddComponent<Rigidbody2D>();
        rbody.mass = 0.2f;
        transform.parent = null;
        Destroy(gameObject, 1);
    }
}
