using UnityEngine;

/// <summary>
/// Copies this object's scale onto its direct children every frame.
/// </summary>
public class ResizeAnimationChildren : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        foreach (Transform child in transform)
        {
            child.transform.localScale = transform.localScale;
        }
    }
}
