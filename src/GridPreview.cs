/*
 * Draws an editor-only reference grid in the object's local space, with brighter major lines every
 * few cells and a separate colour for the lines through zero.
 */
using UnityEngine;

public class GridPreview : MonoBehaviour
{

    public float gridScale = 1.0f;
    public int minX = -15;
    public int minY = -15;
    public int maxX = 15;
    public int maxY = 15;
    public Vector3 offset = new Vector3(-0.5f, -0.5f, 0.0f);
    public bool topDownGrid = true;
    public int gizmoMajorLines = 5;
    public Color gizmoLineColor = new Color(0.4f, 0.4f, 0.3f, 1f);
    public Vector3 gridOffset;

    Vector3 resultOffset;

    /// <summary>
    /// Runs when the component is added or reset: it renames an unnamed object and moves it to the
    /// world origin.
    /// </summary>
    void Reset()
    {
        if (name == "GameObject")
            name = "~~ GIZMO GRID ~~";
        transform.position = Vector3.zero;
    }

    void OnDrawGizmos()
    {
        // All lines below are drawn in local space, so the object's position, rotation and scale
        // move the grid.
        Gizmos.matrix = transform.localToWorldMatrix;

        Color faded = new Color(gizmoLineColor.r, gizmoLineColor.g, gizmoLineColor.b, 0.25f * gizmoLineColor.a);
        // Blends a quarter of white into the line colour.
        Color origin = Color.Lerp(Color.white, gizmoLineColor, 0.75f);

        // Bounds are inclusive. With the defaults, x runs from -15 to 15, giving 31 lines, with
        // major lines at multiples of 5 and the origin colour at 0.
        for (int x = minX; x < maxX + 1; x++)
        {
            Gizmos.color = (x % gizmoMajorLines == 0 ? gizmoLineColor : faded);
            if (x == 0)
                Gizmos.color = origin;
            Vector3 from = new Vector3(x, minY, 0.0f) * gridScale;
            Vector3 to = new Vector3(x, maxY, 0.0f) * gridScale;
            // Moves the y extent into z so the grid lies flat on the XZ plane.
            if (topDownGrid)
            {
                from = new Vector3(from.x, 0, from.y);
                to = new Vector3(to.x, 0, to.y);
            }
            // Offsets are added after scaling, so they are not multiplied by gridScale.
            resultOffset = gridOffset + offset;
            Gizmos.DrawLine(resultOffset + from, resultOffset + to);
        }
        for (int y = minY; y < maxY + 1; y++)
        {
            Gizmos.color = (y % gizmoMajorLines == 0 ? gizmoLineColor : faded);
            if (y == 0)
                Gizmos.color = origin;
            Vector3 from = new Vector3(minX, y, 0.0f) * gridScale;
            Vector3 to = new Vector3(maxX, y, 0.0f) * gridScale;
            if (topDownGrid)
            {
                from = new Vector3(from.x, 0, from.y);
                to = new Vector3(to.x, 0, to.y);
            }
            resultOffset = gridOffset + offset;
            Gizmos.DrawLine(resultOffset + from, resultOffset + to);
        }
    }

}
