/*
 * When Escape is pressed or released, asks the current Android activity through UnityPlayer to
 * move its task to the background.
 */
using UnityEngine;

public class PutApplicationInBackground : MonoBehaviour 
{
	void Start () 
	{
	
	}

	void Update () 
	{
		if ((Input.GetKeyDown(KeyCode.Escape)) || (Input.GetKeyUp(KeyCode.Escape)))
	    {
			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call<bool>("moveTaskToBack", true);	
	    }				
	}
}
