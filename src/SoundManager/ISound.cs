namespace SoundManager
{
	/// <summary>
	/// This interface makes it possible to change what is to be played when
	/// a signal expires.
	/// </summary>
	public interface ISound
	{
		void Play();
	}
}
