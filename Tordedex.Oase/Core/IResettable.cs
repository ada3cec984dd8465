namespace Tordedex.Oase.Core
{
	/// <summary>
	/// An object that can be put back into a fresh state.
	/// </summary>
	public interface IResettable
	{
		void Reset();
	}
}
