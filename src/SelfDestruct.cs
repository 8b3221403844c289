/*
 * Destroys its own GameObject a fixed number of seconds after Start, 2 by default and editable in
 * the inspector.
 */
using UnityEngine;
using System.Collections;

public class SelfDestruct : MonoBehaviour
{
    [SerializeField]
    private float timer = 2f;

    void Start()
    {
        StartCoroutine("Countdown");
    }

    private IEnumerator Countdown()
    {
        yield return new WaitForSeconds(timer);
        Destroy(gameObject);
    }
}
