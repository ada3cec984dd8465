/*
 * Ties role factories and a notifier to one context object, which is looked up per identifier
 * through ContextFactory. Construction requires an Enum identifier and makes the object its own
 * Context. Initialize registers command interests, builds the module, mediator and proxy
 * factories, and registers delegate interests. It then calls the parser's AfterContextInitialized.
 * The GetMediator, GetProxy and GetModule methods forward to those factories, so they need a
 * completed Initialize. Listener and notification calls go to a Notifier that is created on first
 * use.
 */
using System;
using System.Collections.Generic;
using Tordedex.Oase.Mediators;
using Tordedex.Oase.Modules;
using Tordedex.Oase.Notifications;
using Tordedex.Oase.Proxies;
using Tordedex.Oase.Reflections;

namespace Tordedex.Oase.Core
{
	public abstract class AbstractContext<TContext, TIdentifier, TComponent> : AbstractInitializable<TContext, TIdentifier, TComponent>, IContext<TContext, TIdentifier, TComponent> where TContext : class, IContext<TContext, TIdentifier, TComponent>
	{
		private List<IInterest<TContext>> _notificationListeners;
		private INotifier<TContext, TIdentifier, TComponent> _notifier;

		public static TContext Create(TIdentifier identifier, TComponent component)
		{
			return ContextFactory<TContext, TIdentifier, TComponent>.GetInstance(identifier, component);
		}

		/// <summary>
		/// Disposes the context that ContextFactory returns for this identifier.
		/// </summary>
		public static void Destroy(TIdentifier identifier)
		{
			ContextFactory<TContext, TIdentifier, TComponent>.GetInstance(identifier).Dispose();
		}

		public static TContext GetInstance(TIdentifier identifier)
		{
			return ContextFactory<TContext, TIdentifier, TComponent>.GetInstance(identifier);
		}

		protected MediatorFactory<TContext, TIdentifier, TComponent> MediatorFactory { get; set; }
		protected ProxyFactory<TContext, TIdentifier, TComponent> ProxyFactory { get; set; }
		protected ModuleFactory<TContext, TIdentifier, TComponent> ModuleFactory { get; set; }
		public INotifier<TContext, TIdentifier, TComponent> Notifier
		{
			// Created on first use, so Add, Remove and Notify work even before Initialize.
			get { return _notifier ?? (_notifier = Notifier<TContext, TIdentifier, TComponent>.GetInstance(this as TContext)); }
		}
		public OaseEnvironment Environment { get; set; }
		public TIdentifier Identifier { get; protected set; }
		public TComponent Component { get; protected set; }
		public virtual List<IInterest<TContext>> NotificationListeners
		{
			get { return _notificationListeners ?? (_notificationListeners = new List<IInterest<TContext>>()); }
		}

		/// <summary>
		/// Passes null to the base because the context is its own Context, and that is set below.
		/// </summary>
		protected AbstractContext(TIdentifier identifier) : base(null)
		{
			// Only Enum identifiers are accepted, such as ContextIdentifier.Main; any other type
			// throws ArgumentException.
			if (!(identifier is Enum)) throw new ArgumentException("The given identifier must be an Enum. Type: '" + identifier.GetType() + "'", "identifier");

			Environment = OaseEnvironment.Local;
			Identifier = identifier;
			Context = this as TContext;
		}

		protected AbstractContext(TIdentifier identifier, TComponent component) : this(identifier)
		{
			Component = component;
		}

		public virtual TContext Initialize<T>(T initSettings)
		{
			// As with commands, ValidateIsInitialized must already have run, or this throws.
			if (!IsInitialized) throw new InvalidOperationException("Subclass must invoke the ValidateIsInitialized(initSettings) before invoking base.Initialize(initSettings).");

			var parser = AttributeParser<TContext, TIdentifier, TComponent>.GetInstance(Context);

			// Command interests are registered before any factory is built.
			Add(parser.ParseCommandInterestAttributes());
			// Each factory is initialized with the same settings and stored before
			// AfterContextInitialized runs.
			ModuleFactory = ModuleFactory<TContext, TIdentifier, TComponent>.GetInstance(Context).Inititalize(initSettings);
			MediatorFactory = MediatorFactory<TContext, TIdentifier, TComponent>.GetInstance(Context).Inititalize(initSettings);
			ProxyFactory = ProxyFactory<TContext, TIdentifier, TComponent>.GetInstance(Context).Inititalize(initSettings);
			NotificationListeners.AddRange(parser.ParseDelegateInterestAttributes(this));
			Add(this);

			parser.AfterContextInitialized();
			return Context;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The factories are disposed only on an explicit dispose, but the listeners are
				// always unregistered.
				if (ModuleFactory != null) ModuleFactory.Dispose();
				ModuleFactory = null;

				if (MediatorFactory != null) MediatorFactory.Dispose();
				MediatorFactory = null;

				if (ProxyFactory != null) ProxyFactory.Dispose();
				ProxyFactory = null;
			}
			Remove(this);
			NotificationListeners.Clear();
			_notificationListeners = null;
		}

		/// <summary>
		/// The Get methods below forward to factories that exist only after Initialize.
		/// </summary>
		public T GetMediator<T>() where T : IMediator<TContext, TIdentifier, TComponent>
		{
			return MediatorFactory.Get<T>();
		}

		public T GetMediator<T>(string name) where T : IMediator<TContext, TIdentifier, TComponent>
		{
			return MediatorFactory.Get<T>(name);
		}

		public T GetMediator<T>(object component) where T : IMediator<TContext, TIdentifier, TComponent>
		{
			return MediatorFactory.Get<T>(component);
		}

		public T GetMediator<T>(string name, object component) where T : IMediator<TContext, TIdentifier, TComponent>
		{
			return MediatorFactory.Get<T>(name, component);
		}

		public T GetMediator<T>(object component, object initParam) where T : IMediator<TContext, TIdentifier, TComponent>
		{
			return MediatorFactory.Get<T>(component, initParam);
		}

		public T GetMediator<T>(string name, object component, object initParam) where T : IMediator<TContext, TIdentifier, TComponent>
		{
			return MediatorFactory.Get<T>(name, component, initParam);
		}

		public T GetProxy<T>() where T : IProxy<TContext, TIdentifier, TComponent>
		{
			return ProxyFactory.Get<T>();
		}

		public T GetProxy<T>(string name) where T : IProxy<TContext, TIdentifier, TComponent>
		{
			return ProxyFactory.Get<T>(name);
		}

		public T GetProxy<T>(string name, object initParam) where T : IProxy<TContext, TIdentifier, TComponent>
		{
			return ProxyFactory.Get<T>(name, initParam);
		}

		public T GetModule<T>() where T : IModule<TContext, TIdentifier, TComponent>
		{
			return ModuleFactory.Get<T>();
		}

		public T GetModule<T>(string name) where T : IModule<TContext, TIdentifier, TComponent>
		{
			return ModuleFactory.Get<T>(name);
		}

		public T GetModule<T>(TComponent component) where T : IModule<TContext, TIdentifier, TComponent>
		{
			return ModuleFactory.Get<T>(component);
		}

		public T GetModule<T>(string name, TComponent component) where T : IModule<TContext, TIdentifier, TComponent>
		{
			return ModuleFactory.Get<T>(name, component);
		}

		public T GetModule<T>(TComponent component, object initParam) where T : IModule<TContext, TIdentifier, TComponent>
		{
			return ModuleFactory.Get<T>(component, initParam);
		}

		public T GetModule<T>(string name, TComponent component, object initParam) where T : IModule<TContext, TIdentifier, TComponent>
		{
			return ModuleFactory.Get<T>(name, component, initParam);
		}

		public void Add(IInterest<TContext> listener)
		{
			Notifier.Add(listener);
		}

		public void Add(List<IInterest<TContext>> listeners)
		{
			Notifier.Add(listeners);
		}

		public void Add(INotificationListener<TContext> listener)
		{
			Notifier.Add(listener);
		}

		public void Remove(IInterest<TContext> listener)
		{
			Notifier.Remove(listener);
		}

		public void Remove(List<IInterest<TContext>> listeners)
		{
			Notifier.Remove(listeners);
		}

		public void Remove(INotificationListener<TContext> listener)
		{
			Notifier.Remove(listener);
		}

		public bool HasInterests(object noteType)
		{
			return Notifier.HasInterests(noteType);
		}

		public IInterest<TContext>[] GetInterests(object noteType)
		{
			return Notifier.GetInterests(noteType);
		}

		public void Notify(INotification note)
		{
			Notifier.Notify(note);
		}
	}
}
