/*
 * Turns a map's grid objects into a dense lookup grid for a battle. The constructor finds the x/z
 * bounding box and stores each object at its coordinates minus the minimum. Along the way it
 * collects team 1 and team 2 start cells and obstacle cells. The map can be used only when both
 * teams have at least one start cell. getMapData and getElevationInterpolation take grid
 * coordinates and return null or 0 outside the box.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ModelMapRuntime
{
    /// <summary>
    /// The bounds start at opposite extremes so the first object sets both ends. With no grid
    /// objects they keep these values.
    /// </summary>
    int xMin = int.MaxValue;
    int xMax = int.MinValue;
    int yMin = int.MaxValue;
    int yMax = int.MinValue;

    /// <summary>
    /// Width and height count cells inclusively, so x from -2 to 3 gives width 6.
    /// </summary>
    int width;
    int height;

    ModelGridObject[,] mapData;

    /// <summary>
    /// Null when the map has no grid objects; otherwise filled from teamfight values 1 and 2.
    /// </summary>
    List<ModelGridObject> team1StartCells;
    List<ModelGridObject> team2StartCells;

    List<Obstacle> staticObstacles;

    bool canUse = false;

    public const int WALKABLE = 0;
    public const int NON_WALKABLE = 1;
    public const int OBSTACLE = 2;

    public List<ModelGridObject> getTeam1StartCells()
    {
        return this.team1StartCells;
    }

    public List<ModelGridObject> getTeam2StartCells()
    {
        return this.team2StartCells;
    }

    public bool canBeUsed()
    {
        return this.canUse;
    }

    public ModelMapRuntime(ModelMap map)
    {
        // With no grid objects nothing is built: mapData and the lists stay null, width and height
        // stay 0, and canUse stays false.
        if (map.modelGridObjects.Count > 0)
        {
            staticObstacles = new List<Obstacle>();
            foreach (ModelGridObject gridObject in map.modelGridObjects)
            {
                int x = gridObject.x;
                int z = gridObject.z;
                if (x < xMin)
                {
                    xMin = x;
                }
                if (x > xMax)
                {
                    xMax = x;
                }
                if (z < yMin)
                {
                    yMin = z;
                }
                if (z > yMax)
                {
                    yMax = z;
                }
            }
            width = xMax - xMin + 1;
            height = yMax - yMin + 1;

            mapData = new ModelGridObject[width, height];
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    mapData[i, j] = null;
                }
            }


            team1StartCells = new List<ModelGridObject>();
            team2StartCells = new List<ModelGridObject>();
            foreach (ModelGridObject gridObject in map.modelGridObjects)
            {
                // Objects sharing a cell overwrite one another in mapData, with the last one kept,
                // but each is still added to the start and obstacle lists.
                int x = gridObject.x - this.getMinX();
                int z = gridObject.z - this.getMinY();
                mapData[x, z] = gridObject;

                if (gridObject.teamfight == 1)
                {
                    team1StartCells.Add(gridObject);
                }
                else if (gridObject.teamfight == 2)
                {
                    team2StartCells.Add(gridObject);
                }

                if (gridObject.isaccessible == ModelGridObject.IsAccessibleEnum.isObstacle)
                {
                    // Obstacles keep the original grid coordinates, not the offset array indices.
                    staticObstacles.Add(new Obstacle(gridObject.x, gridObject.z, false));
                }
            }

            if (team1StartCells.Count > 0 && team2StartCells.Count > 0)
            {
                canUse = true;
            }
        }
    }

    public int getWidth()
    {
        return width;
    }

    public int getHeight()
    {
        return height;
    }

    /// <summary>
    /// Converts grid coordinates to array indices, so with xMin = -2, x = -2 reads index 0. Cells
    /// outside the box, or empty ones, give null.
    /// </summary>
    public ModelGridObject getMapData(int x, int y)
    {
        int i = x - getMinX();
        int j = y - getMinY();

        if(i >= 0 && i < width && j >= 0 && j < height)
        {
            return mapData[i, j];
        }

        return null;

    }

    public int getMinX()
    {
        return xMin;
    }

    public int getMaxX()
    {
        return xMax;
    }


    public int getMinY()
    {
        return yMin;
    }

    public int getMaxY()
    {
        return yMax;
    }



    /// <summary>
    /// Blends linearly from the floor cell to the ceil cell by the larger of dx and dy, so the
    /// height stays between the two. For example, halfway along x (dx=0.5, dy=0) from height 1 to
    /// height 3 gives 2. When only one of the two cells exists, its height is used; when neither
    /// exists, the result is 0.
    /// </summary>
    public float getElevationInterpolation(float x, float y)
    {
        float elevation = 0;

        int floorX = Mathf.FloorToInt(x);
        int ceilX = Mathf.CeilToInt(x);
        int floorY = Mathf.FloorToInt(y);
        int ceilY = Mathf.CeilToInt(y);

        float dx = x - floorX;
        float dy = y - floorY;

        ModelGridObject cellStart = getMapData(floorX, floorY);
        // The end cell uses both ceilings, so an off-axis point blends toward the diagonal
        // neighbour. For example, (2.5, 3.2) blends from (2,3) to (3,4) by 0.5.
        ModelGridObject cellEnd = getMapData(ceilX, ceilY);

        if (cellStart != null && cellEnd != null)
        {
            elevation = ((cellEnd.y - cellStart.y) * Mathf.Max(dx, dy)) + cellStart.y;
        }
        else
        {
            if (cellStart != null)
            {
                elevation = cellStart.y;
            }
            else if(cellEnd != null)
            {
                elevation = cellEnd.y;
            }
        }

        return elevation;

    }

    /// <summary>
    /// Null when the map had no grid objects.
    /// </summary>
    public IEnumerable<Obstacle> getStaticObstacles()
    {
        return this.staticObstacles;
    }



}
