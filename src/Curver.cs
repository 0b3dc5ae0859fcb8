/*
 * Samples a Bezier curve whose control points are the input list, evaluating each sample by de
 * Casteljau's repeated linear interpolation on a fresh copy of the points, with t spaced evenly
 * from 0 to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class Curver : MonoBehaviour
{


	public static List<Vector3> MakeSmoothCurve(List<Vector3> arrayToCurve, float smoothness)
	{
		List<Vector3> points;
		List<Vector3> curvedPoints;
		int pointsLength = 0;
		int curvedLength = 0;

		if (smoothness < 1.0f) smoothness = 1.0f;

		pointsLength = arrayToCurve.Count;

		// For example, 4 points with smoothness 2.4 give 4*2-1 = 7, so the loop yields 8 samples
		// at t = 0, 1/7, ..., 1.
		curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) - 1;
		curvedPoints = new List<Vector3>(curvedLength);

		float t = 0.0f;
		for (int pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength + 1; pointInTimeOnCurve++)
		{
			t = Mathf.InverseLerp(0, curvedLength, pointInTimeOnCurve);

			points = new List<Vector3>(arrayToCurve);

			for (int j = pointsLength - 1; j > 0; j--)
			{
				for (int i = 0; i < j; i++)
				{
					points[i] = (1 - t) * points[i] + t * points[i + 1];
				}

			}

			curvedPoints.Add(points[0]);

		}

		return (curvedPoints);
	}
}
