/*
 * Represents an integer grid cell and converts it to the pixel centre of that cell, optionally
 * shifted back by a screen offset; the raw indices are also available as a Point.
 */
using System;
using System.Drawing;

namespace Simulator.Drawing
{
    [Serializable]
    public struct GridPoint
    {
        private int x, y;

        public GridPoint(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public Point GetScreenPosition(Point screenOffset, SizeF gridSize)
        {
            // Example: cell (2,3), grid 10x20 and offset (5,0) give (20-5+5, 60+10) = (20,70); the
            // int cast truncates toward zero.
            return new Point((int)((double)x * gridSize.Width - screenOffset.X + (gridSize.Width / 2d)),
                (int)((double)y * gridSize.Height - screenOffset.Y + (gridSize.Height / 2d)));
        }

        public Point GetScreenPosition(SizeF gridSize)
        {
            return new Point((int)((double)x * gridSize.Width + (gridSize.Width / 2d)),
                (int)((double)y * gridSize.Height + (gridSize.Height / 2d)));
        }

        /// <summary>
        /// Returns cell indices, not pixels.
        /// </summary>
        public Point GetPosition()
        {
            return new Point(x, y);
        }

        public int X { get { return x; } }
        public int Y { get { return y; } }
    }
}
