/*
 * Empty marker attribute for inspector fields that hold a resource path.
 */
using UnityEngine;

public class ResourcePathAttribute : PropertyAttribute
{
    public ResourcePathAttribute() { }
}
