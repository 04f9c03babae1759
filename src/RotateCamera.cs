using UnityEngine;

public class RotateCamera : MonoBehaviour
{
    private float MouseRotateSpeed = 80f;
    // Start is called before the first frame update
    void Start()
    {   
    }

    // Update is called once per frame
    void Update()
    { 
        float x = Input.GetAxis("Mouse X") * MouseRotateSpeed * Time.deltaTime;
        float y = Input.GetAxis("Mouse Y") * MouseRotateSpeed * Time.deltaTime;

        // The rotation applied here is replaced straight away by the main camera's angles on the
        // next line, with roll forced to 0.
        transform.Rotate(-y, x, 0);
        Vector3 camRotation = Camera.main.transform.eulerAngles;
        transform.eulerAngles = new Vector3(camRotation.x, camRotation.y, 0);
    }
}
