/*
 * Cycles a UI Button's sprite through a list loaded from Resources as button/B_ plus each code
 * given to CreateArraySprite. Codes with no sprite are logged and skipped. SetImage selects a
 * sprite by code, and SetNextImage advances or jumps and returns the current code.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MultiImageButton : MonoBehaviour {
	public List<Sprite> images;
	private int current_image_idx;
	Button but;

	void Awake () 
	{
	}
	
	void Start () 
	{
	
	}
	public void CreateArraySprite(List<string> p_ar)
	{
		images.Clear ();
		foreach (string s in p_ar) 
		{
			Sprite img=Resources.Load<Sprite>("button/B_"+s);
			if(img!=null)
				images.Add(img);
			else 
				Debug.Log ("ERRORE ::: nofound sprite button/B_"+s);
		}
	}
	public void SetImage(string p_name)
	{
		for (int i=0; i<images.Count; i++) {
			if(images[i].name=="B_"+p_name)
			{
				SetNextImage(i);
				return ;
			}
		}
	}
	public string SetNextImage(int idx=-1)
	{
		if (!but) {
						but = this.GetComponent<Button> ();
				}
		if (idx == -1) {
						// With the default -1 the index advances and wraps, so with three images
						// index 2 goes back to 0. Any other out-of-range idx only logs and keeps
						// the current sprite.
						current_image_idx += 1;
						if (current_image_idx >= images.Count)
								current_image_idx = 0;
						but.image.sprite = images [current_image_idx];
				}
		else if (idx >=0 && idx<images.Count)
		{
			current_image_idx=idx;
			but.image.sprite=images[current_image_idx];
		} else {
			Debug.Log("Errore: richiesta immagine non disponibile numero "+idx+" per il bottone "+ this.gameObject.name); 
					}
		string text = images [current_image_idx].name;
		// Substring(2) strips the B_ prefix, so a sprite named B_en returns "en".
		text = text.Substring (2);
		return text;
	}
	public int GetCurrentImageIdx()
	{
		return current_image_idx;
	}
}
