/*
 * Each press of D toggles a character between its default body and an instance of bodyReplacement.
 * On a swap, the replacement's skinned mesh moves under the default mesh's parent and binds to its
 * bones, its cloth colour is randomised, and the default is hidden. The next press destroys the
 * replacement and shows the default again, and hasChanged and currentBody carry that state between
 * presses.
 */
using UnityEngine;

public class RuntimeStuffAssoc : MonoBehaviour
{
    public GameObject bodyReplacement;
    public GameObject defaultBody;

    private bool hasChanged;
    private GameObject currentBody;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.D))
        {
            if(!hasChanged) 
            {
                var replacement = Instantiate(bodyReplacement);

                // The default body's renderer supplies the transform and skeleton; both objects
                // need a SkinnedMeshRenderer, or the lines below throw.
                var SkinRenderer = defaultBody.GetComponent<SkinnedMeshRenderer>();

                var replacementSkin = replacement.GetComponent<SkinnedMeshRenderer>();

                replacementSkin.transform.parent = SkinRenderer.transform.parent;
                replacementSkin.transform.localPosition = SkinRenderer.transform.localPosition;
                replacementSkin.transform.localRotation = SkinRenderer.transform.localRotation;
                replacementSkin.transform.localScale = SkinRenderer.transform.localScale;
                // Sharing the default's bones and root bone makes the replacement deform with the
                // existing rig.
                replacementSkin.bones = SkinRenderer.bones;
                replacementSkin.rootBone = SkinRenderer.rootBone;

                replacementSkin.enabled = true;

                // sharedMaterial is the material asset itself, so the colour change reaches every
                // renderer that uses it.
                Material material = replacementSkin.sharedMaterial;

                string part = "cloth2";

                // Set a random color for testing purpose
                string varName = "_" + part.ToUpper() + "COLOR";
                // The property name here is "_CLOTH2COLOR".
                material.SetColor(varName, Random.ColorHSV());

                replacementSkin.gameObject.SetActive(true);
                SkinRenderer.gameObject.SetActive(false);
                
                currentBody = replacement;
                hasChanged = true;
            } else {
                defaultBody.SetActive(true);
                // Removes the instance created on the previous press.
                Destroy(currentBody); 
                currentBody = null;
                hasChanged = false;
            }
        }
    }
}
