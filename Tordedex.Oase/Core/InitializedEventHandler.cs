namespace Tordedex.Oase.Core
{
	/// <summary>
	/// Raised with the initialized source and the data it was initialized with.
	/// </summary>
	public delegate void InitializedEventHandler<T>(T source, object data);
}
