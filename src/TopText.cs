/*
 * Shows the menu's animated title. SetText plays the chosen title's localized "_popin" animation
 * once and sets the timer to that animation's length; when the timer runs out, Update switches to
 * the looping localized base animation. Animation names come from the enum value in lower case,
 * e.g. TEAMVERSUS looks up "teamversus". m_Anim is set only in Start, so SetText must not be
 * called before Start.
 */
using UnityEngine;

using Spine.Unity;

namespace Splash {
public class TopText : MonoBehaviour 
{
	public enum TopTextContent
	{
		GAMEOPTIONS,
		MAINMENU,
		OPTIONS,
		TEAMVERSUS,
		VERSUS,
		ARCADE,
		NONE
	}

	TopTextContent text = TopTextContent.MAINMENU;

	SkeletonAnimation m_Anim;

	bool popIn = false;
	Chronometer popInTimer = new Chronometer(-1f, 0f);

	void Start()
	{
		m_Anim = this.GetComponent<SkeletonAnimation>();
		m_Anim.AnimationName = SingletonScriptableObject<TextLanguages>.Instance.LocalizeAnimName("mainmenu") + "_popin";
	}

	void Update()
	{
		if(popIn)
		{
			popInTimer.Update(Time.deltaTime);

			if(popInTimer.Over())
			{
				m_Anim.loop = true;
				if(text == TopTextContent.MAINMENU)
				{
					m_Anim.AnimationName = SingletonScriptableObject<TextLanguages>.Instance.LocalizeAnimName("mainmenu");
				}
				else
				{
					m_Anim.AnimationName = SingletonScriptableObject<TextLanguages>.Instance.LocalizeAnimName(text.ToString().ToLower());
				}
				popIn = false;
			}
		}
	}

	public void SetText(TopTextContent newText)
	{
		Debug.Log("NEW TOPTEXT ANIM: " + newText.ToString().ToLower());
		m_Anim.loop = false;
		if(newText == TopTextContent.MAINMENU)
		{
			m_Anim.AnimationName = SingletonScriptableObject<TextLanguages>.Instance.LocalizeAnimName("mainmenu") + "_popin";
		}
		else
		{
			m_Anim.AnimationName = SingletonScriptableObject<TextLanguages>.Instance.LocalizeAnimName(newText.ToString().ToLower()) + "_popin";
		}
		popInTimer.period = m_Anim.GetAnimDuration(SingletonScriptableObject<TextLanguages>.Instance.LocalizeAnimName(newText.ToString().ToLower()) + "_popin");
		popInTimer.Reset();
		text = newText;
		popIn = true;
	}
}
}
