/*
 * Lets any TextMesh call UpdateOutlines directly; a mesh without a TextOutline is left unchanged.
 */
using UnityEngine;

namespace Splash
{
	public static class TextOutlineExtensions
	{
		/// <summary>
		/// textMesh.UpdateOutlines() is TextOutline.UpdateOutlines(textMesh).
		/// </summary>
		public static void UpdateOutlines(this TextMesh textMesh)
		{
			TextOutline.UpdateOutlines(textMesh);
		}
	}
}
