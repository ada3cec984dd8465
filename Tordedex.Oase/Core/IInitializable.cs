using System;

namespace Tordedex.Oase.Core
{
	/// <summary>
	/// Lifecycle of every Oase role: initialized once within its context, disposed once.
	/// </summary>
	public interface IInitializable<TContext, TIdentifier, TComponent> : IOaseObject, IResettable, IDisposable where TContext : class, IContext<TContext, TIdentifier, TComponent>
	{
		event InitializableEventHandler<TContext, TIdentifier, TComponent> Initialized;

		event InitializableEventHandler<TContext, TIdentifier, TComponent> Disposed;

		TContext Context { get; }

		bool IsInitialized { get; }

		bool IsDisposed { get; }

		object InitSettings { get; }

		IInitializable<TContext, TIdentifier, TComponent> Initialize<T>(T initSettings);
	}
}
