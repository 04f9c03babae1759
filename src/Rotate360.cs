using UnityEngine;

/// <summary>
/// Spins the object around world-up at 90 degrees per second, one turn every 4 seconds.
/// </summary>
public class Rotate360 : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(Vector3.up, Time.deltaTime * 90.0f);
    }
}
