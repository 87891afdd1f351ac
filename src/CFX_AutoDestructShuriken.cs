/*
 * Polls its particle system every half second. Once neither it nor its children have live
 * particles, it deactivates or destroys the object, depending on OnlyDeactivate.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
    public bool OnlyDeactivate;

    void OnEnable()
    {
        // The check starts on each enable, so a deactivated object checks again when it is
        // reactivated.
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (!GetComponent<ParticleSystem>().IsAlive(true))
            {
                if (OnlyDeactivate)
                {
                    this.gameObject.SetActive(false);
                }
                else {
                    GameObject.Destroy(this.gameObject);
                }
                break;
            }
        }

    }
}
