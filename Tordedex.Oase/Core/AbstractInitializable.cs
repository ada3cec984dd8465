using System;

namespace Tordedex.Oase.Core
{
	/// <summary>
	/// Base lifecycle: an object is initialized once, disposed once, and then has its state wiped.
	/// </summary>
	public abstract class AbstractInitializable<TContext, TIdentifier, TComponent> : OaseObject, IInitializable<TContext, TIdentifier, TComponent> where TContext : class, IContext<TContext, TIdentifier, TComponent>
	{

		public event InitializableEventHandler<TContext, TIdentifier, TComponent> Initialized;
		/// <summary>
		/// Dispose event to signal listeners that object is being released
		/// </summary>
		public event InitializableEventHandler<TContext, TIdentifier, TComponent> Disposed
		{
			// Subscribing after disposal throws, because the event will never fire again.
			add
			{
				ValidateDisposed();
				_disposed += value;
			}
			remove { _disposed -= value; }
		}
		/// <summary>
		/// Listeners to the dispose event.
		/// Uses an event to trigger methods on all subscribers when this instance is disposed, no matter who initiated the dispose
		/// </summary>
		private event InitializableEventHandler<TContext, TIdentifier, TComponent> _disposed;

		public TContext Context { get; protected set; }

		public bool IsInitialized { get; protected set; }

		public bool IsDisposed { get; private set; }

		public object InitSettings { get; protected set; }

		protected abstract void Dispose(bool disposing);

		protected AbstractInitializable(TContext context)
		{
			Context = context;
			IsInitialized = false;
			IsDisposed = false;
		}

		protected AbstractInitializable(TContext context, string name) : base(name)
		{
			Context = context;
			IsInitialized = false;
			IsDisposed = false;
		}

		/// <summary>
		/// The explicit interface version only raises Initialized and does not set IsInitialized.
		/// </summary>
		IInitializable<TContext, TIdentifier, TComponent> IInitializable<TContext, TIdentifier, TComponent>.Initialize<T>(T initSettings)
		{
			OnInitialized();
			return this;
		}

		public void Dispose()
		{
			// Do not allow this Dispose method to be called more than once.
			// If this instance is already disposed, just return.
			// Otherwise, go through the process of disposing this instance.

			try
			{
				if (!IsDisposed)
				{
				}

				OnDisposed(true);
			}
			finally
			{
				// Suppress finalization of this disposed instance.
				GC.SuppressFinalize(this);
			}
		}

		protected void ValidateDisposed()
		{
			// If this instance is already disposed,
			// raise an ObjectDisposedException.

			if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
		}

		/// <summary>
		/// Returns true when the object was already initialized; the first call stores the
		/// settings, sets the flag and returns false.
		/// </summary>
		protected bool ValidateIsInitialized(object initSettings)
		{
			if (IsInitialized) return true;
			InitSettings = initSettings;
			return !(IsInitialized = true);
		}

		protected void OnDisposed(bool disposing)
		{
			try
			{
				// Protects against repeated disposal: the overridden Dispose and the event run
				// only once.
				if (IsDisposed) return;

				Dispose(disposing);
				IsDisposed = true;
				// Subscribers hear about the disposal only after IsDisposed has been set.
				if (_disposed != null) _disposed(this);
			}
			finally
			{
				// This cleanup runs even when Dispose or a subscriber throws.
				_disposed = null;					// reset dispose event level as this is no longer a valid interface
				InitSettings = null;				// this instance needs to be initialized afresh
				IsInitialized = false;				// this instance needs to be initialized afresh
				Name = string.Empty;
				Guid = Guid.Empty;
				Context = default(TContext);		// this instance is not initialized anymore
			}
		}

		protected void OnInitialized()
		{
			var handler = Initialized;
			if (handler != null) handler(this);
		}
	}
}
