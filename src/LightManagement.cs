/*
 * Applies the inspector's rotation, colour and intensity to the scene light found by the name
 * "Directional Light". This happens once at Start and again on any later call to
 * applyConfiguration.
 */
using UnityEngine;

public class LightManagement : MonoBehaviour
{
    private Light directionalLight;
    public Vector3 rotation;
    public Color color;
    public float intensity;

    // Start is called before the first frame update
    void Start()
    {
        applyConfiguration();
    }

    public void applyConfiguration()
    {
        bool isSuccess = false;
        // The light is looked up by exact object name on each call, so renaming it in the scene
        // makes this log an error and change nothing.
        GameObject directionalLightObj = GameObject.Find("Directional Light");
        if (directionalLightObj!=null)
        {
            directionalLight = directionalLightObj.GetComponent<Light>();
            if (directionalLight!=null)
            {
                directionalLight.transform.eulerAngles = rotation;
                directionalLight.color = color;
                directionalLight.intensity = intensity;
                isSuccess = true;
            }
        }

        if (!isSuccess)
            Debug.LogError("Object Directional Light not found ; unable to apply light configuration !");
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }
}
