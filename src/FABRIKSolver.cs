/*
 * Moves a joint chain toward a target with FABRIK, rewriting positions in place: positions[last]
 * is the fixed root, positions[0] is the end effector, and boneLengths[i] is the gap between
 * positions[i] and positions[i+1].
 */
using UnityEngine;

public static class FABRIKSolver
{
    public static void SolveFabrik(ref Vector3[] positions, ref float[] boneLengths, Vector3 ikTarget, float ikChainLength, byte iterationNumbers, float errorDistToStopSolving = 0.01f)
    {
        //The distance between the target and the root

        int positionsLengthMin1 = positions.Length - 1;
        // If the target is farther from the root than ikChainLength, the chain is laid out
        // straight from the root toward the target instead of iterating.
        if ((ikTarget - positions[positionsLengthMin1]).magnitude > ikChainLength)
        {
            //The target is unreachable
            Vector3 directionToTarget = (ikTarget - positions[positionsLengthMin1]).normalized;

            for (int i = positionsLengthMin1 - 1; i >= 0; i--)
                positions[i] = positions[i + 1] + directionToTarget * boneLengths[i];
        }
        else
        {
            Vector3 startingPosition = positions[positionsLengthMin1];
            Vector3 directionToUpdatePos = Vector3.zero;

            // Each pass pins the effector to the target and walks back to the root, then pins the
            // root again and walks out to the effector. With zero iterations the positions are
            // left unchanged.
            for (byte it = 0; it < iterationNumbers; it++)
            {
                // Stage 1: Forward Reaching
                //set the end effector ik target
                positions[0] = ikTarget;
                for (int i = 1; i <= positionsLengthMin1; i++)
                {
                    // Each joint keeps its direction from its neighbour, but the gap is reset to
                    // the bone length.
                    directionToUpdatePos = (positions[i] - positions[i - 1]).normalized * boneLengths[i - 1];
                    positions[i] = positions[i - 1] + directionToUpdatePos;
                }

                // Squared distances avoid a square root, so the default 0.01 tolerance is compared
                // as 0.0001.
                if ((positions[positionsLengthMin1] - startingPosition).sqrMagnitude < (errorDistToStopSolving * errorDistToStopSolving))
                    break;

                // Stage 2: Backward Reaching
                // set the root at original position
                positions[positionsLengthMin1] = startingPosition;
                for (int i = positionsLengthMin1 - 1; i >= 0; i--)
                {
                    directionToUpdatePos = (positions[i] - positions[i + 1]).normalized * boneLengths[i];
                    positions[i] = positions[i + 1] + directionToUpdatePos;
                }

                if ((positions[0] - ikTarget).sqrMagnitude < (errorDistToStopSolving * errorDistToStopSolving))
                    break;
            }
        }
    }
}
