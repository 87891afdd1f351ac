/*
 * Runs in edit mode and requires a MeshFilter; its Start, OnEnable and Update contain no code.
 */
using UnityEngine;
 

[ExecuteInEditMode]  
[RequireComponent(typeof(MeshFilter))]
public class XUP_MeshProjector : MonoBehaviour { 
	public float PushFactor = 0.1f;
	public float MaxDistance = 1000;
 	void Start () {
	}
    
    void OnEnable()
    { 
      }
    
     
    void Update() {  
	}
}
