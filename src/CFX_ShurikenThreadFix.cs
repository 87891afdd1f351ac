/*
 * Turns off emission on every particle system in the object and its children during Awake, then
 * one frame later turns it back on and restarts them together with their children.
 */
using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour {

    private ParticleSystem[] systems;

    void Awake()
    {
        systems = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in systems)
        {
            ps.enableEmission = false;
        }
        StartCoroutine("WaitFrame");
    }

    IEnumerator WaitFrame()
    {
        yield return null;

        foreach (ParticleSystem ps in systems)
        {
            ps.enableEmission = true;
            ps.Play(true);
        }
    }
}
