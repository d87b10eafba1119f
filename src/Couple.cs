/*
 * Builds and rewires a physical chain between the first two children of this object, which are the
 * coupled players. Start spawns chainNumber links as further children, evenly spaced on the line
 * between the players, and joins them with DistanceJoint2D components. Child 2 is always the first
 * link and the last child is the last link. The other methods depend on that child order and swap
 * the chain's end joints. The in/out methods attach a chain end to a block or bubble and back.
 * Respawn and Despawn drop the chain's ends and re-attach them, and FixedUpdate lays the links out
 * in a straight line between those two calls.
 */
using UnityEngine;
namespace Splash
{
    public class Couple : MonoBehaviour {
        
        /// <summary>
        /// Holds the two player objects, taken from child 0 and child 1 in Start; it stays null
        /// when there are no children.
        /// </summary>
        GameObject[] players;
        
        public GameObject chainPrefab;

        public Sprite chainSprite;

        int chainNumber = 20;

        /// <summary>
        /// Spacing between neighbouring links, computed once in Start and reused for every joint
        /// that the rewiring methods add later.
        /// </summary>
        float jointMaxDistance;

        /// <summary>
        /// Set by Respawn and cleared by Despawn; while it is true, FixedUpdate positions the links
        /// by hand instead of leaving them to the joints.
        /// </summary>
        bool isRespawning = false;

        /// <summary>
        /// With a single child, only players[0] is set and no chain is built. Every other method
        /// also requires at least two children.
        /// </summary>
        void Start () {
            if (transform.childCount == 0) {
                return;
            }
            players = new GameObject[2];
            players[0] = transform.GetChild(0).gameObject;

            // Chains
            if (transform.childCount >= 2) {
                players[1] = transform.GetChild(1).gameObject;
                // Each player gets a reference to its partner through couplePartner.
                players[0].GetComponent<PlayerCharacter>().couplePartner = players[1];
                players[1].GetComponent<PlayerCharacter>().couplePartner = players[0];

                // First player has no distance joint
                players[1].AddComponent<DistanceJoint2D>();

                // Worked example: with players at x=0 and x=21 and chainNumber 20, dif is
                // (21,0,0), link i sits at x=i+1, so the links fill x=1..20, and every joint
                // distance is 21/21 = 1.
                Vector3 dif = players[1].transform.position - players[0].transform.position;
                for (int i = 0; i < chainNumber; ++i) {
                    GameObject newChain = Instantiate(chainPrefab);

                    newChain.GetComponent<SpriteRenderer>().sprite = chainSprite;

                    newChain.transform.parent = transform;

                    // The vector is divided after the multiply, so the fraction is (i+1)/21 in
                    // floating point, not an integer division.
                    newChain.transform.position = players[0].transform.position + dif * (i + 1) / (chainNumber + 1);

                    // The first link hangs from player 0. Each later link hangs from the previous
                    // link: once the new link is parented it is the last child, so childCount-2 is
                    // the link spawned just before it.
                    if (i == 0) {
                        DistanceJoint2D joint = newChain.AddComponent<DistanceJoint2D>();
                        joint.autoConfigureDistance = false;
                        joint.autoConfigureConnectedAnchor = false;
                        joint.distance = (dif / (chainNumber + 1)).magnitude;
                        // maxDistanceOnly lets links bunch together freely but stops them from
                        // spreading farther apart than the spacing.
                        joint.maxDistanceOnly = true;

                        jointMaxDistance = (dif / (chainNumber + 1)).magnitude;

                        joint.connectedBody = players[0].GetComponent<Rigidbody2D>();
                    } else {
                        DistanceJoint2D joint = newChain.AddComponent<DistanceJoint2D>();
                        joint.autoConfigureDistance = false;
                        joint.autoConfigureConnectedAnchor = false;
                        joint.distance = (dif / (chainNumber + 1)).magnitude;
                        joint.maxDistanceOnly = true;

                        joint.connectedBody = transform.GetChild(transform.childCount - 2).gameObject.GetComponent<Rigidbody2D>();
                    }
                    // Player 1's joint, added before the loop, is connected to the last link.
                    // Unlike the links, it has maxDistanceOnly false, so it keeps a fixed distance
                    // rather than only a maximum.
                    if (i == chainNumber - 1) {
                        players[1].GetComponent<DistanceJoint2D>().connectedBody = newChain.GetComponent<Rigidbody2D>();
                        players[1].GetComponent<DistanceJoint2D>().autoConfigureDistance = false;
                        players[1].GetComponent<DistanceJoint2D>().autoConfigureConnectedAnchor = false;
                        players[1].GetComponent<DistanceJoint2D>().distance = (dif / (chainNumber + 1)).magnitude;
                        players[1].GetComponent<DistanceJoint2D>().maxDistanceOnly = false;
                    }
                }
            }
        }

        /// <summary>
        /// Places child i of n children at fraction (i-1)/(n-2) along the line from player 0 to
        /// player 1. With 20 links, n=22, so child 2 lands at 1/20 and child 21 exactly on player
        /// 1.
        /// </summary>
        void FixedUpdate() {
            if (isRespawning && transform.childCount >= 2) {
                Vector3 dif = transform.GetChild(1).position - transform.GetChild(0).position;
                for (int i = 2; i < transform.childCount; ++i) {
                    transform.GetChild(i).position = transform.GetChild(0).position + dif * ((float)(i - 1) / (float)(transform.childCount - 2));
                }
            }
        }
        
        /// <summary>
        /// Removes player 1's joint and frees the first link from player 0, so the chain holds
        /// neither player while FixedUpdate lays it out.
        /// </summary>
        public void Respawn() {
            if (transform.childCount >= 2) {
                
                Destroy(transform.GetChild(1).GetComponent<DistanceJoint2D>());
                transform.GetChild(2).GetComponent<DistanceJoint2D>().connectedBody = null;
            }

            isRespawning = true;

        }

        // Receives the playerNumber of the block
        public void inBlock(PlayerNumber playerNumber, IceyBlock block) {
            // When a block spawns
            if (transform.childCount >= 2) {
                // Player numbers 1 and 3 map to index 0, and 2 and 4 map to index 1. Index 0 owns
                // the chain's start end; index 1 owns the end that player 1 normally holds.
                int playerIndex = ((int)playerNumber - 1) % 2;
                if (playerIndex == 0) {
                    // Index 0: the first link now hangs from the block instead of player 0.
                    transform.GetChild(2).GetComponent<DistanceJoint2D>().connectedBody = block.GetComponent<Rigidbody2D>();
                } else if (playerIndex == 1) {
                    // Index 1: player 1's joint is removed and a new max-distance joint on the
                    // block takes over the last link.
                    Destroy(players[1].GetComponent<DistanceJoint2D>());

                    DistanceJoint2D joint = block.gameObject.AddComponent<DistanceJoint2D>();
                    joint.autoConfigureConnectedAnchor = false;
                    joint.autoConfigureDistance = false;
                    joint.maxDistanceOnly = true;

                    joint.distance = jointMaxDistance;
                    joint.connectedBody = transform.GetChild(transform.childCount - 1).GetComponent<Rigidbody2D>();
                }
            }
        }


        // Both players revert back to normal when there's a block
        public void outBlock(int playerNumber) {
            if (transform.childCount >= 2) {
                // Reverses inBlock: index 0 re-hangs the first link on player 0, and index 1 gives
                // player 1 a new joint to the last link. This replacement is max-distance only,
                // unlike the fixed-distance joint made in Start.
                int playerIndex = (playerNumber - 1) % 2;
                if (playerIndex == 0) {
                    transform.GetChild(2).GetComponent<DistanceJoint2D>().connectedBody = players[0].GetComponent<Rigidbody2D>();
                } else if (playerIndex == 1) {
                    DistanceJoint2D joint = players[1].AddComponent<DistanceJoint2D>();
                    joint.autoConfigureConnectedAnchor = false;
                    joint.autoConfigureDistance = false;
                    joint.maxDistanceOnly = true;

                    joint.distance = jointMaxDistance;
                    joint.connectedBody = transform.GetChild(transform.childCount - 1).GetComponent<Rigidbody2D>();
                }
            }
        }

        // Receives the playerNumber of the bubble
        public void inBubble(PlayerNumber playerNumber, BubbleWata bubble) {
            if (transform.childCount >= 2) {
                // Same rewiring as inBlock, with the bubble holding the chain end instead of a
                // block.
                int playerIndex = ((int)playerNumber - 1) % 2;
                if (playerIndex == 0) {
                    transform.GetChild(2).GetComponent<DistanceJoint2D>().connectedBody = bubble.GetComponent<Rigidbody2D>();
                } else if (playerIndex == 1) {
                    Destroy(players[1].GetComponent<DistanceJoint2D>());

                    DistanceJoint2D joint = bubble.gameObject.AddComponent<DistanceJoint2D>();
                    joint.autoConfigureConnectedAnchor = false;
                    joint.autoConfigureDistance = false;
                    joint.maxDistanceOnly = true;

                    joint.distance = jointMaxDistance;
                    joint.connectedBody = transform.GetChild(transform.childCount - 1).GetComponent<Rigidbody2D>();
                }
            }
        }


        public void outBubble(int playerNumber) {
            if (transform.childCount >= 2) {
                // Reverses inBubble exactly as outBlock reverses inBlock.
                int playerIndex = (playerNumber - 1) % 2;
                if (playerIndex == 0) {
                    transform.GetChild(2).GetComponent<DistanceJoint2D>().connectedBody = players[0].GetComponent<Rigidbody2D>();
                } else if (playerIndex == 1) {
                    DistanceJoint2D joint = players[1].AddComponent<DistanceJoint2D>();
                    joint.autoConfigureConnectedAnchor = false;
                    joint.autoConfigureDistance = false;
                    joint.maxDistanceOnly = true;

                    joint.distance = jointMaxDistance;
                    joint.connectedBody = transform.GetChild(transform.childCount - 1).GetComponent<Rigidbody2D>();
                }
            }
        }

        /// <summary>
        /// Undoes Respawn: it re-adds a max-distance joint from player 1 to the last link,
        /// reconnects the first link to player 0, and stops the manual layout in FixedUpdate.
        /// </summary>
        public void Despawn() {
            if (transform.childCount >= 2) {
                DistanceJoint2D joint = transform.GetChild(1).gameObject.AddComponent<DistanceJoint2D>();
                joint.autoConfigureConnectedAnchor = false;
                joint.autoConfigureDistance = false;
                joint.maxDistanceOnly = true;

                joint.distance = jointMaxDistance;
                
                transform.GetChild(2).GetComponent<DistanceJoint2D>().connectedBody = transform.GetChild(0).GetComponent<Rigidbody2D>();
                transform.GetChild(1).GetComponent<DistanceJoint2D>().connectedBody = transform.GetChild(transform.childCount - 1).GetComponent<Rigidbody2D>();
            }

            isRespawning = false;
        }
    }

}
