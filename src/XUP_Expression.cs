/*
 * MonoBehaviour whose Start and Update callbacks contain no code.
 */
using UnityEngine;

public class XUP_Expression : MonoBehaviour {
	void Start () {
	}
	
	void Update () {
	}
}
