using UnityEngine;
using UnityScript.Lang;
/**
*@brief Class to control game object deactivation and activation.
*It can store pool game objects.
*Get pool objects.
*Remove all game objects from scene.
*Deactivate all game objects from scene.
@date 23/12/2016
@version 1.0
*/
[System.Serializable] public class GameObjectPool
{
    /// <summary>
    /// Holds the pooled instances; handed out in round-robin order by GetGameObject, not by active
    /// state.
    /// </summary>
    private GameObject[] pool;
    private int poolSize;
    private int index;
    public virtual void Intialize(Array what, GameObject p_particle, int size, bool active)//! Intialize with array pool objects and random objects.
    {
        // create only if one doesn't exist
        if ( pool == null )
        {
            // The array is sized only on the first call, so a later call with a longer source
            // array would index past the pool; the size argument is ignored here.
            poolSize = what.length;
            pool = new GameObject[poolSize];
        }

        // Shuffles the caller's array in place, so the source order changes on every call.
        RandomizeBuiltinArray(what);
        for ( int i = 0; i < poolSize; i++ )
        {
            // Each instance gets its own child copy of p_particle placed at the item's position
            // and rotation.
            pool[i] = Object.Instantiate((Object)what[i]) as GameObject;
            GameObject particle = Object.Instantiate(p_particle, pool[i].transform.position, pool[i].transform.rotation) as GameObject;
            particle.transform.parent = pool[i].transform;
            pool[i].SetActive(active);
        }
    }
    public virtual void Intialize(GameObject what, int size, bool active)//! Intialize with an object.
    {
        poolSize = size;
        pool = new GameObject[poolSize];

        for ( int i = 0; i < poolSize; i++ )
        {
            pool[i] = Object.Instantiate(what) as GameObject;
            pool[i].SetActive(active);
        }
    }
    /// <summary>
    /// Wraps to slot 0 after the last slot, so once every slot has been handed out an item already
    /// in play is returned again.
    /// </summary>
    public virtual GameObject GetGameObject()//! get object inactive from pool.
    {
        // Covers an index left over from an earlier, larger pool as well as the normal wrap.
        if ( index >= poolSize )
            index = 0;
        return pool[index++];
    }
    public virtual void RemoveAll()//! Method to remove all GameObjects in the scene.
    {
        for ( int i = 0; i < poolSize; i++ )
        {
            GameObject item = pool[i];
            // Items without a define_surprise component are destroyed without any cleanup call.
            define_surprise s = item.GetComponent("define_surprise") as define_surprise;
            if (s) s.clean();
            Object.Destroy(item);
        }
    }
    public virtual void Deactivate()//! method to deactivate all game objects in the game.
    {
         for ( int i = 0; i < poolSize; i++ )
         {
             GameObject item = pool[i];
             define_surprise s = item.GetComponent("define_surprise") as define_surprise;
             if (s) s.DeactivateNoCollected();
         }
    }
    public virtual void resetPool(GameObject locator)//! reset the position in all GameObjects
    {
         for ( int i = 0; i < poolSize; i++ )
         {
             pool[i].SetActive(false);
             if (locator) pool[i].transform.position = locator.transform.position;
         }
    }

   public static void RandomizeBuiltinArray (Array arr) {
          for (int i = arr.length - 1; i > 0; i--) {
              // The upper bound of the int overload is exclusive, so i + 1 lets rnd be any of
              // 0..i and an element may stay in its own slot.
              int rnd = Random.Range(0, i + 1);
              object tmp = arr[i];
              arr[i] = arr[rnd];
              arr[rnd] = tmp;
          }
      }
}
