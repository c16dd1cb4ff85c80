using System;
using System.Drawing;
using Simulator.Configuration;
using Simulator.Fonts;

namespace Simulator.Railway
{
	/// <summary>
	/// Summary description for Automat.
	/// </summary>
	[Serializable]
	public class Automat : TrackNode
	{
		private Simulation sim;
		private bool active = true;
		private string place = "";

		public Automat(NodeData data, Simulation sim, bool active) : base(data)
		{
			// A place id is required. A blank id throws.
			this.place = data.PlaceId.Trim();
			if (place.Length == 0)
				throw new Exception("No place for automat");
			this.active = active;
			this.sim = sim;
		}

		/// <summary>
		/// Must access route registry to allow automatic train creation.
		/// Hence only possible from the master simulation engine.
		/// </summary>
		public void PostInit()
		{
			// This pushes the initial active state to the simulation once the simulation can
			// accept it.
			sim.SetAutoRoute(place, active);
		}
		public override void Draw(Graphics g, Point offs)
		{
			Font f = FontManager.CreateFont(12, FontStyle.Bold);
			Brush b = Brushes.Gray;
			if (active)
				b = Brushes.Yellow;
			Point p = GetScreenPoint(offs);
			p.X -= 10; p.Y -= 3;
			g.DrawString("A", f, b, p);
		}

		public override void Update()
		{
			base.Update ();
		}
		/// <summary>
		/// Should only do this once per session.
		/// </summary>
		public void SwitchActive()
		{
			// The local flag and the simulation's registry are changed together, so they stay in
			// step.
			active = !active;
			sim.SetAutoRoute(place, active);
		}
	}
}
