/*
 * Keeps one factory per context in a static map and creates each factory on the first GetInstance
 * call for its context. The Get overloads build a constructor argument array of context, name and
 * component, in the same order as AbstractMediator's three-argument constructor. They pass it to
 * the base Create together with an optional init parameter. A missing name becomes string.Empty,
 * and a missing component becomes null.
 */
using System.Collections.Generic;

using Tordedex.Oase.Core;

namespace Tordedex.Oase.Mediators {
    /// <summary>
    /// Mediator Factory
    /// </summary>
    /// <remarks>
    /// Implemented as singlton
    /// </remarks>
    public class MediatorFactory<TContext, TIdentifier, TComponent>
        : AbstractFactory<TContext, TIdentifier, TComponent, IMediator<TContext, TIdentifier, TComponent>>
        where TContext : class, IContext<TContext, TIdentifier, TComponent> {
        /// <summary>
        /// Static per closed generic type and keyed by context instance. This class never removes
        /// entries, so each factory stays in the map for as long as the map exists.
        /// </summary>
        private static readonly Dictionary<TContext, MediatorFactory<TContext, TIdentifier, TComponent>> InstanceMap =
            new Dictionary<TContext, MediatorFactory<TContext, TIdentifier, TComponent>>();

        public static MediatorFactory<TContext, TIdentifier, TComponent> GetInstance(TContext context) {
            MediatorFactory<TContext, TIdentifier, TComponent> instance;
            if (InstanceMap.ContainsKey(context))
                instance = InstanceMap[context];
            else {
                instance = new MediatorFactory<TContext, TIdentifier, TComponent>(context);
                InstanceMap.Add(context, instance);
            }
            return instance;
        }

        protected MediatorFactory(TContext context)
            : base(context) {
        }

        protected MediatorFactory(TContext context, string name)
            : base(context, name) {
        }

        /// <summary>
        /// Returns at once when ValidateIsInitialized(initSettings) reports true; otherwise it runs
        /// the base Inititalize&lt;object&gt; with the same settings. It returns this in both
        /// cases.
        /// </summary>
        public MediatorFactory<TContext, TIdentifier, TComponent> Inititalize(object initSettings) {
            if (ValidateIsInitialized(initSettings))
                return this;
            Inititalize<object>(initSettings);
            return this;
        }

        public T Get<T>(string name)
            where T : IMediator<TContext, TIdentifier, TComponent> {
            // Passes no component and no init parameter.
            return Create<T>(new object[] { Context, name, null }, null);
        }

        public T Get<T>(object component)
            where T : IMediator<TContext, TIdentifier, TComponent> {
            return Create<T>(new object[] { Context, string.Empty, component }, null);
        }

        public T Get<T>(string name, object component)
            where T : IMediator<TContext, TIdentifier, TComponent> {
            return Create<T>(new object[] { Context, name, component }, null);
        }

        public T Get<T>(object component, object initParam)
            where T : IMediator<TContext, TIdentifier, TComponent> {
            // Same as Get<T>(component), except initParam goes to Create as its second argument.
            return Create<T>(new object[] { Context, string.Empty, component }, initParam);
        }
    }
}
