namespace PridaTor.AI.PathFinding
{
    /// <summary>
    /// This class contains heuristic functions used for the path finding
    /// </summary>
    public class Heuristic
    {
        /// <summary>
        /// The Manhattan heuristic function
        /// </summary>
        /// <param name="dx"> The distance on X between a node and the destination node </param>
        /// <param name="dy"> The distance on Y between a node and the destination node </param>
        /// <returns> A value stands a node to a destination node </returns>
        public static float Manhattan(int dx, int dy)
        {
            // Callers pass absolute differences, as GetDistance does. For dx = 3 and dy = 4, this
            // gives 7, Euclidean gives 5 and Chebyshev gives 4.
            return dx + dy;
        }
        /// <summary>
        /// The Euclidean heuristic function
        /// </summary>
        /// <param name="dx"> The distance on X between a node and the destination node </param>
        /// <param name="dy"> The distance on Y between a node and the destination node </param>
        /// <returns> A value stands a node to a destination node </returns>
        public static float Euclidean(int dx, int dy)
        {
            // Converting to float before squaring keeps x * x from overflowing int when the
            // differences are large.
            float x = dx;
            float y = dy;
            return (float)System.Math.Sqrt(x * x + y * y);
        }
        /// <summary>
        /// The Chebyshev heuristic function
        /// </summary>
        /// <param name="dx"> The distance on X between a node and the destination node </param>
        /// <param name="dy"> The distance on Y between a node and the destination node </param>
        /// <returns> A value stands a node to a destination node </returns>
        public static float Chebyshev(int dx, int dy)
        {
            // The int maximum is widened to float on return.
            return System.Math.Max(dx, dy);
        }
    }
}
