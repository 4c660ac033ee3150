/*
 * Destroys its own GameObject timeTillDestroy seconds after Start.
 */
using UnityEngine;

public class DestroyScriptAfterTime : MonoBehaviour
{
    public int timeTillDestroy;

    void Start()
    {
        Destroy(gameObject, timeTillDestroy);
    }
}
