/*
 * Destroys its GameObject TimeToDestoy seconds after each enable.
 */
using UnityEngine;

public class DestroyTimed : MonoBehaviour {

    public float TimeToDestoy = 1f;

    void OnEnable () {
        Invoke("DestroyCustom", TimeToDestoy);
	}

    void DestroyCustom()
    {
        Destroy(gameObject);
    }
}
