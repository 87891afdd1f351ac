/*
 * Gets a session token from the Android activity, downloads the parent and child avatars it
 * unlocks, and later uploads a picture and shares it with those users. Start obtains the activity
 * and requests the token. Java replies by calling readToken through this GameObject's name, which
 * starts callWs, which in turn starts ParseAvatarSettings to fill _users_dictionary. The flags
 * _END_GET, _INVALID, _NEED_REFRESH and _USER_CHANGED hold the state that SERVICE_STATUS reports
 * and RefreshDone clears. ShareImage uploads through FormUpload, and UploadCallback then posts the
 * share JSON synchronously and answers through the stored callback.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;
using System.Net;
using System.Text;
using SimpleJSON;


using System.Collections;
using UnityEngine.UI;


public class MKServices2015 : MonoBehaviour {




	#region DEBUG

	public Text g_debug;
	#endregion

	#region CALL JAVA

	//self module in Java
	private AndroidJavaClass js_unity_class; 
	//current context/activity - Android, to be used as plugin functions arguments
	private static AndroidJavaObject js_currentActivity;  
	#endregion
	#region APP_STATUS
	//flags the status of the app
	bool _last_focus_status=false;
	bool _initialized=false;
	bool _USER_CHANGED=false;
	/// <summary>
	/// ParseAvatarSettings sets this when it finishes, and it stays set until RefreshDone, so
	/// SERVICE_STATUS keeps reporting NEW_USER or USER_REFRESHED until the caller acknowledges.
	/// </summary>
	bool _NEED_REFRESH=false;
	bool _offline = true;
	string _user;
	string _comment;
	WorkCompletedCallBack _callback;

	bool _END_GET=true;
	bool _INVALID=true;
	/// <summary>
	/// This is stored only after both web requests succeed. It signs uploads and shares, and
	/// readToken compares against it to decide _USER_CHANGED.
	/// </summary>
	string _last_valid_token=string.Empty;

	string _avatar_info=string.Empty;
	string _avatars_children=string.Empty;

	public delegate void WorkCompletedCallBack(bool done);
	
	/// <summary>
	/// Keyed by avatar name. The parent is added first, and each child is then written by name.
	/// </summary>
	Dictionary<string,UserInfo> _users_dictionary=new Dictionary<string, UserInfo>();
	#endregion
	public string _last_error="NONE";
	#region CONSTANTS
	public static string NO_TOKEN="NO_FOUND_TOKEN";

	public static string MK_APP_URL="companionapp:/";
	public static string APP_ID="YOUR_APP_ID";
	public static string SERVICE_NAME = "com.vendor";
	public static string GROUP_NAME = string.Empty ;
	public static string TOKEN_KEY = "session_token";
	public static string HOST= "api.service.example";
	
	public static string URL_USER_INFO = "https://"+HOST+"/ws-portlet/api/v1/user/info" ;
	public static string URL_USER_AVATARS = "https://"+HOST+"/ws-portlet/api/v1/user/avatars" ;
	public static string URL_USER_UPLOAD = "https://"+HOST+"/ws-portlet/api/v1/familyDiary/upload?appId="+APP_ID ;
	public static string URL_USER_SHARE = "https://"+HOST+"/ws-portlet/api/v1/familyDiary/share?appId="+ APP_ID ;
	public static string URL_USER_COMMENT = "https://"+HOST+"/ws-portlet/api/v1/familyDiary/addComment/" ;
	#endregion

	// Use this for initialization
	void Start () {
		Debug.Log ("MKServices2015 Start");
		js_unity_class = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		// This is kept in a static field so the static notification and login helpers can call
		// into Java, which means Start must have run before any of them are used.
		js_currentActivity = js_unity_class.GetStatic<AndroidJavaObject>("currentActivity");
		GetToken ();
		ClearLocalNotifications ();
	
	}
	void OnApplicationFocus(bool focusStatus)
	{
		_last_focus_status=focusStatus;
	}
	void Update()
	{
		bool last=_offline;
		_offline = Application.internetReachability == NetworkReachability.NotReachable;
		// When connectivity comes back after an offline frame, the refresh flags are cleared and
		// _END_GET is reopened, so the next token can start a fetch.
		if (!_offline && last) {
			_NEED_REFRESH=false;
			_USER_CHANGED=false;
			_END_GET=true;
		}
	}
	public static void EnableLocalNotificationIOS8()
	{
	}
	public static void ClearLocalNotifications()
	{
	}
	public static void AddLocalNotification(string title,string message, int timeIntervalSinceNow,int notification_id)
	{
		js_currentActivity.Call ("_ANDROIDAddLocalNotification",new object[]{title,message,timeIntervalSinceNow,notification_id});
	}
	public static void DeleteLocalNotification(int notification_id)
	{
			js_currentActivity.Call ("_ANDROIDDeleteNotifications",new object[]{notification_id});
	}
	public static void Open()
	{
	}
	public static void OpenLogin()
	{
		js_currentActivity.Call ("_ANDROIDAcountManagerOpenSymerexApp", new object[]{});
	}
	//returns whether or not the token was correctly obtained
	public static bool TokenIsAvailable()
	{
		string token=null;
		if(token != null)
			return true;
		else return false;
	}

	public  void GetToken()
	{
			Debug.Log("MKServices2015 GetToken");
		string name=this.gameObject.name;
		// The GameObject name and the method name readToken tell the Java side where to send the
		// token string.
		js_currentActivity.Call("_ANDROIDAcountManagerGetToken",name,"readToken");
	}
	public void readToken(string p_token)
	{
		// _END_GET acts as a guard so only one fetch runs at a time; it is cleared here and set
		// again when parsing finishes or the request fails.
		if ( p_token != null && p_token!=NO_TOKEN && _END_GET) {
						_END_GET=false;
						// The comparison happens before any new token is stored. Because
						// _last_valid_token starts empty, the first successful fetch counts as a
						// changed user.
						_USER_CHANGED = p_token != _last_valid_token;
						// The old avatars are dropped before the fetch, so users stays empty until
						// ParseAvatarSettings completes.
						_users_dictionary.Clear ();
						_avatar_info=string.Empty;
						_avatars_children=string.Empty;
						_INVALID=false;
						StartCoroutine(callWs(p_token));
		}
	}
	/// <summary>
	/// Both requests must succeed before the token is stored; a failure with any other error
	/// reopens _END_GET so a later token can try again.
	/// </summary>
	IEnumerator callWs(string token)
	{
		Debug.Log("MKServices2015 callWs");
		WWWForm form=new WWWForm();
		Dictionary<string,string> headers=form.headers;
		headers.Add("User-Agent","Companion App 1.8.0 / 4.4.2 / samsung/klimtltexx/klimtlte:4.4.2/KOT49H/T705XXU1ANE8:user/release-keys");
		headers.Add("Accept","application/json; charset=utf-8");
		headers.Add("X-Reply-Token",token);
		headers.Add("Host",HOST);
		headers.Add("Connection","Keep-Alive");
		WWW www_info = new WWW (URL_USER_INFO,null,headers);
		yield return www_info;
		// The avatars request starts only after the info request has finished, so the two run one
		// after the other.
		WWW www_avatars = new WWW (URL_USER_AVATARS,null,headers);
		yield return www_avatars;
		if (www_info.error==null && www_avatars.error==null) {
						//now we have received the data, so we can say the token is correct 
						_last_valid_token=token;
						_avatar_info=www_info.text;
						_avatars_children=www_avatars.text;
						StartCoroutine (ParseAvatarSettings ());
		}
		else if(www_info.error != null && (www_info.error.Contains("475") || www_info.error.Contains("477") || www_info.error.Contains("454")))
		{
			_last_valid_token=string.Empty;
			_END_GET=true;
			_INVALID=true;
		}
		else
			_END_GET=true;
	}
	/// <summary>
	/// Parent first with _adult 1, then each child with _adult 0; avatar images download one after
	/// another. A repeated child name keeps the last avatar of that name.
	/// </summary>
	IEnumerator ParseAvatarSettings()
	{
		JSONNode root_info = JSON.Parse(_avatar_info);

		string url = root_info ["result"] ["avatar_settings"] ["image"].Value;
		string name = root_info ["result"] ["avatar_settings"] ["name"].Value;
		WWW www = new WWW(url);
		yield return www;
		UserInfo user = default(UserInfo);
		user._texture = www.texture;
		user._user_id = root_info ["result"] ["avatar_settings"] ["id"].Value;
		user._adult = 1;
		Debug.Log (" id_ :: " + user._user_id);
		// Add would throw on a duplicate key, but readToken cleared the dictionary, so the parent
		// is always the first entry.
		_users_dictionary.Add (name, user);
		JSONNode root_avatars = JSON.Parse(_avatars_children);
		JSONNode avatars = root_avatars ["result"] ["avatars_settings"];
		int n = avatars.Count;
		for (int j=0; j<n; j++) {
						url = avatars [j] ["image"].Value;
						name = avatars [j] ["name"].Value;
						WWW child = new WWW (url);
						yield return child;
						UserInfo user_child = default(UserInfo);
						user_child._texture = child.texture;
						user_child._user_id = avatars [j] ["id"].Value;
						user_child._adult = 0;
						Debug.Log (" id_ :: " + user_child._user_id);
		
						// Indexer assignment also replaces the parent's entry if a child has the
						// same name.
						_users_dictionary [name] = user_child;
		}
		_INVALID=false;
		_NEED_REFRESH=true;
		_END_GET=true;
	}
	//properties
	public MKStatus SERVICE_STATUS
	{
		get{
			// Checks run in priority order: offline, then invalid token, then pending refresh,
			// then READY. After the first fetch succeeds online, both _NEED_REFRESH and
			// _USER_CHANGED are true, so NEW_USER is returned until RefreshDone.
			if(Application.internetReachability == NetworkReachability.NotReachable)
				return MKStatus.OFFLINE;
			if(_INVALID)
				return MKStatus.INVALID_TOKEN;
			if(_NEED_REFRESH)
			{
				if(_USER_CHANGED)
					return MKStatus.NEW_USER;
				else 
					return MKStatus.USER_REFRESHED;
			}

			return MKStatus.READY ;

		}
	}
	public void RefreshDone()
	{
		if (_NEED_REFRESH) {
			_NEED_REFRESH = false;
			_USER_CHANGED=false;
		}
	}
	public Texture AvatarImage(string name)
	{
		// An unknown name throws KeyNotFoundException from the dictionary indexer.
		Texture t = _users_dictionary [name]._texture;
		return t;
	}
	public string GetUserNameFromJson()
	{
		JSONNode root = JSON.Parse(_avatar_info);
		return root["result"]["email"].Value;
	}


	public void ShareImage(string current_user,string comment,byte[] data, WorkCompletedCallBack callback)
	{
		_user = current_user;
		_callback = callback;
		_comment = comment;
		SendImage (data);
	}
	/// <summary>
	/// The share body holds content_id, post_type "3", a user_id only when current_user is a child,
	/// and every known user with user_type 1 for the parent and 0 for children. An unknown
	/// current_user throws.
	/// </summary>
	public string CreateJson(string current_user, string content_id)
	{
		UserInfo user = _users_dictionary [current_user];
		JSONClass json_0 = new JSONClass ();
		json_0 ["content_id"] = content_id;
		json_0 ["post_type"] = "3";
		if(user._adult==0)
				json_0 ["user_id"] = user._user_id;
		JSONArray users = new JSONArray ();
		foreach(KeyValuePair<string,UserInfo> element in _users_dictionary)
		{
			JSONClass json_1 = new JSONClass ();
			json_1["user_id"] = element.Value._user_id;
			json_1["user_type"].AsInt = element.Value._adult;
			users.Add (json_1);
		}
		json_0 ["users"] = users;
		return json_0.ToString ();
	}
	public string getNameFromPeldaNorApp()
	{
		// Java is asked for the current avatar id, and the method returns the dictionary key whose
		// _user_id matches, or null when there is no id or no match.
		string user_id = js_currentActivity.Call<string> ("_ANDROIDGetCurrentAvaterID");
		if (user_id == null)
				return user_id;
		foreach(KeyValuePair<string,UserInfo> element in _users_dictionary)
		{
			UserInfo userinfo=element.Value;
						if (userinfo._user_id == user_id)
								return element.Key;
				}
		return null;
	}
	private void SendImage(byte[] data)
	{
		_last_error = string.Empty;
		string url = URL_USER_UPLOAD;
		Dictionary<string, object> postParameters = new Dictionary<string,object>();
		postParameters.Add("file", new FormUpload.FileParameter(data, Guid.NewGuid().ToString() + ".jpg", "image/jpg"));
		// These calls overwrite FormUpload's shared static delegates, so the responses go to
		// whichever instance uploaded last.
		FormUpload._callback = UploadCallback;
		FormUpload._callback_exception = ExceptionCallback;
		FormUpload.MultipartFormDataPost (url, "Mozilla/5.0 (Windows NT 6.2; Win64; x64; rv:21.0.0) Gecko/20121011 Firefox/21.0.0", postParameters,_last_valid_token);
	}
	public void ExceptionCallback(WebException e)
	{
		if(e!=null)
			Debug.Log ("ERROR " + e.Message);
		_last_error = "SendImage: " + (e != null ? e.Message : string.Empty);
		// This runs on the response thread, and it is also reached with a null exception when the
		// failure was not a WebException.
		_callback(false);
	}
	public void UploadCallback(HttpWebResponse webResponse)
	{
		// FormUpload runs this on its response thread, and the synchronous share post below blocks
		// that thread until the post finishes.
		StreamReader sr=new StreamReader(webResponse.GetResponseStream());
		string content=sr.ReadToEnd();
		webResponse.Close();

		JSONNode root = JSON.Parse(content);
		string content_id = root["result"]["content_id"].Value;
		string json=CreateJson (_user, content_id);

		if(HTTPPOSTData (URL_USER_SHARE, json))
		_callback(true);
		else
			_callback(false);
	}
	/// <summary>
	/// Posts the JSON synchronously with the stored token. A response that GetResponse returns
	/// counts as success, while a WebException is logged, recorded in _last_error and returns
	/// false.
	/// </summary>
	private bool HTTPPOSTData(string url,string json)
	{
		byte[] Data  = Encoding.UTF8.GetBytes(json);
		HttpWebRequest myReq = 
			WebRequest.Create(url) as HttpWebRequest;
		myReq.Method = "POST";
		myReq.ContentType = "application/json";
		myReq.UserAgent="Mozilla/5.0 (Windows NT 6.2; Win64; x64; rv:21.0.0) Gecko/20121011 Firefox/21.0.0";
		myReq.CookieContainer = new CookieContainer();
		myReq.ContentLength = Data.Length;
		myReq.Headers.Add("X-Reply-Token",_last_valid_token);

		Stream newStream=myReq.GetRequestStream();
		newStream.Write(Data,0,Data.Length);
		newStream.Close();
		try
		{
			HttpWebResponse response = (HttpWebResponse)myReq.GetResponse();
			response.Close();
			return true;
		}
		catch(WebException e)
		{
			Debug.Log("ERROR "+e.Message);
			_last_error = "HTTPPOSTData"+e.Message;
			return false;
		}
	}
	public Dictionary<string,UserInfo> users
	{
		get{ return _users_dictionary;}
	}
	public int num_users
	{
		get{ return _users_dictionary.Count;}
	}
}
