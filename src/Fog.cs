/*
 * Scrolls two fog children to the right forever by leapfrogging them. A child that passes local x
 * 19.2 jumps back 38.4 units, behind its partner.
 */
using UnityEngine;

public class Fog : MonoBehaviour
{
    GameObject[] fogs;
    public float speed = 1;
    // Start is called before the first frame update
    void Start()
    {
        fogs = new GameObject[2];
        fogs[0] = transform.GetChild(0).gameObject;
        // Exactly the first two children are used, so the object needs at least two.
        fogs[1] = transform.GetChild(1).gameObject;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        for(int i = 0; i < fogs.Length; i++) {
            fogs[i].transform.localPosition += new Vector3(speed, 0, 0) * Time.deltaTime;
            if(fogs[i].transform.localPosition.x > 19.2f)
            {
                // For example, a child at x 19.25 jumps back to 19.25 − 38.4 = -19.15.
                fogs[i].transform.localPosition = new Vector3(fogs[i].transform.localPosition.x - 19.2f * 2, fogs[i].transform.localPosition.y, fogs[i].transform.localPosition.z);
            }
        }
    }
}
