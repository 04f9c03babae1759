/*
 * Sways the object around its starting rotation by adding the same 5·cos(elapsed seconds) degrees
 * to its X and Z Euler angles each frame, so it swings ±5 degrees once about every 6.3 seconds.
 */
using UnityEngine;

public class WindSimulation : MonoBehaviour
{
    Vector3 eulerAngle;
    Vector3 currentStep;
    Vector3 resultVector;
    private float ellapsedTime;


    // Start is called before the first frame update
    void Start()
    {
        eulerAngle = this.transform.eulerAngles;
        currentStep = new Vector3();
        resultVector = new Vector3();
        ellapsedTime = 0;
    }

    // Update is called once per frame
    void Update()
    {
        ellapsedTime += Time.deltaTime;
        currentStep.x = Mathf.Cos(ellapsedTime) * 5;
        currentStep.y = 0;
        currentStep.z = Mathf.Cos(ellapsedTime) * 5;
        resultVector.x = eulerAngle.x;
        resultVector.y = eulerAngle.y;
        resultVector.z = eulerAngle.z;
        // Each frame the rotation is rebuilt from the base angles, so the offsets never add up
        // across frames.
        resultVector = resultVector + currentStep;
        transform.eulerAngles = resultVector;
    }
}
