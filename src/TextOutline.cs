using UnityEngine;

namespace Splash
{
	/// <summary>
	/// Keeps the outline of a TextMesh in step with it: the outline is the TextMesh copies among
	/// this object's children, which take over the text, anchor, size and alpha of the main text
	/// and keep their own colour.
	/// </summary>
	public class TextOutline : MonoBehaviour
	{
		/// <summary>
		/// A text without a TextOutline has no outline to update.
		/// </summary>
		public static void UpdateOutlines(TextMesh textMesh)
		{
			TextOutline outline = textMesh.GetComponent<TextOutline>();
			if (outline != null)
			{
				outline.UpdateOutlines();
			}
		}

		public void UpdateOutlines()
		{
			TextMesh textMesh = GetComponent<TextMesh>();
			foreach (Transform child in transform)
			{
				TextMesh copy = child.GetComponent<TextMesh>();
				if (copy != null)
				{
					copy.text = textMesh.text;
					copy.anchor = textMesh.anchor;
					copy.characterSize = textMesh.characterSize;
					copy.color = copy.color.withAlpha(textMesh.color.a);
				}
			}
		}
	}
}
