/*
 * Randomly orients the object once, then moves it each frame along its local axis at speed units
 * per second.
 */
using UnityEngine;

public class CFX3_Demo_Translate : MonoBehaviour {

    public bool gravity=false;
    Vector3 dir;
    public float speed = 30.0f;
    public Vector3 rotation = Vector3.forward;
    public Vector3 axis = Vector3.forward;

    private void Start()
    {
        dir = new Vector3(
                Random.Range(0, 360f),
                Random.Range(0, 360f),
                Random.Range(0, 360f)
            );

        // Scaling by rotation keeps the random angle only on axes whose component is nonzero, so
        // the default forward vector randomizes only the z angle.
        dir.Scale(rotation);
        transform.localEulerAngles=dir;
    }

    void Update () {
        transform.Translate(axis * speed * Time.deltaTime,Space.Self);
    }
}
