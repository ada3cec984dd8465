/*
 * Shape of the Executed event, whose handler receives the command that finished.
 */
using Tordedex.Oase.Core;

namespace Tordedex.Oase.Commands
{
	public delegate void ExecutedEventHandler<TContext, TIdentifier, TComponent>(ICommand<TContext, TIdentifier, TComponent> command) where TContext : class, IContext<TContext, TIdentifier, TComponent>;
}
