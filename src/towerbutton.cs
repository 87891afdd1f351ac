/*
 * Logs a marker when this object's collider is clicked.
 */
using UnityEngine;

[System.Serializable]
public class towerbutton : MonoBehaviour {
	
	public virtual void OnMouseDown () {
		Debug.Log("----------->>>");
	}
	
	public virtual void Main () {}
}
