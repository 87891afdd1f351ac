/*
 * Drives one surprise object from launch to collection. Start makes a copy of the optional sphere
 * prefab, which Update keeps on the surprise while it is uncollected, and starts counting time
 * since launch. setWaitToCollect makes the body kinematic, and Update eases it toward the collect
 * point until startRewind hands it back to physics. collectSurprise shrinks it, turns off shadows,
 * drops the sphere and plays a win jump. After that, Update fires an alternating idle jump every 8
 * to 16 seconds unless b_offIdle is set.
 */
using UnityEngine;
using System;
using UnityScript.Lang;

[Serializable]
public class define_surprise : MonoBehaviour
{
	public string type;
	public GameObject sphere;
	private GameObject _sphere;
	private bool collected;
	private bool waitToCollect;
	private float _time_since_launch;
	private Vector3 collectPos;
	private mk_derby_main scr_main;
	private float time_idle;
	public bool b_offIdle;
	public int last_idle_anim;
	/// <summary>
	/// Bounds in seconds of the random idle timer, set to 8 and 16 by the constructor.
	/// </summary>
	float MIN_TIME_RANDOM;
	float MAX_TIME_RANDOM;
	private GameObject pFx;
	private bool waitToRewind;

	public virtual void Start()
	{
		if (sphere) _sphere = GameObject.Instantiate(sphere) as GameObject;
		collected = false;
		waitToCollect = false;
		var _rigidbody = (Rigidbody)gameObject.GetComponent(typeof(Rigidbody));
		_rigidbody.mass = 10;
		_rigidbody.isKinematic = false;
		var _controller = GameObject.Find("_script");
		scr_main = (mk_derby_main)_controller.GetComponent("mk_derby_main");
		_time_since_launch = 0;
		time_idle = UnityEngine.Random.Range(MIN_TIME_RANDOM, MAX_TIME_RANDOM);
		pFx = GameObject.Find("FxStar");
	}

	public virtual void setWaitToCollect(Vector3 pos_to_collect)
	{
		waitToCollect = true;
		waitToRewind = true;
		GetComponent<Rigidbody>().isKinematic = true;
		collectPos = pos_to_collect;
	}

	public virtual bool isFree()
	{
		// Free means neither waiting to be collected nor already collected.
		return !waitToCollect && !collected ? true : false;
	}

	public virtual void playParticle()
	{
		if (pFx != null) pFx.SetActive(true);
	}

	public virtual void playAnimWin()
	{
		// The animated rig is looked up under transform_2 first, then directly under the root;
		// setEndGame and Update use the same lookup.
		var _father = transform.Find("transform_2/CTRL_Dad");
		if (!_father) _father = transform.Find("CTRL_Dad");
		var _anim = (Animator)_father.GetComponent("Animator");
		_anim.enabled = true;
		// Integer Range excludes the upper bound, so this picks salto_1, salto_2 or salto_3.
		var _randomTrigger = UnityEngine.Random.Range(1, 4);
		_anim.SetTrigger(Boo.Lang.Runtime.RuntimeServices.op_Addition("salto_", _randomTrigger));
	}

	public virtual void setEndGame()
	{
		var _father = transform.Find("transform_2/CTRL_Dad");
		if (!_father) _father = transform.Find("CTRL_Dad");
		var _anim = (Animator)_father.GetComponent("Animator");
		_anim.enabled = true;
		// Setting b_offIdle stops the idle jumps fired by Update.
		b_offIdle = true;
		_anim.SetTrigger("idle");
	}

	public virtual void collectSurprise()
	{
		last_idle_anim = 0;
		collected = true;
		waitToCollect = false;
		if (type == "car")
		{
			Debug.Log("collect surprise car");
			transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
		}
		else if (type == "creature") transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
		EnableShadowRenderersRecursive(transform, false);
		b_offIdle = false;
		float _bounds = 0;
		var _total_child = transform.childCount;
		// Visits children up to and including the first with a Renderer. Each visited child moves
		// 0.2 down and 0.1 forward locally when the type is creature. The Y unfreeze and the
		// gravity switch-off run only for visited children without a Renderer.
		for (var _i = 0; _i < _total_child; _i++)
		{
			var _r_model = transform.GetChild(_i).GetComponent<Renderer>();
			var _transf = transform.GetChild(_i).GetComponent<Transform>();
			if (_transf && type == "creature")
			{
				var localPosition = _transf.localPosition;
				localPosition.y -= 0.2f;
				localPosition.z += 0.1f;
				_transf.localPosition = localPosition;
			}
			if (_r_model)
			{
				_bounds = _r_model.bounds.size.y * 0.5f;
				break;
			}
			GetComponent<Rigidbody>().constraints = GetComponent<Rigidbody>().constraints & (~RigidbodyConstraints.FreezePositionY);
			GetComponent<Rigidbody>().useGravity = false;
		}
		deactivateSphere();
		playAnimWin();
	}

	public virtual void deactivateSphere()
	{
		if (_sphere)
		{
			// The surprise is taken off the global list only when a sphere copy exists, here and
			// in clean.
			mk_parameter.RemoveSurprise(gameObject);
			_sphere.SetActive(false);
		}
	}

	public virtual void clean()
	{
		if (_sphere)
		{
			mk_parameter.RemoveSurprise(gameObject);
			UnityEngine.Object.Destroy(_sphere);
		}
	}

	public virtual void DeactivateNoCollected()
	{
		if (!collected)
		{
			gameObject.SetActive(false);
			clean();
		}
	}

	public virtual void EnableShadowRenderersRecursive(Transform root, bool enable)
	{
		// Shadow casting is switched off on root and on every descendant that has a Renderer.
		if (root.GetComponent<Renderer>()) root.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		foreach (Transform child in root)
		{
			EnableShadowRenderersRecursive(child, enable);
		}
	}

	public virtual bool isCollected()
	{
		return collected;
	}

	public virtual float getTimeSinceLaunch()
	{
		return _time_since_launch;
	}

	public virtual void startRewind()
	{
		waitToRewind = false;
		GetComponent<Rigidbody>().isKinematic = false;
	}

	public virtual void Update()
	{
		// At 60 frames per second the factor is about 5/60, so each frame covers roughly 8 percent
		// of the remaining distance to collectPos.
		if (waitToRewind) gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, collectPos, Time.deltaTime * 5.0f);
		if (_sphere && !collected) _sphere.transform.position = transform.position;
		if (!collected) _time_since_launch += Time.deltaTime;
		else
		{
			time_idle -= Time.deltaTime;
			if (!(time_idle > 0) && !b_offIdle)
			{
				time_idle = UnityEngine.Random.Range(MIN_TIME_RANDOM, MAX_TIME_RANDOM);
				// Range(1, 3) yields 1 or 2; after that the value alternates 1, 2, 1, so saltino_1
				// and saltino_2 take turns until collectSurprise resets it to 0.
				if (last_idle_anim == 0) last_idle_anim = UnityEngine.Random.Range(1, 3);
				else if (last_idle_anim == 1) last_idle_anim = 2;
				else if (last_idle_anim >= 2) last_idle_anim = 1;
				var _father = transform.Find("transform_2/CTRL_Dad");
				if (!_father) _father = transform.Find("CTRL_Dad");
				var _anim = (Animator)_father.GetComponent("Animator");
				_anim.enabled = true;
				_anim.SetTrigger(Boo.Lang.Runtime.RuntimeServices.op_Addition("saltino_", last_idle_anim));
			}
		}
	}

	public void Main()
	{
	}

	public define_surprise()
	{
		MIN_TIME_RANDOM = 8f;
		MAX_TIME_RANDOM = 16f;
	}
}
