/*
 * Scrolls the main texture vertically in two half steps: after a random pause of 3 to 10 seconds,
 * offset runs up to 0.5, pauses again, then runs past 1 and restarts at 0.
 */
using UnityEngine;

[System.Serializable]
public class uv_panel_scroll : MonoBehaviour  {
	public float scrollSpeed;
	float offset;
	public float wait_time;
	bool firstchange;

	public uv_panel_scroll () {
		scrollSpeed = 1.5f;
	}
	
	public virtual void Start () {
		setWaitTime();
		firstchange = true;
	}
	
	public virtual void setWaitTime () {
		wait_time = Random.Range(3.0f, 10.0f);
	}
	
	public virtual void Update () {
		if(wait_time > 0){
			wait_time -= Time.deltaTime;
			return;
		}
		
		// At the default 1.5 per second, each half step takes about a third of a second.
		offset += Time.deltaTime * scrollSpeed;
		
		if((offset > 1) && ! (firstchange)){
			offset = 0;
			setWaitTime();
			firstchange = true;
		}else if((offset > 0.5f) && firstchange){
			firstchange = false;
			offset = 0.5f;
			setWaitTime();
		}
		
		GetComponent<Renderer>().material.SetTextureOffset ("_MainTex", new Vector2(0, offset));
	}
	
	public virtual void Main () {
	}
}
