/*
 * Keeps one process-wide map from identifier to context, building a context through its
 * (identifier, component) constructor on the first request and dropping it from the map when that
 * context raises Disposed.
 */
using System;
using System.Collections.Generic;

namespace Tordedex.Oase.Core
{
	/// <summary>
	/// Keeps one context per identifier for the whole process.
	/// </summary>
	static class ContextFactory<TContext, TIdentifier, TComponent> where TContext : class, IContext<TContext, TIdentifier, TComponent>
	{
		private static readonly Dictionary<TIdentifier, TContext> InstanceMap = new Dictionary<TIdentifier, TContext>();

		internal static TContext GetInstance(TIdentifier identifier, TComponent component)
		{
			if (InstanceMap.ContainsKey(identifier)) return InstanceMap[identifier];

			// TContext must have a public (identifier, component) constructor.
			var instance = (TContext) Activator.CreateInstance(typeof(TContext), identifier, component);

			if (instance != null)
			{
				// Removal goes by the disposed context's own Identifier, so a later request with
				// the same identifier builds a fresh context.
				instance.Disposed += (disposedContext) => InstanceMap.Remove(((TContext) disposedContext).Identifier);
				InstanceMap.Add(identifier, instance);
			}

			return instance;
		}

		internal static TContext GetInstance(TIdentifier identifier)
		{
			return InstanceMap.ContainsKey(identifier) ? InstanceMap[identifier] : default(TContext);
		}
	}
}
