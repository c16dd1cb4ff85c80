/*
 * Enumerates seven sprite alignment options, with Center as the default.
 */
namespace Simulator.Drawing
{
	public enum SpriteAlign{Center, Top, Bottom, CenterLeft, CenterRight, TopRight, BottomLeft} 
}
