/*
 * Draws an underline under a Text by cloning its object and stripping every other behaviour from
 * the copy. The copy is placed under the same parent with the same scale and size, and each
 * character of its text is replaced with an underscore.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Text))]
public class Underline : MonoBehaviour {
	void Start ()
	{
		RectTransform asRect = transform as RectTransform;
		Transform t = Instantiate (asRect, asRect.position, asRect.rotation) as Transform;

		// remove all scripts from the RectTransform
		foreach (MonoBehaviour script in t.GetComponents<MonoBehaviour> ())
		{
			// except the Text, which draws the underline
			if (script is Text)
			{
				continue;
			}

			// Removing the copied Underline keeps the clone from producing an underline of its
			// own.
			Destroy (script);
		}

		t.SetParent (asRect.parent);
		t.localScale = asRect.localScale;

		Text underline = t.GetComponent<Text> ();
		underline.rectTransform.sizeDelta = asRect.sizeDelta;
		// The pattern "." does not match newlines, so "Hi\nyo" becomes "__\n__" and the line
		// breaks stay in place.
		underline.text = new Regex (".").Replace (underline.text, "_");
	}
}
