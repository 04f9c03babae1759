using UnityEngine;

public class SkyboxManagement : MonoBehaviour
{
    public Material mapSkybox;

    // Start is called before the first frame update
    void Start()
    {
        applySkybox();
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }

    public void applySkybox()
    {
        if (mapSkybox != null)
        {
            RenderSettings.skybox = mapSkybox;
            // Needed so that ambient lighting and reflections pick up the new skybox.
            DynamicGI.UpdateEnvironment();
        }
    }
}
