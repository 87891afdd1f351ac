/*
 * Passes each object whose name starts with "surprise" and that enters this trigger to the Tower
 * found on a parent; with no parent Tower, nothing happens.
 */
using UnityEngine;
using System;
using UnityScript.Lang;

[Serializable]
public class collision_hand : MonoBehaviour
{
	private Tower scr_tower;
	private mk_parameter scr_params;
	private Collider verify_collision;
	private int n_count;

	public void Start()
	{
		var _controller = GameObject.Find("_script");
		scr_params = (mk_parameter)_controller.GetComponent("mk_parameter");
		scr_tower = (Tower)GetComponentInParent(typeof(Tower));
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		if (scr_tower && col.gameObject.name.StartsWith("surprise"))
		{
			n_count = 0;
			scr_tower.tookObject(col.gameObject);
		}
	}

	public void Main()
	{
	}
}
