/*
 * Edits a name label from the characters typed each frame: backspace removes the last character,
 * line breaks are ignored, and other characters are appended in upper case until maxLength is
 * reached.
 */
using UnityEngine;

using Splash;

public class NameOptions : MonoBehaviour
{
	[SerializeField] private TextMesh NameText;

	[SerializeField] private int maxLength;

	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		string input = Input.inputString;
		foreach (char c in input) {
			if (c == ("\b" [0])) {
				if (NameText.text.Length != 0) {
					NameText.text = NameText.text.Substring (0, NameText.text.Length - 1);
				}
			} else {
				if (c == ("\n" [0]) || c == ("\r" [0])) {
					continue;
				}
				if (NameText.text.Length < maxLength) {
					NameText.text += c;
					NameText.text = NameText.text.ToUpper ();
				}
			}
		}	
	}
}
