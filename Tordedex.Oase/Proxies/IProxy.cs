using Tordedex.Oase.Core;

namespace Tordedex.Oase.Proxies {
    /// <summary>
    /// A proxy: the library's caller implements it, on AbstractInitializable.
    /// </summary>
    public interface IProxy<TContext, TIdentifier, TComponent> : IInitializable<TContext, TIdentifier, TComponent>
        where TContext : class, IContext<TContext, TIdentifier, TComponent> {
    }
}
