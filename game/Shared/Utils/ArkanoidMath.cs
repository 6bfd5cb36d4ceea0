/*
 * Finds where two lines cross, each line given by two points, by applying Cramer's rule to their A
 * x + B y = C forms.
 */
using UnityEngine;

namespace Welvalin.Shared.Utils
{
    public static class ArkanoidMath
    {
        /// <summary>
        /// Расчитать точку пересечения двух отрезков.
        /// </summary>
        /// <param name="firstPointStart"> Первая точка первого отрезка </param>
        /// <param name="firstPointEnd"> Вторая точка первого отрезка </param>
        /// <param name="secondPointStart"> Первая точка второго отрезка </param>
        /// <param name="secondPointEnd"> Вторая точка второго отрезка </param>
        /// <returns> При break возвращаем нули, иначе координату точки </returns>
        public static Vector2 LineIntersectionPoint(Vector2 firstPointStart, Vector2 firstPointEnd, Vector2 secondPointStart, Vector2 secondPointEnd)
        {
            float A1 = firstPointEnd.y - firstPointStart.y;
            float B1 = firstPointStart.x - firstPointEnd.x;
            float C1 = A1 * firstPointStart.x + B1 * firstPointStart.y;

            float A2 = secondPointEnd.y - secondPointStart.y;
            float B2 = secondPointStart.x - secondPointEnd.x;
            float C2 = A2 * secondPointStart.x + B2 * secondPointStart.y;

            // The denominator is zero when the lines are parallel or the same, and then the zero
            // vector is returned. Example: (0,0)-(2,2) and (0,2)-(2,0) give A1 2, B1 -2, C1 0, A2
            // -2, B2 -2, C2 -4, a denominator of -8, and the point (1,1).
            float denominator = A1 * B2 - A2 * B1;

            if (Mathf.Approximately(denominator, 0))
            {
                return Vector2.zero;
            }
            else
            {
                // The lines are unbounded here, so the point can lie outside both segments.
                return new Vector2((B2 * C1 - B1 * C2) / denominator, (A1 * C2 - A2 * C1) / denominator);
            }
        }
    }
}
