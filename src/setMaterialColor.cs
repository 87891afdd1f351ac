/*
 * Gives the renderer a material whose color SetColor can change: either the renderer's own
 * material, or, when _clone is set, a new _shader material that takes over the old main texture
 * and _color. Start then sets it to white at half alpha, replacing _color.
 */
using System;
using UnityEngine;

[System.Serializable]
public class setMaterialColor : MonoBehaviour {
	public bool _clone;
	public Shader _shader;
	public Color _color;
	Material g_material;
	public virtual void Start () {
		if (! (_clone)){
			g_material = GetComponent<Renderer>().material;
		}else {
		if ((! (g_material))){
				g_material = new Material(_shader);
			}
			Material mat = GetComponent<Renderer>().material;
			g_material.SetTexture("_MainTex",mat.mainTexture);
			g_material.color = _color;
			GetComponent<Renderer>().material = g_material;
		}
		Color color = Color.white;
		
		color.a = 0.5f;
		this.SetColor(color);
	}
	public virtual void SetColor ( Color p_color ) {
		if (g_material){
			g_material.color = p_color;
		}
		
	}
	
	public virtual void Main () {
	}
	
}
