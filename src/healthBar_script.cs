/*
 * Drains an Image fill as the round runs. The fill is 1 minus getPercTime: full at round start,
 * empty at TIME_MATCH, empty in STATE_WAIT_GAME and full in other states.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityScript.Lang;

[Serializable]
public class healthBar_script : MonoBehaviour
{
	private mk_derby_main _main;
	private mk_parameter _params;
	private Image _image;

	public void Start()
	{
		var _controller = GameObject.Find("_script");
		_main = (mk_derby_main)_controller.GetComponent("mk_derby_main");
		_params = (mk_parameter)_controller.GetComponent("mk_parameter");
		_image = (Image)GetComponent("Image");
	}

	public virtual void Update()
	{
		if (_image) _image.fillAmount = 1 - _main.getPercTime();
	}

	public void Main()
	{
	}
}
