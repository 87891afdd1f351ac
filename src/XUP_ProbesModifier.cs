/*
 * When selected in the editor, draws a unit wire cube in the object's local space.
 */
using UnityEngine;

public class XUP_ProbesModifier : MonoBehaviour {
	public LightProbeGroup lightProbesGroup;

	void OnDrawGizmosSelected()
	{
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireCube(Vector3.zero,Vector3.one);
	}

	void Start () {
	}
	
	void Update () {
	}
}
