/*
 * Animates a transform. Update spins it at a constant Euler rate and bobs its local position on a
 * sine wave around the pose captured in Start. FixedUpdate blends it toward a followed target's
 * position and rotation and turns it to face a look-at target. A weight of 1 snaps each step,
 * while smaller weights ease in over several physics steps.
 */
using UnityEngine;

public class XUP_TransformModifier : MonoBehaviour {
	public Vector3 constant_rotation_speed_by_time = new Vector3(0,0,0);
	public Vector3 position_animation_multiplier = new Vector3(0,1f,0);
	public float sinusoidal_times_per_second = 0;
	
	public Vector3 original_eulers;
	public Vector3 original_position;



	public Transform target_to_follow = null;
	public Transform target_to_lookat = null;
	[Range(0,1)] public float following_position_weight = 1f;
	[Range(0,1)] public float following_rotation_weight = 1f;
	[Range(0,1)] public float lookat_weight = 1f;

	void Start () {
		original_eulers = transform.localEulerAngles;
		original_position = transform.localPosition;
	}
	
	void Update () {
		Vector3 R = transform.localEulerAngles;
		// The rotation speed is in degrees per second, scaled by the frame time.
		R += constant_rotation_speed_by_time * Time.deltaTime;
		transform.localEulerAngles = R;

		// 6.2831855 is 2π, so the rate is in cycles per second. At 0.5, one cycle takes 2 s and
		// the offset peaks at position_animation_multiplier.
		float T =6.2831855f *  Time.time * sinusoidal_times_per_second;
		float V = Mathf.Sin(T);
		
		Vector3 MV = position_animation_multiplier * V;
		// Local position is rebuilt from the original every frame, so other changes to it do not
		// persist; while a target is followed by position, FixedUpdate moves it instead.
		if(target_to_follow == null || following_position_weight <= 0)
		transform.localPosition = original_position + MV;
	}

	void FixedUpdate ()
	{
		if(target_to_follow  != null)
		{
			if(following_position_weight > 0)
			transform.position = Vector3.Lerp(transform.position, target_to_follow.position, following_position_weight); 
			if(following_rotation_weight > 0)
			transform.rotation = Quaternion.Lerp(transform.rotation, target_to_follow.rotation, following_rotation_weight); 
			      
		}
		if(target_to_lookat  != null)
		{
			// Look-at runs after following, so its rotation blend is applied last and wins.
			Quaternion lookat_rot = Quaternion.LookRotation(Vector3.Normalize(target_to_lookat.position - transform.position), Vector3.up); 
			transform.rotation = Quaternion.Lerp(transform.rotation, lookat_rot, lookat_weight);    
		}
	}
}
