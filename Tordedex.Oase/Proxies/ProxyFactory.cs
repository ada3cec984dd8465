/*
 * Gives each context one proxy factory, created on its first request and kept in a static map for
 * the rest of the process. Everything else comes from AbstractFactory, typed here for IProxy. This
 * class adds the per-context lookup and an Inititalize that returns the factory so calls can be
 * chained.
 */
using System.Collections.Generic;

using Tordedex.Oase.Core;

namespace Tordedex.Oase.Proxies {
    /// <summary>
    /// Proxy Factory
    /// </summary>
    /// <remarks>
    /// Implemented as singlton
    /// </remarks>
    public class ProxyFactory<TContext, TIdentifier, TComponent>
        : AbstractFactory<TContext, TIdentifier, TComponent, IProxy<TContext, TIdentifier, TComponent>>
        where TContext : class, IContext<TContext, TIdentifier, TComponent> {
        /// <summary>
        /// Keyed by context instance. GetInstance adds entries and this class never removes them,
        /// so a factory lives as long as the process.
        /// </summary>
        private static readonly Dictionary<TContext, ProxyFactory<TContext, TIdentifier, TComponent>> InstanceMap =
            new Dictionary<TContext, ProxyFactory<TContext, TIdentifier, TComponent>>();

        public static ProxyFactory<TContext, TIdentifier, TComponent> GetInstance(TContext context) {
            ProxyFactory<TContext, TIdentifier, TComponent> instance;
            if (InstanceMap.ContainsKey(context))
                instance = InstanceMap[context];
            else {
                instance = new ProxyFactory<TContext, TIdentifier, TComponent>(context);
                InstanceMap.Add(context, instance);
            }
            return instance;
        }

        protected ProxyFactory(TContext context)
            : base(context) {
        }

        protected ProxyFactory(TContext context, string name)
            : base(context, name) {
        }

        /// <summary>
        /// Returns this at once when ValidateIsInitialized reports true, so a second call does not
        /// go through Inititalize&lt;object&gt; again.
        /// </summary>
        public ProxyFactory<TContext, TIdentifier, TComponent> Inititalize(object initSettings) {
            if (ValidateIsInitialized(initSettings))
                return this;
            Inititalize<object>(initSettings);
            return this;
        }
    }
}
