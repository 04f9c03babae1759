using UnityEngine;
using static ModelGridObject;

#if UNITY_EDITOR
using UnityEditor;
#endif




[ExecuteInEditMode]
public class PlaceGridObject : MonoBehaviour
{

    public Vector3 childrenOffset;
    public IsAccessibleEnum isAccessible;
    public int teamFight;
    int directorySelected;

    [SerializeField, HideInInspector]
    int XSrc;

    [SerializeField, HideInInspector]
    int ZSrc;

    [SerializeField, HideInInspector]
    int IdMapSrc;

    [SerializeField, HideInInspector]
    private string NameMapDest = "";

    [SerializeField, HideInInspector]
    int XDest;

    [SerializeField, HideInInspector]
    int ZDest;

    [SerializeField, HideInInspector]
    int IdMapDest;

    public void OnDrawGizmos()
    {
        SnapToGrid();
    }

    public void Awake()
    {
    }

    private void SnapToGrid()
    {

        Vector3 snapPosition = new Vector3(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y), Mathf.RoundToInt(transform.position.z));
        transform.position = snapPosition;

        GetComponentsInChildren<Transform>();

    }

    private void OnGUI()
    {
    }


    public void setTeleport(int xSrc, int zSrc, int idMapSrc, int xDest, int zDest, int idMapDest, string nameMapDest)
    {
        XSrc = xSrc;
        ZSrc = zSrc;
        IdMapSrc = idMapSrc;
        XDest = xDest;
        ZDest = zDest;
        IdMapDest = idMapDest;
        NameMapDest = nameMapDest;
    }
}
