namespace Tordedex.Oase.Core
{
	/// <summary>
	/// Raised with the object that has been initialized or disposed.
	/// </summary>
	public delegate void InitializableEventHandler<TContext, TIdentifier, TComponent>(IInitializable<TContext, TIdentifier, TComponent> sender) where TContext : class, IContext<TContext, TIdentifier, TComponent>;
}
