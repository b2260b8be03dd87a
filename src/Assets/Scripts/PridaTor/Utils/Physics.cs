namespace PridaTor.Utils
{
    /// <summary>
    /// Plane geometry helpers.
    /// </summary>
    public static class Physics
    {
        /// <summary>
        /// Tells whether the segment [A, B] crosses the segment [C, D] (touching counts).
        /// </summary>
        public static bool Intersect(float ax, float ay, float bx, float by, float cx, float cy, float dx, float dy)
        {
            float d1 = Cross(cx, cy, dx, dy, ax, ay);
            float d2 = Cross(cx, cy, dx, dy, bx, by);
            float d3 = Cross(ax, ay, bx, by, cx, cy);
            float d4 = Cross(ax, ay, bx, by, dx, dy);

            // This is a proper crossing: A and B lie strictly on opposite sides of CD, and C and D
            // strictly on opposite sides of AB. [(0,0),(2,2)] against [(0,2),(2,0)] gives d1 = -4
            // and d2 = 4.
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
            {
                return true;
            }

            // Otherwise the segments meet only if an end point lies on the other segment. A zero
            // cross product puts it on the line, and OnSegment checks the bounds. This covers
            // touching ends and collinear overlaps.
            return (d1 == 0 && OnSegment(cx, cy, dx, dy, ax, ay))
                || (d2 == 0 && OnSegment(cx, cy, dx, dy, bx, by))
                || (d3 == 0 && OnSegment(ax, ay, bx, by, cx, cy))
                || (d4 == 0 && OnSegment(ax, ay, bx, by, dx, dy));
        }

        // Side of the point P from the line (P0, P1): > 0 on the left, < 0 on the right, 0 on the line.
        private static float Cross(float p0x, float p0y, float p1x, float p1y, float px, float py)
        {
            return (p1x - p0x) * (py - p0y) - (p1y - p0y) * (px - p0x);
        }

        // Is the point P, known to be on the line (P0, P1), inside the segment's bounds?
        private static bool OnSegment(float p0x, float p0y, float p1x, float p1y, float px, float py)
        {
            return System.Math.Min(p0x, p1x) <= px && px <= System.Math.Max(p0x, p1x)
                && System.Math.Min(p0y, p1y) <= py && py <= System.Math.Max(p0y, p1y);
        }
    }
}
