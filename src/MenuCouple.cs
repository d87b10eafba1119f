/*
 * Links the first two children, the title-screen characters, with a chain of 20 physics links.
 * Start gives each character the other as couplePartner and spaces the links evenly between them.
 * It joins them in sequence with DistanceJoint2D: the first link to player 0, each later link to
 * the one before, and player 1 to the last link. Respawn frees the chain from both characters, and
 * while respawning, FixedUpdate lays the links in a straight line each physics step. Despawn
 * rebuilds the joints. Children 0 and 1 must be the characters, with links from child 2 on.
 */
using UnityEngine;

namespace Splash{
public class MenuCouple : MonoBehaviour {
    private GameObject[] players;

    [SerializeField]
    private GameObject chainPrefab;
    public Sprite chainSprite;
    private int chainNumber = 20;

    /// <summary>
    /// The first link's rest length, kept so Despawn can rebuild player 1's joint with it.
    /// </summary>
    private float jointMaxDistance;

    private bool isRespawning;

    private void Start () {
        players = new GameObject[2];
        players[0] = transform.GetChild(0).gameObject;
        players[1] = transform.GetChild(1).gameObject;
        players[0].GetComponent<MenuPlayerCharacter>().couplePartner = players[1];
        players[1].GetComponent<MenuPlayerCharacter>().couplePartner = players[0];
        // Player 1 gets its joint now, but it is only wired up when the last link exists.
        players[1].AddComponent<DistanceJoint2D>();
        Vector3 posDifference = players[1].transform.position - players[0].transform.position;
        for (int i = 0; i < chainNumber; i++)
        {
            GameObject newChain = Instantiate(chainPrefab);
            newChain.GetComponent<SpriteRenderer>().sprite = chainSprite;
            newChain.transform.parent = transform;
            // Link i sits (i+1)/21 of the way from player 0 to player 1; with a gap of (21,0), the
            // first link is at +1 and the last at +20.
            newChain.transform.position = players[0].transform.position + posDifference * (i + 1) / (float)(chainNumber + 1);
            if (i == 0)
            {   
                DistanceJoint2D joint = newChain.AddComponent<DistanceJoint2D>();
                joint.autoConfigureDistance = false;
                joint.autoConfigureConnectedAnchor = false;
                // Each segment is one 21st of the gap. With maxDistanceOnly set, links may move
                // closer together but never farther than that.
                joint.distance = (posDifference / (float)(chainNumber + 1)).magnitude;
                joint.maxDistanceOnly = true;
                jointMaxDistance = (posDifference / (float)(chainNumber + 1)).magnitude;
                joint.connectedBody = players[0].GetComponent<Rigidbody2D>();
            }
            else
            {
                DistanceJoint2D joint = newChain.AddComponent<DistanceJoint2D>();
                joint.autoConfigureDistance = false;
                joint.autoConfigureConnectedAnchor = false;
                joint.distance = (posDifference / (float)(chainNumber + 1)).magnitude;
                joint.maxDistanceOnly = true;
                // The new link has just been parented as the last child, so childCount-2 is the
                // link made before it.
                joint.connectedBody = transform.GetChild(transform.childCount-2).gameObject.GetComponent<Rigidbody2D>();
            }
            if (i == chainNumber - 1)
            {
                players[1].GetComponent<DistanceJoint2D>().connectedBody = newChain.GetComponent<Rigidbody2D>();
                players[1].GetComponent<DistanceJoint2D>().autoConfigureDistance = false;
                players[1].GetComponent<DistanceJoint2D>().autoConfigureConnectedAnchor = false;
                players[1].GetComponent<DistanceJoint2D>().distance = (posDifference / (float)(chainNumber + 1)).magnitude;
                // Unlike the links, player 1 keeps an exact distance from the last link rather
                // than only a limit.
                players[1].GetComponent<DistanceJoint2D>().maxDistanceOnly = false;

            }
        }
    }
    private void FixedUpdate()
    {
        if (isRespawning)
        {
            Vector3 posDifference = transform.GetChild(1).position - transform.GetChild(0).position;
            for (int i = 2; i < transform.childCount; i++)
            {
                // With 22 children, link i is placed at (i-1)/20 of the gap, so child 21 lands on
                // player 1.
                transform.GetChild(i).position = transform.GetChild(0).position + posDifference * (i-1) / (float)(transform.childCount-2);
            }
        }
    }
    public void Respawn()
    {
        // Removing player 1's joint and detaching the first link from player 0 lets both
        // characters move free of the chain.
        Destroy(transform.GetChild(1).GetComponent<DistanceJoint2D>());
        transform.GetChild(2).GetComponent<DistanceJoint2D>().connectedBody = null;
        isRespawning = true;
    }

    public void Despawn()
    {
        // The rebuilt joint on player 1 only limits distance, using the stored segment length,
        // unlike the exact distance set in Start.
        DistanceJoint2D joint = transform.GetChild(1).gameObject.AddComponent<DistanceJoint2D>();
        joint.autoConfigureConnectedAnchor = false;
        joint.autoConfigureDistance = false;
        joint.maxDistanceOnly = true;
        joint.distance = jointMaxDistance;
        transform.GetChild(2).GetComponent<DistanceJoint2D>().connectedBody = transform.GetChild(0).GetComponent<Rigidbody2D>();
        // The last child is the final link, so the chain is closed again at both ends.
        transform.GetChild(1).GetComponent<DistanceJoint2D>().connectedBody = transform.GetChild(transform.childCount-1).GetComponent<Rigidbody2D>();
        isRespawning = false;
    }
}
}
