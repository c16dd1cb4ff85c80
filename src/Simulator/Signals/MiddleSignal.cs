/*
 * Models a signal that faces one direction on a track node and shows its aspect as one of six
 * sprites. The bitmaps are loaded once for the class, and each instance wraps them in sprites at
 * its node's grid point. GetSprite picks the right- or left-facing set by signalled direction,
 * then green, red or passive by the current SignalState.
 */
namespace Simulator.Signals
{
    using System;
    using System.Drawing;
    using Simulator.Configuration;
    using Simulator.Drawing;
    using Simulator.Fonts;
    using Simulator.Railway;
    using Simulator.Trains;

    /// <summary>
    /// Mellansinge
    /// </summary>
    [System.Serializable]
	public class MiddleSignal : Signal
    {
        #region Statics

        /// <summary>
        /// Loaded when the class is first used, from the sprites folder under Config.AppDirectory.
        /// A missing file makes type initialization throw, so no MiddleSignal can then be created.
        /// </summary>
        private static Bitmap ImageSignalLeftPassive = (Bitmap)Image.FromFile(Config.AppDirectory + "/sprites/si_left_passive.bmp");
        private static Bitmap ImageSignalLeftRed = (Bitmap)Image.FromFile(Config.AppDirectory + "/sprites/si_left_red.bmp");
        private static Bitmap ImageSignalLeftGreen = (Bitmap)Image.FromFile(Config.AppDirectory + "/sprites/si_left_green.bmp");

        private static Bitmap ImageSignalRightPassive = (Bitmap)Image.FromFile(Config.AppDirectory + "/sprites/si_right_passive.bmp");
        private static Bitmap ImageSignalRightRed = (Bitmap)Image.FromFile(Config.AppDirectory + "/sprites/si_right_red.bmp");
        private static Bitmap ImageSignalRightGreen = (Bitmap)Image.FromFile(Config.AppDirectory + "/sprites/si_right_green.bmp");
        #endregion

        #region Private vars

        /// <summary>
        /// One sprite per bitmap, all centred on the node's grid point.
        /// </summary>
        private Simulator.Drawing.SimpleSprite spriteLeftPassive;
        private Simulator.Drawing.SimpleSprite spriteLeftRed;
        private Simulator.Drawing.SimpleSprite spriteLeftGreen;
        private Simulator.Drawing.SimpleSprite spriteRightPassive;
        private Simulator.Drawing.SimpleSprite spriteRightRed;
        private Simulator.Drawing.SimpleSprite spriteRightGreen;
        #endregion

		/// <summary>
		/// Both directions at once is rejected: the ArgumentException is caught and logged here, so
		/// the object still exists but its sprites stay null.
		/// </summary>
		public MiddleSignal(TrackNode node, SignalledDirections siDir) : base( node, siDir)
		{
			try
			{
			
				if (siDir == SignalledDirections.NorthAndSouth)
					throw new ArgumentException();
				
				initSprites();
			}
			catch(Exception e)
			{
				Log.AddMessage(e);
			}
		}

        /// <summary>
        /// Any failure is swallowed, leaving the sprites not yet created as null.
        /// </summary>
        private void initSprites()
        {
            try
            {
                spriteLeftPassive = new SimpleSprite(Node.GetGridPoint(), ImageSignalLeftPassive, SpriteAlign.Center);
                spriteLeftGreen = new SimpleSprite(Node.GetGridPoint(), ImageSignalLeftGreen, SpriteAlign.Center);
                spriteLeftRed = new SimpleSprite(Node.GetGridPoint(), ImageSignalLeftRed, SpriteAlign.Center);

                spriteRightPassive = new SimpleSprite(Node.GetGridPoint(), ImageSignalRightPassive, SpriteAlign.Center );
                spriteRightGreen = new SimpleSprite(Node.GetGridPoint(), ImageSignalRightGreen, SpriteAlign.Center);
                spriteRightRed = new SimpleSprite(Node.GetGridPoint(), ImageSignalRightRed, SpriteAlign.Center);
            }
            catch
            {
            }
        }

		public override bool MayCancel
		{
			get
			{
				return true;
			}
		}

		public override void Draw(Graphics g, Point offs)
		{
			base.Draw (g, offs);
		}

        /// <summary>
        /// North uses the right-facing sprites with GoRight and StopRight, and South uses the
        /// left-facing ones with GoLeft and StopLeft. Any other state shows the passive sprite, and
        /// any other direction returns null.
        /// </summary>
        public override Sprite GetSprite()
        {
            Sprite s = null;
            
            try
            {
                SignalState state = GetSignalState();

                if (signalledDirections == SignalledDirections.North)
                {
                    switch (state)
                    {
                        case SignalState.GoRight:
                            s = spriteRightGreen;
                            break;
                        case SignalState.StopRight:
                            s = spriteRightRed;
                            break;
                        default:
                            s = spriteRightPassive;
                            break;
                    }
                }
                else if (signalledDirections == SignalledDirections.South)
                {
                    switch (state)
                    {
                        case SignalState.GoLeft:
                            s = spriteLeftGreen;
                            break;
                        case SignalState.StopLeft:
                            s = spriteLeftRed;
                            break;
                        default:
                            s = spriteLeftPassive;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Log.AddMessage(e);
            }
            return s;
        }
	}
}
