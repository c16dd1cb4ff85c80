/*
 * A two-dimensional vector of doubles whose components are set only inside the class, by
 * constructors or object initializers, so a vector built from two points keeps its value.
 * Operators, projection and the comparisons all build on the dot product and the length Abs, and
 * each arithmetic result is a new instance.
 */
using System;
using System.Drawing;

namespace Simulator.Geometry {
    [Serializable]
    public class Vector2d {
        private double x;
        private double y;

        public Vector2d() {
            x = 0;
            y = 0;
        }

        /// <summary>
        /// The vector runs from start to end, so start (1,2) and end (4,6) give (3,4), whose Abs is
        /// 5.
        /// </summary>
        public Vector2d(PointF start, PointF end) {
            x = end.X - start.X;
            y = end.Y - start.Y;
        }

        public Vector2d(Point start, Point end) {
            x = end.X - start.X;
            y = end.Y - start.Y;
        }

        public double Y {
            get { return y; }
        }

        public double X {
            get { return x; }
        }

        public override bool Equals(object obj) {
            if (obj is Vector2d) {
                Vector2d other = (Vector2d)obj;
                if (other.x == x && other.y == y)
                    return true;
            }
            
            return false;
        }

        public static double ScalarProduct(Vector2d u, Vector2d v) {
            return u.x * v.x + u.y * v.y;
        }

        public static Vector2d OrtogonalProjection(Vector2d u, Vector2d v) {
            // u * v is the dot product, scaled by the squared length of v and then applied to v;
            // for u=(2,3) and v=(4,0) that is 8/16 = 0.5, giving (2,0).
            return u * v / Math.Pow(v.Abs, 2) * v;
        }

        public static Vector2d operator +(Vector2d u, Vector2d v) {
            return new Vector2d { x = u.x + v.x, y = u.y + v.y };
        }

        public static Vector2d operator -(Vector2d u) {
            return new Vector2d { x = -u.x, y = -u.y };
        }

        public static Vector2d operator -(Vector2d u, Vector2d v) {
            return u + (-v);
        }

        public static Vector2d operator *(double scalar, Vector2d u) {
            return new Vector2d { x = u.x * scalar, y = u.y * scalar };
        }

        /// <summary>
        /// Same result as ScalarProduct, written as an operator.
        /// </summary>
        public static double operator *(Vector2d u, Vector2d v) {
            return u.x * v.x + u.y * v.y;
        }

        public static bool operator ==(Vector2d u, Vector2d v) {
            return u.x == v.x && u.y == v.y;
        }

        public static bool operator !=(Vector2d u, Vector2d v) {
            return !(u == v);
        }

        public static bool ApproximatelyEqual(Vector2d u, Vector2d v) {
            return (u - v).Abs < 1; // Amounts to being less than one pixel away from each other.
        }

        public static bool SameDirection(Vector2d u, Vector2d v) {
            Vector2d un = u.Normalized;
            Vector2d vn = v.Normalized;
            // Compares unit vectors component by component with a 0.4 tolerance; (1,0) against
            // (1,1), which normalizes to about (0.707,0.707), fails because the y components
            // differ by 0.707.
            return Math.Abs(un.X - vn.X) < 0.4 && Math.Abs(un.Y - vn.Y) < 0.4;
        }

        public Vector2d Normalized {
            get {
                // A zero-length vector yields (0,0) rather than dividing by zero.
                if (Abs > 0)
                    return new Vector2d { x = x / Abs, y = y / Abs };
                else
                    return new Vector2d { x = 0, y = 0 };
            }
        }

        public double Abs {
            get { return Math.Sqrt(x * x + y * y); }
        }


        #region Override Object

        public override int GetHashCode() {
            // Each component is shifted by 3, truncated toward zero and XORed, so (1.5,2) gives 4
            // ^ 5 = 1.
            return (int)(x + 3) ^ (int)(y + 3);
        }

        public override string ToString() {
            return "(" + x.ToString() + ", " + y.ToString() + ")";
        }

        #endregion
    }
}
