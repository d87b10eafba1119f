/*
 * Plays the controller tutorial animation for one action and shows the matching translated hint.
 * SetAnim can be called before Start has run. The integer value of the state picks both the
 * animation name and the text mesh.
 */
using UnityEngine;
using Spine.Unity;

namespace Splash
{
	public class LoadController : MonoBehaviour 
	{
		[SerializeField] private TextMesh[] textMeshes;

		SkeletonAnimation m_Anim;
		string[] animName = {"move", "jetpack", "shoot", "stomp", "super"};
		public string controllerName = "360";
		
		// Use this for initialization
		void Start ()
		{
			m_Anim = GetComponent<SkeletonAnimation>();
		}
		
		// Update is called once per frame
		void Update ()
		{
		}
		
		public void SetAnim(LoadControllerState state)
		{
			// Gets the SkeletonAnimation directly when SetAnim runs before Start.
			if(m_Anim == null)
				Start();

			// The animation name joins the controller and the action: with "360" and the jetpack
			// state at position 1, the name is "360_jetpack".
			m_Anim.AnimationName = controllerName + "_" +animName[(int)state];

			foreach(TextMesh text in textMeshes)
			{
				text.gameObject.SetActive(false);
			}

			// The state indexes textMeshes as well, so the order of the meshes must match the
			// state enum and animName.
			textMeshes[(int)state].gameObject.SetActive(true);

			switch (state)
			{
				case LoadControllerState.MOVE:
					textMeshes[(int)state].text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.move_around);
					break;
				case LoadControllerState.JETPACK:
					textMeshes[(int)state].text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.jetpack);
					break;
				case LoadControllerState.SHOOT:
					textMeshes[(int)state].text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.shoot);
					break;
				case LoadControllerState.STOMP:
					textMeshes[(int)state].text = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.air_stomp);
					break;
				case LoadControllerState.SUPER:
					textMeshes[(int)state].anchor = TextAnchor.MiddleLeft;
					// Breaks the line before the first parenthesis: "Use super (hold X)" becomes
					// "Use super " then a new line with "(hold X)". Only the first two pieces are
					// kept.
					string[] tab = SingletonScriptableObject<TextLanguages>.Instance.GetWord(TextCode.use_super_attack).Split('(');
					string temp = tab[0] + "\n(" + tab[1];
					
					textMeshes[(int)state].text = temp;
					break;
			}

			// The outline is rebuilt after the text changes so it matches the new string.
			TextOutline.UpdateOutlines(textMeshes[(int)state]);
		}
	}
}
