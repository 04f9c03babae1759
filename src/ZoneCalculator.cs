/*
 * Computes spell cell sets on an integer grid. generateZone builds launch patterns around a cell
 * (row and column, the two diagonals, both, or a Manhattan ring), getImpactZone maps a spell's
 * zone type onto those patterns or onto its own square, line and single-cell shapes,
 * processLineOfSight keeps only cells visible from the launcher past obstacles, and
 * excludeNonTargettableObstacles drops cells holding non-targettable obstacles. generateZone
 * records added cells in a dictionary from x to lists of y, so overlapping patterns, such as the
 * centre shared by a cross and a diagonal, appear once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZoneCalculator
{
	private static bool containsPosition(int x, int y, Dictionary<int, List<int>> alreadyAddedPosition)
	{
		bool contains = false;
		if (alreadyAddedPosition.ContainsKey(x) && alreadyAddedPosition[x].Contains(y))
		{
			contains = true;
		}

		return contains;
	}

	/// <summary>
	/// Appends without checking, so callers test containsPosition first.
	/// </summary>
	private static void addPosition(int x, int y, Dictionary<int, List<int>> alreadyAddedPosition)
	{	
		if (!alreadyAddedPosition.ContainsKey(x))
		{
			alreadyAddedPosition[x] = new List<int>();
		}

		alreadyAddedPosition[x].Add(y);
	}

	/// <summary>
	/// A cell on a line is kept when its offset d from (x, y) has minPO &lt;= |d| &lt;= maxPO; with
	/// minPO 0 the centre passes too. Example: x 5, minPO 2, maxPO 3 keeps 2, 3, 7 and 8 on the
	/// row. If minPO exceeds maxPO nothing is added.
	/// </summary>
	public static List<Point2D> generateZone(int x, int y, int minPO, int maxPO, ModelSpell.LaunchZoneTypeEnum type)
	{
		List<Point2D> zone = new List<Point2D>();
		Dictionary<int, List<int> > alreadyAddedPosition = new Dictionary<int, List<int> >();
		if (type == ModelSpell.LaunchZoneTypeEnum.cross || type == ModelSpell.LaunchZoneTypeEnum.star)
		{
			for (int i = x - maxPO; i <= x + maxPO; i++)
			{
				if (i <= x - minPO || i >= x + minPO)
				{
					if (!containsPosition(i, y, alreadyAddedPosition))
					{
						zone.Add(new Point2D(i, y));
						addPosition(i, y, alreadyAddedPosition);
					}
				}
			}

			for (int i = y - maxPO; i <= y + maxPO; i++)
			{
				if (i <= y - minPO || i >= y + minPO)
				{
					if (!containsPosition(x, i, alreadyAddedPosition))
					{
						zone.Add(new Point2D(x, i));
						addPosition(x, i, alreadyAddedPosition);
					}
				}
			}
		}

		// Diagonals step x and y together, so both offsets are equal in size; star runs these
		// after the cross, and with minPO 0 and maxPO 1 yields 9 cells, the centre once.
		if (type == ModelSpell.LaunchZoneTypeEnum.diagonal || type == ModelSpell.LaunchZoneTypeEnum.star)
		{
			int j = y - maxPO;
			for (int i = x - maxPO; i <= x + maxPO && j <= y + maxPO; i++, j++)
			{
				if (i <= x - minPO || i >= x + minPO)
				{
					if (j <= y - minPO || j >= y + minPO)
					{
						if (!containsPosition(i, j, alreadyAddedPosition))
						{
							zone.Add(new Point2D(i, j));
							addPosition(i, j, alreadyAddedPosition);
						}
					}
				}
			}

			int k = y + maxPO;
			for (int i = x - maxPO; i <= x + maxPO && k >= y - maxPO; i++, k--)
			{
				if (i <= x - minPO || i >= x + minPO)
				{
					if (k <= y - minPO || k >= y + minPO)
					{
						if (!containsPosition(i, k, alreadyAddedPosition))
						{
							zone.Add(new Point2D(i, k));
							addPosition(i, k, alreadyAddedPosition);
						}
					}
				}
			}
		}

		// Keeps cells whose |dx| + |dy| lies in [minPO, maxPO] within the bounding square; minPO
		// 0, maxPO 2 gives a 13-cell diamond.
		if (type == ModelSpell.LaunchZoneTypeEnum.all)
		{
			for (int i = x - maxPO; i <= x + maxPO; i++)
			{
				for (int j = y - maxPO; j <= y + maxPO; j++)
				{	
					if (UnityEngine.Mathf.Abs(i - x) + UnityEngine.Mathf.Abs(j - y) >= minPO
					&& UnityEngine.Mathf.Abs(i - x) + UnityEngine.Mathf.Abs(j - y) <= maxPO)
					{	
						if (!containsPosition(i, j, alreadyAddedPosition))
						{
							zone.Add(new Point2D(i, j));
							addPosition(i, j, alreadyAddedPosition);
						}
					}
				}
			}
		}

		return zone;
	}

	/// <summary>
	/// Matches by coordinates, not by reference; an empty list gives false.
	/// </summary>
	public static bool positionContainedInList(Point2D position, List<Point2D> list)
	{
		bool contained = false;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].x == position.x && list[i].y == position.y)
			{
				contained = true;
				break;
			}
		}
		
		return contained;
	}
	
	public static List<Point2D> getImpactZone(ModelSpell spell, int launcherX, int launcherY, int targetX, int targetY)
	{		
		List<Point2D> impactZone = new List<Point2D>();
		// A null spell yields an empty list; shapes are centred on the target and sized by zonepo.
		if (spell != null)
		{
			ModelSpell launchedSpell = spell;
			if (ModelSpell.ZoneTypeEnum.circle == launchedSpell.zonetype)
			{
				impactZone.AddRange(generateZone(targetX, targetY, 0, launchedSpell.zonepo, ModelSpell.LaunchZoneTypeEnum.all));
			}
			else if (ModelSpell.ZoneTypeEnum.cross == launchedSpell.zonetype)
			{
				impactZone.AddRange(generateZone(targetX, targetY, 0, launchedSpell.zonepo, ModelSpell.LaunchZoneTypeEnum.cross));
			}
			else if (ModelSpell.ZoneTypeEnum.star == launchedSpell.zonetype)
			{
				impactZone.AddRange(generateZone(targetX, targetY, 0, launchedSpell.zonepo, ModelSpell.LaunchZoneTypeEnum.star));
			}
			else if (ModelSpell.ZoneTypeEnum.diagonalstar == launchedSpell.zonetype)
			{
				// diagonalstar uses only the two diagonals through the target.
				impactZone.AddRange(generateZone(targetX, targetY, 0, launchedSpell.zonepo, ModelSpell.LaunchZoneTypeEnum.diagonal));
			}
			else if (ModelSpell.ZoneTypeEnum.square == launchedSpell.zonetype)
			{
				// (2 * zonepo + 1) squared cells without deduplication, 9 for zonepo 1.
				for (int i = targetX - launchedSpell.zonepo; i <= targetX + launchedSpell.zonepo; i++)
				{
					for (int j = targetY - launchedSpell.zonepo; j <= targetY + launchedSpell.zonepo; j++)
					{
						impactZone.Add(new Point2D(i, j));
					}
				}		
			}
			else if (ModelSpell.ZoneTypeEnum.t == launchedSpell.zonetype)
			{
			}
			else if (ModelSpell.ZoneTypeEnum.line == launchedSpell.zonetype)
			{	
				// Each step is the sign of target minus launcher per axis, so the zonepo cells
				// start on the target and run away from the launcher, diagonally if both axes
				// differ: launcher (0, 0), target (2, 0), zonepo 3 gives (2, 0), (3, 0), (4, 0).
				int xDir = 0;
				int yDir = 0;
				
				if (launcherY < targetY)
				{
					yDir = 1;
				}
				else if (launcherY > targetY)
				{
					yDir = -1;
				}
				
				if (launcherX < targetX)
				{
					xDir = 1;
				}
				else if (launcherX > targetX)
				{
					xDir = -1;
				}
				
				for (int i = 0; i < launchedSpell.zonepo; i++)
				{
					impactZone.Add(new Point2D(targetX + i * xDir, targetY + i * yDir));
				}
			}
			else if (ModelSpell.ZoneTypeEnum.singlecell == launchedSpell.zonetype)
			{
				impactZone.Add(new Point2D(targetX, targetY));
			}
		}
		
		return impactZone;
	}
	
	public static List<Point2D> processLineOfSight(int launcherX, int launcherY, List<Point2D> cellsToTest, List<Obstacle> mapObstacles)
	{
		// The result keeps the order of cellsToTest; the launcher's own cell always passes, and
		// obstacles on the launcher cell never block.
		List<Point2D> processedLineOfSight = new List<Point2D>();
		
		foreach (Point2D targetCell in cellsToTest)
		{
			Point2D userEditedCell = new Point2D(targetCell.x, targetCell.y);
			bool isTargettable = true; // means we can target cells further than this one
			if (userEditedCell.x != launcherX || userEditedCell.y != launcherY)
			{
				// Same row or column: only obstacles on that axis count; one strictly between
				// blocks whatever its targettability, one on the target cell only if
				// isTargettable() is false.
				if (userEditedCell.x == launcherX || userEditedCell.y == launcherY)
				{
					if (userEditedCell.x == launcherX)
					{
						// first we go from y = launcher y to y = target y in this case
						for (int i = 0; i < mapObstacles.Count; i++)
						{
							Obstacle cellObstacle = mapObstacles[i];
							Point2D obstacle = cellObstacle;
							if (obstacle.x != launcherX || obstacle.y != launcherY)
							{
								if (obstacle.x == launcherX)
								{
									if (obstacle.y == userEditedCell.y)
									{
										if (!cellObstacle.isTargettable())
										{
											isTargettable = false;
										}
									}
									else if (launcherY < userEditedCell.y)
									{
										if (obstacle.y > launcherY && obstacle.y < userEditedCell.y)
										{
											isTargettable = false;
										}
									}
									else if (obstacle.y > userEditedCell.y && obstacle.y < launcherY)
									{
										isTargettable = false;
									}
								}
							}

							if (!isTargettable)
							{
								break;
							}
						}
					}
					else
					{
						// first we go from x = launcher x to x = target x in this case
						for (int i = 0; i < mapObstacles.Count; i++)
						{
							Obstacle cellObstacle = mapObstacles[i];
							Point2D obstacle = cellObstacle;
							if (obstacle.x != launcherX || obstacle.y != launcherY)
							{
								if (obstacle.y == launcherY)
								{
									if (obstacle.x == userEditedCell.x)
									{
										if (!cellObstacle.isTargettable())
										{
											isTargettable = false;
										}
									}
									else if (launcherX < userEditedCell.x)
									{
										if (obstacle.x > launcherX && obstacle.x < userEditedCell.x)
										{
											isTargettable = false;
										}
									}
									else if (obstacle.x > userEditedCell.x && obstacle.x < launcherX)
									{
										isTargettable = false;
									}
								}
							}
							if (!isTargettable)
							{
								break;
							}
						}
					}
				}
				else
				{
					// dx is non-zero here, so the slope is finite; the line y = slope * x +
					// customOrigin passes through the launcher cell's centre, each cell spanning
					// [x, x + 1] by [y, y + 1].
					Point2D directionVector = new Point2D(userEditedCell.x - launcherX, userEditedCell.y - launcherY);
					double deltaCoefficient = (double)directionVector.y / (double)directionVector.x;
					double customOrigin = (double)launcherY + 0.5 - deltaCoefficient * ((double)launcherX + 0.5);

					// for each cell, find the two extremities of the segment that go through it
					// these extremities are aligned with the direction launcher -> target
					// if this segment goes through the cell of an obstacle, it blocks the LOS

					for (int i = 0; i < mapObstacles.Count; i++)
					{
						Obstacle cellObstacle = mapObstacles[i];
						Point2D obstacle = cellObstacle;

						if (obstacle.x == launcherX && obstacle.y == launcherY)
						{
							continue;
						}

						// The line passes through the target cell's centre, so an obstacle there
						// is judged only by isTargettable().
						if (obstacle.x == userEditedCell.x && obstacle.y == userEditedCell.y)
						{
							if (cellObstacle.isTargettable())
							{
								continue;
							}
							else
							{
								isTargettable = false;
								break;
							}
						}

						// val1 and val2 are the line's heights at the obstacle column's edges, in
						// ascending order; the tests below ask whether that span meets
						// [obstacle.y, obstacle.y + 1]. Example: launcher (0, 0), target (2, 1)
						// gives slope 0.5, origin 0.25; obstacle (1, 0) gets 0.75 and 1.25 and
						// blocks, as does (1, 1).
						double val1 = deltaCoefficient * obstacle.x + customOrigin;
						double val2 = deltaCoefficient * (obstacle.x + 1) + customOrigin;

						if (val1 > val2)
						{
							double tmp = val1;
							val1 = val2;
							val2 = tmp;
						}

						bool lineOfSight = false;
						if ((val1 >= obstacle.y && val1 <= obstacle.y + 1) 
							|| (val2 >= obstacle.y && val2 <= obstacle.y + 1)
							|| (val1 <= obstacle.y && val2 >= obstacle.y + 1))
						{
							// the direction forms the same angle as on the drawing
							if (
							((userEditedCell.x >= launcherX && obstacle.x >= launcherX && obstacle.x <= userEditedCell.x)
							|| (userEditedCell.x <= launcherX && obstacle.x >= userEditedCell.x && obstacle.x <= launcherX))
							&& ((userEditedCell.y >= launcherY && obstacle.y >= launcherY && obstacle.y <= userEditedCell.y)
							|| (userEditedCell.y <= launcherY && obstacle.y >= userEditedCell.y && obstacle.y <= launcherY)))
							{
								// if the segment is mostly horizontal we don't take into account its slighly incline beginning/end
								if (!(val2 == obstacle.y && val1 < obstacle.y) && !(val1 == obstacle.y + 1 && val2 > obstacle.y + 1 ))
								{
									// Reached only for obstacles inside the inclusive box between
									// launcher and target, since the line is unbounded; a span
									// that merely ends on the bottom edge from below, or starts on
									// the top edge from above, does not block.
									lineOfSight = true;
								}
							}
            			}

						if (lineOfSight)
						{
							isTargettable = false;
							break;
						}
					}
				} // end test x and y != 0 loop
			}

			if (isTargettable)
			{
				processedLineOfSight.Add(new Point2D(userEditedCell.x, userEditedCell.y));
			}
		} // end cellsToTest loop
		
		return processedLineOfSight;
	}
	
	// Filter out non-targettable obstacles from a given spell zone
	// For example "stalactites" or "buildings"
	// This ensures their non-targettability cannot be messed up by the level designer
	public static List<Point2D> excludeNonTargettableObstacles(List<Point2D> spellZone, List<Obstacle> obstacles)
	{
		List<Point2D> targettableSpellZone = new List<Point2D>();

		bool isTargettable = true;

		//does the spell zone contain a non targettable obstacle ?
		foreach (Point2D spellCell in spellZone)
		{
			// Reset per cell: without it, one blocked cell would drop every cell after it. Cells
			// keep their order and duplicates.
			isTargettable = true;

			foreach (Obstacle mapObstacle in obstacles)
			{				
				if (mapObstacle.x == spellCell.x && mapObstacle.y == spellCell.y && !mapObstacle.isTargettable())
				{
					isTargettable = false;
					break;
				}
			}
			
			if (isTargettable)
			{
				targettableSpellZone.Add(spellCell);
			}
		}
		
		return targettableSpellZone;
	}
}
