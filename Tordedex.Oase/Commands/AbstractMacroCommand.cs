/*
 * Runs a queue of sub-commands one after another as one command. Execute claims the run and calls
 * Next, which takes the next command and asks ValidateNext whether to run it. An accepted command
 * is subscribed to, initialized with the macro's InitSettings if needed, and executed with the
 * macro's notification. When a sub-command raises Executed, the handler unsubscribes, calls
 * SubCommandExecuted and moves on. An empty queue calls Finished.
 */
using System.Collections.Generic;
using Tordedex.Oase.Core;
using Tordedex.Oase.Notifications;

namespace Tordedex.Oase.Commands
{
	public abstract class AbstractMacroCommand<TContext, TIdentifier, TComponent> : AbstractCommand<TContext, TIdentifier, TComponent> where TContext : class, IContext<TContext, TIdentifier, TComponent>
	{
		public ICommand<TContext, TIdentifier, TComponent> CurrentSubCommand { get; protected set; }

		public Queue<ICommand<TContext, TIdentifier, TComponent>> Commands { get; protected set; }

		protected AbstractMacroCommand(TContext context) : base(context)
		{
			Commands = new Queue<ICommand<TContext, TIdentifier, TComponent>>();
		}

		protected AbstractMacroCommand(TContext context, string name) : base(context, name)
		{
			Commands = new Queue<ICommand<TContext, TIdentifier, TComponent>>();
		}

		protected AbstractMacroCommand(TContext context, IEnumerable<ICommand<TContext, TIdentifier, TComponent>> commands) : base(context)
		{
			Commands = new Queue<ICommand<TContext, TIdentifier, TComponent>>(commands);
		}

		protected AbstractMacroCommand(TContext context, string name, IEnumerable<ICommand<TContext, TIdentifier, TComponent>> commands) : base(context, name)
		{
			Commands = new Queue<ICommand<TContext, TIdentifier, TComponent>>(commands);
		}

		protected abstract void Finished();

		public override void Execute(INotification note)
		{
			// A second Execute while the macro is running is ignored.
			if (ValidateIsExecuting(note)) return;

			Next();
		}

		public override void Reset()
		{
			// A sub-command still running must not advance the reset macro when it finishes.
			if (CurrentSubCommand != null) CurrentSubCommand.Executed -= SubCommandExecutedHandle;
			Commands.Clear();
			CurrentSubCommand = null;
			base.Reset();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				//Template. What to do, when dispose is called explicitly 
				if (CurrentSubCommand != null && !CurrentSubCommand.IsDisposed) CurrentSubCommand.Dispose();
			}

			base.Dispose(disposing);
			Commands = null;
		}

		public void AddCommand(ICommand<TContext, TIdentifier, TComponent> command)
		{
			Commands.Enqueue(command);
		}

		protected virtual void Next()
		{
			CurrentSubCommand = null;

			// Finished is abstract, so the subclass decides how the macro completes, for example
			// by calling OnExecuted.
			if (Commands.Count <= 0) Finished();
			else
			{
				var command = Commands.Dequeue();

				if (ValidateNext(command))
				{
					CurrentSubCommand = command;
					// Subscribing comes before Execute because a sub-command may raise Executed
					// inside its own Execute call.
					CurrentSubCommand.Executed += SubCommandExecutedHandle;
					if (!CurrentSubCommand.IsInitialized) CurrentSubCommand.Initialize(InitSettings);
					CurrentSubCommand.Execute(ExecutionNotification);
				}
				else Next();
			}
		}

		protected abstract bool ValidateNext(ICommand<TContext, TIdentifier, TComponent> command);

		protected virtual void SubCommandExecutedHandle(ICommand<TContext, TIdentifier, TComponent> command)
		{
			// Unsubscribing first keeps a later Executed from this command from advancing the
			// macro twice.
			command.Executed -= SubCommandExecutedHandle;

			SubCommandExecuted(command);

			Next();
		}

		protected abstract void SubCommandExecuted(ICommand<TContext, TIdentifier, TComponent> command);
	}
}
