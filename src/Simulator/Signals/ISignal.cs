/*
 * Contract for a drawable signal tied to a track node. It holds a train route set north or south
 * and an associated train, and it decides whether a train moving in a given direction may proceed.
 */
using Simulator.Drawing;
using Simulator.Trains;
using Simulator.Railway;

namespace Simulator.Signals
{
	public interface ISignal : IDrawable
	{
		void Update();
		void ClearRoute();
		void SetRoute(TrainRoute r, bool north);
		TrainRoute GetRoute();

		TrackNode Node{get;}

		bool IsInRoute();
		Train AssociatedTrain {get;}
		
		bool AllowedRouteEnd(bool routeNorth);
		bool IsRouteNorth();
		bool SignallsInRouteDirection();
		bool Proceed(Train.TrainDirection dir);
		bool MayCancel{get;}
	}
}
