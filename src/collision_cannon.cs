/*
 * Bounces surprises off this object. A surprise is ignored until 0.1 seconds after launch; after
 * that its velocity is cleared and it gets an impulse along the line from this object's center to
 * the surprise.
 */
using UnityEngine;
using System;
using UnityScript.Lang;

[Serializable]
public class collision_cannon : MonoBehaviour
{
	public float _force;
	public Animator anim_spawn;

	public void Start()
	{
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		var go = collision.gameObject;
		if (go.name.StartsWith("surprise") && !(go.GetComponent<define_surprise>().getTimeSinceLaunch() < 0.1f))
		{
			var _dir = (go.transform.position - transform.position).normalized;
			Rigidbody _rigidbody = go.GetComponent<Rigidbody>();
			// Clearing velocity first makes the outgoing speed independent of the incoming speed:
			// with _force 50 and the mass of 10 that define_surprise sets, it leaves at 5.
			_rigidbody.velocity = Vector3.zero;
			_rigidbody.AddForce(_dir * _force, ForceMode.Impulse);
			// Only an animator idle in egg_idle on layer 0 is retriggered, with a trigger named
			// anim_ plus this object's name.
			if (anim_spawn.GetCurrentAnimatorStateInfo(0).IsName("egg_idle"))
			{
				anim_spawn.SetTrigger(Boo.Lang.Runtime.RuntimeServices.op_Addition("anim_", name));
				GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("playSfxCollCannon");
			}
		}
	}

	public void Main()
	{
	}
}
