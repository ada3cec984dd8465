/*
 * Gives commands their shared lifecycle: initialize, execute once, report completion, then dispose
 * or reset. A subclass first calls ValidateIsInitialized and then base.Initialize, which parses
 * delegate interest attributes into NotificationListeners and registers the command with its
 * context. Execute implementations call ValidateIsExecuting to claim the run and keep the
 * triggering notification. OnExecuted raises Executed and then disposes the command. Listener and
 * notification calls are forwarded to Context, so they work only while Context is still set.
 */
using System;
using System.Collections.Generic;
using Tordedex.Oase.Core;
using Tordedex.Oase.Notifications;
using Tordedex.Oase.Reflections;

namespace Tordedex.Oase.Commands
{
	public abstract class AbstractCommand<TContext, TIdentifier, TComponent> : AbstractInitializable<TContext, TIdentifier, TComponent>, ICommand<TContext, TIdentifier, TComponent> where TContext : class, IContext<TContext, TIdentifier, TComponent>
	{
		public event ExecutedEventHandler<TContext, TIdentifier, TComponent> Executed;
		public bool IsExecuting { get; protected set; }
		protected INotification ExecutionNotification;
		/// <summary>
		/// Created on first access through NotificationListeners; Dispose sets it to null, so the
		/// next access starts a new empty list.
		/// </summary>
		private List<IInterest<TContext>> _notificationListeners;
		public abstract void Execute(INotification executionData);

		public List<IInterest<TContext>> NotificationListeners
		{
			get { return _notificationListeners ?? (_notificationListeners = new List<IInterest<TContext>>()); }
		}

		protected AbstractCommand(TContext context) : base(context)
		{
			IsExecuting = false;
		}

		protected AbstractCommand(TContext context, string name) : base(context, name)
		{
			IsExecuting = false;
		}

		public virtual ICommand<TContext, TIdentifier, TComponent> Initialize(object initSettings)
		{
			// IsInitialized is set only by ValidateIsInitialized, so skipping that call makes this
			// throw.
			if (!IsInitialized) throw new InvalidOperationException("Subclass must invoke the ValidateIsInitialized(initSettings) before invoking base.Initialize(initSettings).");

			var parser = AttributeParser<TContext, TIdentifier, TComponent>.GetInstance(Context);
			NotificationListeners.AddRange(parser.ParseDelegateInterestAttributes(this));
			// Registers the command with the context only after the parsed listeners are in the
			// list.
			Add(this);

			return this;
		}

		public override void Reset()
		{
			// Reset leaves the command undisposed but unregistered and uninitialized, with a new
			// Guid and Name from OaseObject.Reset, so it can be initialized and executed again.
			Remove(this);
			NotificationListeners.Clear();

			InitSettings = null;
			IsInitialized = false;

			ExecutionNotification = null;
			IsExecuting = false;
			Executed = null;

			base.Reset();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// template. what to do, when dispose is called explicitly 
			}
			// Remove(this) undoes the Add(this) from Initialize, so it runs before the listener
			// list is cleared.
			Remove(this);
			NotificationListeners.Clear();
			_notificationListeners = null;

			ExecutionNotification = null;
			IsExecuting = false;
			Executed = null;
		}

		/// <summary>
		/// Returns true when a run is already in progress, and the caller should then return.
		/// Otherwise it stores the note, sets IsExecuting and returns false. The first call gives
		/// false and a second call gives true.
		/// </summary>
		protected bool ValidateIsExecuting(INotification note)
		{
			if (IsExecuting) return true;
			ExecutionNotification = note;
			return !(IsExecuting = true);
		}

		protected virtual void OnExecuted()
		{
			try
			{
				var handler = Executed;
				if (handler != null) handler(this);
			}
			finally
			{
				// Dispose runs in finally, so the command is disposed even if an Executed handler
				// throws.
				Dispose();
			}
		}

		public void Add(IInterest<TContext> listener)
		{
			Context.Add(listener);
		}

		public void Add(List<IInterest<TContext>> listeners)
		{
			Context.Add(listeners);
		}

		public void Add(INotificationListener<TContext> listener)
		{
			Context.Add(listener.NotificationListeners);
		}

		public void Remove(IInterest<TContext> listener)
		{
			Context.Remove(listener);
		}

		public void Remove(List<IInterest<TContext>> listeners)
		{
			Context.Remove(listeners);
		}

		public void Remove(INotificationListener<TContext> listener)
		{
			Context.Remove(listener.NotificationListeners);
		}

		public bool HasInterests(object noteType)
		{
			return Context.HasInterests(noteType);
		}

		public IInterest<TContext>[] GetInterests(object noteType)
		{
			return Context.GetInterests(noteType);
		}

		public virtual void Notify(INotification note)
		{
			Context.Notify(note);
		}
	}
}
