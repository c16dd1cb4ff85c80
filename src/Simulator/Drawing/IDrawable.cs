/*
 * Contract for objects drawn at a pixel offset in both a detailed view and an overview.
 */
using System.Drawing;

namespace Simulator.Drawing
{
	public interface IDrawable	{
		void Draw(Graphics g, Point offs);
		void DrawOverview(Graphics g,Point offs);
	}
}
