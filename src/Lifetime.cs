/*
 * Destroys its GameObject lifetime seconds after Start, using a coroutine.
 */
using UnityEngine;
using System.Collections;

public class Lifetime : MonoBehaviour {
    public float lifetime = 1f;

    void Start()
    {
        StartCoroutine(Kill(lifetime));
    }

    IEnumerator Kill(float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy(this.gameObject);
    }
}
