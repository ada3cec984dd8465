/*
 * Module base with a start and stop lifecycle on top of notification wiring. Initialize collects
 * interests from the attribute parser and registers with the context. It throws unless
 * ValidateIsInitialized has already set IsInitialized. Start and Stop are left to subclasses, and
 * OnStarted and OnStopped only raise the matching events; IsStarted is never set to true here, so
 * a subclass must set it. Reset and Dispose unregister, clear the listener list, set IsStarted to
 * false and drop the Started subscribers. The notifier and listener methods pass every call
 * straight to Context.
 */
using System;
using System.Collections.Generic;

using Tordedex.Oase.Core;
using Tordedex.Oase.Notifications;
using Tordedex.Oase.Reflections;

namespace Tordedex.Oase.Modules {
    /// <summary>
    /// The handler receives the module that started or stopped.
    /// </summary>
    public delegate void ModuleEventHandler<TContext, TIdentifier, TComponent>(IModule<TContext, TIdentifier, TComponent> module)
        where TContext : class, IContext<TContext, TIdentifier, TComponent>;

    public abstract class AbstractModule<TContext, TIdentifier, TComponent> : AbstractInitializable<TContext, TIdentifier, TComponent>, IModule<TContext, TIdentifier, TComponent>
        where TContext : class, IContext<TContext, TIdentifier, TComponent> {
        private List<IInterest<TContext>> _notificationListeners;
        public event ModuleEventHandler<TContext, TIdentifier, TComponent> Started;
        public event ModuleEventHandler<TContext, TIdentifier, TComponent> Stopped;
        public bool IsStarted { get; protected set; }
        public TComponent Component { get; protected set; }

        /// <summary>
        /// Virtual, so a subclass can supply its own list; Initialize, Reset and Dispose all go
        /// through this property.
        /// </summary>
        public virtual List<IInterest<TContext>> NotificationListeners {
            get {
                // Created lazily, so reading it after Dispose gives a new empty list.
                return _notificationListeners ??
                       (_notificationListeners = new List<IInterest<TContext>>());
            }
        }

        /// <summary>
        /// The only constructor: every module takes a context, a name and a component, and starts
        /// out not started.
        /// </summary>
        protected AbstractModule(TContext context, string name, TComponent component)
            : base(context, name) {
            Component = component;
            IsStarted = false;
        }

        public virtual IModule<TContext, TIdentifier, TComponent> Initialize(object initSettings) {
            if (!IsInitialized)
                throw new InvalidOperationException(
                    @"Subclass must invoke the ValidateIsInitialized(initSettings) before invoking base.Initialize(initSettings).");

            // Calling Initialize again appends the parsed interests a second time.
            NotificationListeners.AddRange(
                AttributeParser<TContext, TIdentifier, TComponent>.GetInstance(Context).
                    ParseDelegateInterestAttributes(this));
            Add(this);
            return this;
        }

        public override void Reset() {
            // Unregisters before clearing, so the context is asked to remove the same listeners it
            // was given. The cleared init state means Initialize needs validation again.
            Remove(this);
            NotificationListeners.Clear();
            InitSettings = null;
            IsInitialized = false;
            IsStarted = false;
            Started = null;
            base.Reset();
        }

        protected virtual void OnStarted() {
            ModuleEventHandler<TContext, TIdentifier, TComponent> handler = Started;
            if (handler != null) handler(this);
        }

        protected virtual void OnStopped() {
            ModuleEventHandler<TContext, TIdentifier, TComponent> handler = Stopped;
            if (handler != null) handler(this);
        }

        /// <summary>
        /// The cleanup below runs whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
            }

            Remove(this);
            NotificationListeners.Clear();
            _notificationListeners = null;
            IsStarted = false;
            Started = null;
        }

        #region Implement Notifier and NotificationListener

        public abstract void Start();
        public abstract void Stop();

        public void Add(IInterest<TContext> listener) {
            Context.Add(listener);
        }

        public void Add(List<IInterest<TContext>> listeners) {
            Context.Add(listeners);
        }

        public void Add(INotificationListener<TContext> listener) {
            // Passes the listener's interest list, not the listener itself.
            Context.Add(listener.NotificationListeners);
        }

        public void Remove(IInterest<TContext> listener) {
            Context.Remove(listener);
        }

        public void Remove(List<IInterest<TContext>> listeners) {
            Context.Remove(listeners);
        }

        public void Remove(INotificationListener<TContext> listener) {
            Context.Remove(listener.NotificationListeners);
        }

        public bool HasInterests(object noteType) {
            return Context.HasInterests(noteType);
        }

        public IInterest<TContext>[] GetInterests(object noteType) {
            return Context.GetInterests(noteType);
        }

        public void Notify(INotification note) {
            Context.Notify(note);
        }

        #endregion
    }
}
