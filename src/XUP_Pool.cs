/*
 * Fixed-size set of instantiated copies of one GameObject, handed out in turn.
 */
using UnityEngine;

public class XUP_Pool {
	GameObject[] pool;
	public int poolSize;
	int index = 0;

	public GameObject[] GetPool()
	{
		return pool;
	}

	public void Intialize(GameObject what, int size, bool active)
	{
		poolSize = size;
		pool = new GameObject[poolSize];
		for (int i = 0; i < poolSize; i++) {
			pool[i] = (GameObject)GameObject.Instantiate(what);
			pool[i].SetActive(active);
		}
	}

	public  GameObject GetGameObject()
	{
		// The index wraps after poolSize calls, so with size 3 the slots come out as 0, 1, 2, 0.
		if(index >= poolSize) index = 0;
		return pool[index ++];
	}

	public  void RemoveAll()
	{
		for (int i = 0; i < poolSize; i++) {
			pool[i].SetActive(false);
		}
	}
}
