namespace Tordedex.Oase.Core
{
	/// <summary>
	/// Where a context runs.
	/// </summary>
	public enum OaseEnvironment
	{
		Local
	}
}
