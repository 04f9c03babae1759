/*
 * Editor marker component recording whether a decoration sits on water; its gizmo hook draws
 * nothing.
 */
using UnityEngine;
using static ModelDecoration; // attribut is water


public class PlaceDecorationObject : MonoBehaviour
{

    public ModelDecoration.IsOnWaterEnum isOnWaterEnum = ModelDecoration.IsOnWaterEnum.no;


    public void OnDrawGizmos()
    {
        
    }
}
