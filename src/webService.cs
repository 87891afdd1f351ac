/*
 * When startWS is called, sends one GET request with fixed headers and writes the returned text,
 * or the error, into text_log.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class webService : MonoBehaviour {

	public Text text_log;

	// Update is called once per frame
	void Update () {
	
	}

	public void startWS() {
		Debug.Log ("start WS");
		StartCoroutine(callWs()); 
	}

	/// <summary>
	/// Headers are filled and sent with the request.
	/// </summary>
	private IEnumerator callWs() {
		string url = "http://service.example/ws-portlet/api/v1/user/info";
		Debug.Log ("call "+url);
		WWWForm form = new WWWForm();
		// Headers are added to the form's header dictionary, and passing null post data to WWW
		// makes the request a GET.
		Dictionary<string, string> headers = form.headers;
		headers.Add ("User-Agent", "Magic Lanrezo 1.8.0 / 4.4.2 / samsung/klimtltexx/klimtlte:4.4.2/KOT49H/T705XXU1ANE8:user/release-keys");
		headers.Add ("Accept", "application/json; charset=utf-8" );
		headers.Add("X-Reply-Token", "MK_V1 YOUR_REPLY_TOKEN");
		headers.Add("Host", "quality.service.example");
		headers.Add("Connection", "Keep-Alive");
		
		
		WWW www = new WWW (url, null, headers);
		
		// The coroutine pauses here until the request finishes.
		yield return www;
		
		// A null error means the body arrived, and it is shown as is.
		if (www.error == null)
		{
			Debug.Log("Loaded following JSON string" + www.text);
			this.text_log.text = "Loaded :: \n" + www.text;

		}
		else
		{
			Debug.Log("ERROR: " + www.error);
			this.text_log.text = "ERROR :: \n" + www.error;
			
		}
	}


	



}
