/*
 * Spawns kitty objects that rise from below and removes them once they pass the top. Update moves
 * every kitty up by kittySpeed and destroys at most one kitty per frame once it passes y = 5.4.
 * Each time the spawn timer expires, Update flips the side and instantiates a new kitty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Splash {
    public class KittyManager : MonoBehaviour {
        [SerializeField]
        GameObject kittyPrefab;
        List<GameObject> kitties = new List<GameObject>();
        float kittySpeed = 0.8f;
        Chronometer kittySpawnTimer = new Chronometer(-1, 10);

        int side = 1;
        // Use this for initialization
        void Start() {
        }

        void InstantiateKitty() {
            var kittyInst = Instantiate(kittyPrefab);
            // x is drawn between side*8 and side*3, so consecutive kitties appear on opposite
            // sides of x = 0.
            kittyInst.transform.position = new Vector3(Random.Range(side * 8f, side * 3f), -7.55f, 0);
            kitties.Add(kittyInst);
        }

        // Update is called once per frame
        void Update() {
            GameObject toDestroy = null;
            foreach (var kit in kitties) {
                // At 0.8 units per second, a kitty needs (5.4 + 7.55) / 0.8 ≈ 16.2 seconds to go
                // from its spawn height to removal.
                kit.transform.position += Vector3.up * Time.deltaTime * kittySpeed;
                if (kit.transform.position.y > 5.4f) {
                    toDestroy = kit;
                }
            }
            // Removal happens after the loop because the list is being enumerated inside it. A
            // second kitty past the line is picked up on a later frame.
            if (toDestroy) {
                kitties.Remove(toDestroy);
                Destroy(toDestroy);
            }
            kittySpawnTimer.Update(Time.deltaTime);
            if (kittySpawnTimer.Over()) {
                side = -side;
                InstantiateKitty();
                // After each spawn, the next one comes 8 to 12 seconds later.
                kittySpawnTimer.period = Random.Range(8f, 12f);
                kittySpawnTimer.Reset();
            }
        }
    }
}
