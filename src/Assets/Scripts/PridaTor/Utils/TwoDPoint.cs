/*
 * A grid point whose equality, hash and the == and != operators all compare the same X and Y pair,
 * so equal points can key dictionaries and sets.
 */
using System;

namespace PridaTor.Utils
{
    /// <summary>
    /// Integer point of a 2D grid (x, y). Two points with the same coordinates are equal.
    /// </summary>
    [Serializable]
    public struct TwoDPoint : IEquatable<TwoDPoint>
    {
        public TwoDPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public bool Equals(TwoDPoint other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is TwoDPoint && Equals((TwoDPoint)obj);
        }

        public override int GetHashCode()
        {
            // Scaling X by 397 before the XOR keeps swapped coordinates apart: (1, 2) hashes to
            // 397 ^ 2 = 399, while (2, 1) hashes to 794 ^ 1 = 795.
            return (X * 397) ^ Y;
        }

        public static bool operator ==(TwoDPoint a, TwoDPoint b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(TwoDPoint a, TwoDPoint b)
        {
            return !a.Equals(b);
        }
    }
}
