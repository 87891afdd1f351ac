/*
 * Spawns pickup objects from a pool of prefabs loaded at start, launching each from one of four
 * locations with a random impulse. Start fills ar_surprises and builds the pool through
 * resetSurprises. Spawn then cycles through pool objects in order, re-enables their physics and
 * counts them in the static s_spawned, which isFreeToSpawn checks and resetSurprises sets back to
 * zero.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable] public class Portal : MonoBehaviour
{
    public GameObject[] _particle_spawn;
    public GameObject[] _spawnLocation;
    public GameObject _fx_star;
    public Array ar_surprises;
    private GameObjectPool pool_surprises = new GameObjectPool();
    private int increments;
    [System.NonSerialized]
    public static int s_spawned;
    /// <summary>
    /// Side chosen by the previous Spawn; -1 lets the first pick be any of the four.
    /// </summary>
    private int n_last;
    private mk_derby_main _main;

    public virtual void Start ()
    {
        ar_surprises = new Array();
        GameObject go;
        // Tries surprise_1 to surprise_49 and keeps only those that load, so gaps in the numbering
        // are skipped.
        for (int i = 1; i < 50; i++)
        {
            go = Resources.Load("prf_surprise/surprise_" + i, typeof(GameObject)) as GameObject;
            if (go) ar_surprises.push(go);
        }
        resetSurprises();
        increments = 0;
        GameObject g = GameObject.Find("_script");
        _main = (mk_derby_main)g.GetComponent("mk_derby_main");
        n_last = -1;
    }
    public virtual bool isFreeToSpawn ()
    {
        // True while the count is five or less, so six spawns pass before it turns false.
        return s_spawned > 5 ? false : true;
    }

    public virtual void Spawn ()
    {
        if (_main.getState()==mk_derby_main.STATE_GAME || _main.getState()==mk_derby_main.STATE_MENU)
        {
            // The pool hands out objects round-robin and wraps to the first, whether or not that
            // object is still in play.
            GameObject go = pool_surprises.GetGameObject();
            go.SetActive(true);
            ((Collider)go.GetComponentInChildren(typeof(Collider))).enabled = true;
            Rigidbody rigidbody = (Rigidbody)go.GetComponent(typeof(Rigidbody));
            rigidbody.useGravity = true;
            rigidbody.constraints = RigidbodyConstraints.None;
            GameObject loc_locator = null;
            Vector3 vv = new Vector3(Random.Range(-6,-12), 0, Random.Range(-1,1));
            int n = 0;
            for (;;)
            {
                // The integer upper bound is exclusive, so n is 0..3; the loop repeats until n
                // differs from the last side, so no side is used twice running.
                n= Random.Range(0,4);
                if (n != n_last)
                {
                    break;
                }
            }
            n_last = n;
            switch (n_last)
            {
                case 0:
                    // Sides 0 and 1 push along -z and +z, and sides 2 and 3 along -x and +x, each
                    // with a lateral offset from getRandomRangeSpawn.
                    vv = new Vector3(getRandomRangeSpawn() , 0, -Random.Range(6,12));
                    loc_locator = _spawnLocation[0];
                    ((ParticleSystem)_particle_spawn[0].GetComponent(typeof(ParticleSystem))).Play();
                break;
                case 1:
                    vv = new Vector3(getRandomRangeSpawn(), 0, Random.Range(6,12));
                    loc_locator = _spawnLocation[1];
                    ((ParticleSystem)_particle_spawn[1].GetComponent(typeof(ParticleSystem))).Play();
                break;
                case 2:
                    vv = new Vector3(-(Random.Range(6,12)), 0, getRandomRangeSpawn());
                    loc_locator = _spawnLocation[2];
                    ((ParticleSystem)_particle_spawn[2].GetComponent(typeof(ParticleSystem))).Play();
                break;
                case 3:
                    vv = new Vector3(Random.Range(6,12), 0, getRandomRangeSpawn());
                    loc_locator = _spawnLocation[3];
                    ((ParticleSystem)_particle_spawn[3].GetComponent(typeof(ParticleSystem))).Play();
                break;
            }
            go.transform.position = loc_locator.transform.position;
            // Random.Range(6,12) gives 6..11, so the main push becomes 7.2..13.2.
            vv *= 1.2f;
            define_surprise _defineSurprise = (go.transform.GetComponent("define_surprise") as define_surprise);
            if (_defineSurprise) _defineSurprise.playParticle();
            GameObject.Find("Canvas").GetComponent("UI_Canvas").SendMessage("playSpawnSfx");
            rigidbody.AddForce (vv,ForceMode.Impulse);
            increments++;
            mk_parameter.ar_surprises_in_game.Add(go);
            s_spawned++;
        }
    }
    public virtual float getRandomRangeSpawn()
    {
        float _num = Random.Range(1f,5f);
        // Gives 0..9, and six of those values are at or below 5, so about 60% of offsets are
        // negative.
        if (Random.Range(0,10) <=5)
        {
            return -_num;
        }
        return _num;
    }
    public virtual void DeactvateSurprise()
    {
        pool_surprises.Deactivate();
    }
    public virtual void resetSurprises()
    {
        s_spawned = 0;
        pool_surprises.RemoveAll();
        // The pool array is created only on the first call, sized from ar_surprises, and this
        // overload does not use the 16; each object gets a _fx_star child and starts inactive.
        pool_surprises.Intialize(ar_surprises, _fx_star, 16, false);
    }
    public virtual void Main()
    {

    }
}
