using UnityEngine;

namespace Splash
{
    /// <summary>
    /// One chain link, pulled toward its connected body when stretched past maxDistance.
    /// </summary>
    public class Chain : MonoBehaviour {

        private DistanceJoint2D joint;
        private Rigidbody2D m_Body;

        [SerializeField] float maxDistance = 0.4f;
        [SerializeField] float jointForce = 1000;

        void Start () {
            m_Body = GetComponent<Rigidbody2D>();
            joint = GetComponent<DistanceJoint2D>();
        }
        
        // FixedUpdate is called once per physics step
        void FixedUpdate () {
            if (m_Body != null && joint != null && joint.connectedBody != null) {
                Vector2 dir = joint.connectedBody.position - m_Body.position;
                // This pull is added on top of the joint, once per physics step.
                if (dir.magnitude > maxDistance) {
                    m_Body.AddForce(dir.normalized * jointForce);
                }
            }
            
        }
    }

}
