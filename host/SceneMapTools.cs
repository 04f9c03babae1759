using System.Linq;
using StandIn;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Scene 4: the map tools, as a level designer has them in the editor: the gizmo grid, a grid of
    /// tiles and a set of decorations whose setters give every child its marker, the tiles snapping
    /// to whole coordinates, and the Inspector's buttons that remove the duplicates.
    /// </summary>
    public class SceneMapTools
    {
        public void Build()
        {
            Kit.Add<SceneView>("Scene view", (GameObject)null);
            // Added from the editor's menu to a new empty object, which the editor then resets.
            Engine.SendMessage(Kit.Add<GridPreview>("GameObject", (GameObject)null), "Reset");

            GridDefaultSetter grid = Kit.Add<GridDefaultSetter>("Grid", (GameObject)null);
            Children(grid.gameObject, "ground_cube_grass", new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(2.4f, 0, 3.6f), new Vector3(1, 0, 0),
                new Vector3(1, 1, 12), new Vector3(11, 1, 2));
            DecorationDefaultSetter decorations = Kit.Add<DecorationDefaultSetter>("Decorations", (GameObject)null);
            Children(decorations.gameObject, "tree_1", new Vector3(3, 0.5f, 3), new Vector3(3, 0.5f, 3), new Vector3(1, 1, 12), new Vector3(11, 1, 2));

            GameObject inspector = new GameObject("Inspector", typeof(RectTransform), typeof(Canvas));
            Kit.Button(inspector, "GridDuplicates", "Supprimer les doublons de la grille", grid, "checkDuplicate");
            Kit.Button(inspector, "DecorationDuplicates", "Supprimer les doublons des décors", decorations, "checkDuplicate", decorations.gameObject);
        }

        /// <summary>Objects put under parent at those places, named as the editor names duplicates: name, name (1), name (2)...</summary>
        private static void Children(GameObject parent, string name, params Vector3[] places)
        {
            for (int i = 0; i < places.Length; i++)
            {
                GameObject child = Kit.Obj(i == 0 ? name : name + " (" + i + ")", parent);
                child.AddComponent<MeshRenderer>();
                child.transform.localPosition = places[i];
            }
        }
    }

    /// <summary>The editor's Scene view: each repaint draws the gizmos of every active component.</summary>
    public class SceneView : MonoBehaviour
    {
        private void LateUpdate()
        {
            Gizmos.lines.Clear();
            foreach (MonoBehaviour b in Engine.AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList())
            {
                if (b.enabled) Engine.SendMessage(b, "OnDrawGizmos");
            }
        }
    }
}
