namespace Tordedex.Oase.Commands {
    /// <summary>
    /// The Tordedex.Oase.Commands namespace provides base implementations for Oase based Commands. These are also known as Actions or Controllers.
    /// </summary>
    class NamespaceDoc
    {
    }
}
