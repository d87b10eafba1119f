// Hack, glow material doesn't work in animations

using UnityEngine;

public class GoldPackGlowHack : MonoBehaviour 
{
	[SerializeField]
	Material m_Material;
	MeshRenderer m_MeshRenderer;
	
	void Start () 
	{
		m_MeshRenderer = this.GetComponent<MeshRenderer>();
	}
	
	void Update () 
	{
		// The serialized material is reassigned every frame, so any other change to this
		// renderer's material lasts at most one frame.
		if(m_MeshRenderer != null)
			m_MeshRenderer.material = m_Material;
	}
}
