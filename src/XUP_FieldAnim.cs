/*
 * Reads and writes one shader property of this object's renderer material, packing it into a
 * Vector4 whatever its real type. Start must run first. For MaterialField, it turns field_name
 * into a property id and caches the renderer's material. MaterialGetValue and MaterialSetValue
 * both rely on that id and material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class XUP_FieldAnim : MonoBehaviour
{
	public enum AnimationType
	{
		None,
		Pulse
	}
	
	public enum FromType
	{
		GameObjectField,
		MaterialField
	}
	
	public enum FieldType
	{
		AsFloat,
		AsColorRGBA,
		AsColorRGB,
		AsColorA,
		AsVector4
	}
	
	public FromType from ;
	public FieldType type;
	public string field_name = string.Empty; 
	int _id;
	float V;
	public AnimationType animation_type = AnimationType.None;
	public float time_scale = 1f;
	public float min_range = -1;
	public float max_range = -1;
	public Transform locked_to;
	Material _material;
	

	private Vector4 _original_value;
	
	// Use this for initialization
	void Start () { 
        switch(from)
        {
		case FromType.MaterialField: 
			_id = Shader.PropertyToID (field_name); // Better precalculate for performance 
			
			Renderer r =GetComponent<Renderer>();
                // Without a Renderer the cached material stays null, and the get and set helpers
                // need one.
                if(r!=null)
                {
				 _material = r.material; 
                }
                break;  
        }     
	}
	
	Vector4 MaterialGetValue()
	{
		 
		// Components the field type does not use stay zero, so AsFloat 0.5 returns (0.5,0,0,0).
		Vector4 V = new Vector4(0,0,0,0);
		
		
		switch(type)
		{
				case FieldType.AsFloat:
					V.x = _material.GetFloat(_id);
					break;
				case FieldType.AsColorRGBA:
				// All three colour types read the full RGBA and differ only when the value is
				// written back.
				case FieldType.AsColorRGB:
				case FieldType.AsColorA:
						Color C = _material.GetColor(_id);
						V.Set(C.r,C.g,C.b,C.a);
						break;
		    	case FieldType.AsVector4:
					V = _material.GetVector(_id);
					break;
			}

			return V; 
	}
	
	void MaterialSetValue(Vector4 r)
	{
		switch(type)
		{
		case FieldType.AsFloat:
				_material.SetFloat(_id,r.x);
				break;
		case FieldType.AsColorRGBA:
				_material.SetColor(_id, new Color(r.x,r.y,r.z,r.w));
				break;
		case FieldType.AsColorRGB:
				// RGB mode keeps the material's current alpha, so writing (1,0,0,0.2) over alpha
				// 0.8 stores (1,0,0,0.8).
				Color C = _material.GetColor(_id);
				r.w = C.a;
				_material.SetColor(_id,new Color( r.x,r.y,r.z,r.w));
				break;
		case FieldType.AsColorA:
				// Alpha-only mode keeps the material's RGB and takes just r.w as the new alpha.
				C = _material.GetColor(_id); 
				C.a = r.w;
				_material.SetColor(_id,C);
				break;
		case FieldType.AsVector4:
				_material.SetVector(_id,r);
				break;
		}
	}
	
	
	// Update is called once per frame
	void Update () {		
	}
	
	void OnWillRenderObject()
	{
		 if(from==FromType.MaterialField)
		{
		}
	}
}
