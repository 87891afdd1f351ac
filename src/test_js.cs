/*
 * FindTheCheese casts a ray from the mouse through the main camera and turns this object to face
 * the first point hit; with no hit the rotation stays.
 */
using UnityEngine;

[System.Serializable]
public class test_js : MonoBehaviour {
	public int rodentButton;
	public float rodentRange = 250F;
	public string tagger = "tmp_plane";
	
	public virtual void Start () {
	}
	
	public virtual void Update () {
		if(Input.GetMouseButtonDown(rodentButton)){
		};
	}
	
	
	public virtual void FindTheCheese () {

		Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);

		RaycastHit h = default(RaycastHit);
		
		bool res = Physics.Raycast(r,out h);
		if(res){			
			transform.LookAt(h.point);
			
		}	
	}
	
	public virtual void Main () {
	}
}
