/*
 * Destroys its own GameObject delay seconds after Start runs.
 */
using UnityEngine;

public class RemoveAfterDelay : MonoBehaviour {

    public float delay;

    void Start () {
        Destroy (gameObject, delay);
    }

    void Update () {
    }
    
}
