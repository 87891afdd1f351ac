/*
 * An empty MonoBehaviour that gives its object no behaviour of its own.
 */
using UnityEngine;

public class link_door : MonoBehaviour
{
}
