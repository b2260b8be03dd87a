using System;

namespace PridaTor.Utils
{
    /// <summary>
    /// Integer rectangle of a 2D grid: from (X, Y) included to (X + Width, Y + Height) excluded.
    /// Two rectangles with the same bounds are equal.
    /// </summary>
    [Serializable]
    public struct TwoDRect : IEquatable<TwoDRect>
    {
        public TwoDRect(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Whether the point lies inside the rectangle
        /// </summary>
        public bool IsIn(TwoDPoint point)
        {
            // The right and top edges are excluded: (0, 0, 10, 5) holds (9, 4) but not (10, 4). A
            // zero or negative Width or Height holds no point.
            return point.X >= X && point.X < X + Width && point.Y >= Y && point.Y < Y + Height;
        }

        public bool Equals(TwoDRect other)
        {
            return X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is TwoDRect && Equals((TwoDRect)obj);
        }

        public override int GetHashCode()
        {
            // Uses the same mixing as TwoDPoint over all four fields, so equal rectangles hash
            // alike.
            return (((X * 397) ^ Y) * 397 ^ Width) * 397 ^ Height;
        }

        public static bool operator ==(TwoDRect a, TwoDRect b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(TwoDRect a, TwoDRect b)
        {
            return !a.Equals(b);
        }
    }
}
