/*
 * Mediator base that optionally holds a component and joins the context's notification system.
 * Initialize collects interests from the attribute parser and registers with the context. It
 * throws unless IsInitialized was already set, so a subclass must call
 * ValidateIsInitialized(initSettings) before base.Initialize. Reset and Dispose unregister and
 * clear the listener list. The notifier and listener methods pass every call straight to Context.
 */
using System.Collections.Generic;

using Tordedex.Oase.Core;
using Tordedex.Oase.Notifications;
using Tordedex.Oase.Reflections;

namespace Tordedex.Oase.Mediators {
    public abstract class AbstractMediator<TContext, TIdentifier, TComponent> : AbstractInitializable<TContext, TIdentifier, TComponent>, IMediator<TContext, TIdentifier, TComponent>
        where TContext : class, IContext<TContext, TIdentifier, TComponent> {
        private List<IInterest<TContext>> _notificationListeners;

        public TComponent Component { get; protected set; }

        /// <summary>
        /// Created on first access, so after Dispose sets the field to null, the next read returns
        /// a new empty list.
        /// </summary>
        public List<IInterest<TContext>> NotificationListeners {
            get {
                return _notificationListeners ??
                       (_notificationListeners = new List<IInterest<TContext>>());
            }
        }

        protected AbstractMediator(TContext context)
            : base(context) {
        }
        protected AbstractMediator(TContext context, string name)
            : base(context, name) {
        }

        protected AbstractMediator(TContext context, string name, TComponent component)
            : base(context, name) {
            Component = component;
        }

        public virtual IMediator<TContext, TIdentifier, TComponent> Initialize(object initSettings) {
            if (!IsInitialized)
                throw new System.InvalidOperationException(
                    @"Subclass must invoke the ValidateIsInitialized(initSettings) before invoking base.Initialize(initSettings).");

            // Calling Initialize again appends the parsed interests a second time.
            NotificationListeners.AddRange(
                AttributeParser<TContext, TIdentifier, TComponent>.GetInstance(Context).
                    ParseDelegateInterestAttributes(this));
            // Registration comes last, after the listener list has been filled.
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
            base.Reset();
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
        }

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
    }
}
