using UnityEngine;

namespace Splash
{
    /// <summary>
    /// Placeholder component with no behaviour; it may only serve as a marker on prefabs.
    /// </summary>
    public class WaterPlosion : MonoBehaviour {

        // Use this for initialization
        void Start () {
            
        }
        
        // Update is called once per frame
        void Update () {
            
        }
    }

}
