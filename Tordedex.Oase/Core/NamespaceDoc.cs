namespace Tordedex.Oase.Core {
    /// <summary>
    /// The Tordedex.Oase.Core namespace contains core Oase concepts for building larger scale applications. It contains generic constructs of the Oase architecture like base classes and interfaces for all Roles (Mediator, Proxy, Module, Command) and a Context to tie it all up. Furthermore some classes and methods provide generic functionality for your own Oase based application.
    /// </summary>
    class NamespaceDoc
    {
    }
}
