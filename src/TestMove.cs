using UnityEngine;

public class TestMove : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 newPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        // Moves along world x at 5 units per second, independent of frame rate.
        newPos.x += (5 * Time.deltaTime);
        transform.position = newPos;
    }
}
