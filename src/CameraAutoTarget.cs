/*
 * Places this object at the center of the axis-aligned box spanned by the direct children of
 * playZoneParent, with each child coordinate rounded toward zero. The bounds and half-extents are
 * kept in public fields, so resetBary can return to the computed center after setOverrideBary has
 * moved the object to an arbitrary point.
 */
using UnityEngine;

public class CameraAutoTarget : MonoBehaviour
{
    public GameObject playZoneParent;
    public int xmin, xmax;
    public int ymin, ymax;
    public int zmin, zmax;
    /// <summary>
    /// Half of each extent, not a position: the center on each axis is the bary value plus the
    /// matching min.
    /// </summary>
    public float baryX, baryY, baryZ;
    public int zoomMin = 5;
    public int zoomMax = 2;
    private bool IsOverrideBary = false;
    private float overrideBaryX;
    private float overrideBaryY;
    private float overrideBaryZ;

    // Start is called before the first frame update
    void Start()
    {
        this.autoTarget();
    }

    public void autoTarget()
    {
        if (playZoneParent != null)
        {
            // The bounds start inverted so that the first child sets every one of them; with no
            // children they stay at the int extremes.
            int _xmin = int.MaxValue;
            int _xmax = int.MinValue;
            int _ymin = int.MaxValue;
            int _ymax = int.MinValue;
            int _zmin = int.MaxValue;
            int _zmax = int.MinValue;

            foreach (Transform childTransform in playZoneParent.transform)
            {
                if (childTransform.position.x < _xmin)
                {
                    // The cast truncates toward zero, so a child at x = -2.7 gives -2 and one at x
                    // = 3.9 gives 3.
                    _xmin = (int) childTransform.position.x;
                }
                if (childTransform.position.x > _xmax)
                {
                    _xmax = (int)childTransform.position.x;
                }
                if (childTransform.position.y < _ymin)
                {
                    _ymin = (int)childTransform.position.y;
                }
                if (childTransform.position.y > _ymax)
                {
                    _ymax = (int)childTransform.position.y;
                }
                if (childTransform.position.z < _zmin)
                {
                    _zmin = (int)childTransform.position.z;
                }
                if (childTransform.position.z > _zmax)
                {
                    _zmax = (int)childTransform.position.z;
                }
            }

            // Example: children at x = 2 and x = 8 give baryX = 3, and the object is placed at 3 +
            // 2 = 5.
            float barycenterX = (_xmax - _xmin)/2f;
            float barycenterY = (_ymax - _ymin)/2f;
            float barycenterZ = (_zmax - _zmin)/2f;

            this.transform.position = new Vector3(barycenterX+_xmin, barycenterY+_ymin, barycenterZ+_zmin);

            xmin = _xmin;
            xmax = _xmax;
            ymin = _ymin;
            ymax = _ymax;
            zmin = _zmin;
            zmax = _zmax;
            baryX = barycenterX;
            baryY = barycenterY;
            baryZ = barycenterZ;
        }
    }

    public void setOverrideBary(float x, float y, float z)
    {
        this.transform.position = new Vector3(x, y, z);
        IsOverrideBary = true;
        overrideBaryX = x;
        overrideBaryY = y;
        overrideBaryZ = z;
    }

    public void resetBary()
    {
        this.transform.position = new Vector3(baryX+xmin, baryY+ymin, baryZ+zmin);
    }

}
