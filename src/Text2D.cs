/*
 * Applies orderLayer as the MeshRenderer sorting order when it starts, in edit mode too, and lets
 * callers change the order later.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Text2D : MonoBehaviour {

    public int orderLayer = 0;

    public int maxSize;

    // Use this for initialization
    void Start () {

        GetComponent<MeshRenderer>().sortingOrder = orderLayer;
    }

    public void SetSortingOrder(int sortingOrder)
    {
        GetComponent<MeshRenderer>().sortingOrder = sortingOrder;
    }

    // Update is called once per frame
    void Update () {
		
	}

    TextMesh textMesh;
}
