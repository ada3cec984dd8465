/*
 * Creates and caches instances of TReferenceType subtypes by name. Inititalize fills the type map
 * from factory entry attributes. Create looks up the entry for T and returns the cached instance
 * with the requested name, or else constructs one by reflection. A new instance is cached, watched
 * through Disposed so it leaves the cache when disposed, and optionally initialized with
 * initParam.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Tordedex.Oase.Reflections;

namespace Tordedex.Oase.Core
{
	public abstract class AbstractFactory<TContext, TIdentifier, TComponent, TReferenceType> : AbstractInitializable<TContext, TIdentifier, TComponent> where TContext : class, IContext<TContext, TIdentifier, TComponent> where TReferenceType : class, IInitializable<TContext, TIdentifier, TComponent>
	{
		protected readonly Type ReferenceType;
		/// <summary>
		/// Maps a type to its entry; it is null until Inititalize runs and again after Dispose.
		/// </summary>
		protected Dictionary<Type, FactoryTypeEntry> _typeEntryMap;
		/// <summary>
		/// Cache keyed by instance Name; each name holds one instance.
		/// </summary>
		protected readonly Dictionary<string, TReferenceType> InstanceEntryMap = new Dictionary<string, TReferenceType>();

		protected AbstractFactory(TContext context) : base(context)
		{
			ReferenceType = typeof(TReferenceType);
		}

		protected AbstractFactory(TContext context, string name) : base(context, name)
		{
			ReferenceType = typeof(TReferenceType);
		}

		public virtual AbstractFactory<TContext, TIdentifier, TComponent, TReferenceType> Inititalize<T>(T initSettings)
		{
			if (!IsInitialized) throw new InvalidOperationException("Subclass must invoke the ValidateIsInitialized(initSettings) before invoking base.Initialize(initSettings).");
			_typeEntryMap = AttributeParser<TContext, TIdentifier, TComponent>.GetInstance(Context).ParseFactoryEntryAttributes(ReferenceType);
			return this;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				//template. what to do, when dispose is called explicitly 
			}

			// Without initialization the type map is null, so there is nothing to clear.
			if (!IsInitialized) return;
			InstanceEntryMap.Clear();
			_typeEntryMap.Clear();
			_typeEntryMap = null;
		}

		public virtual void AddType(Type type)
		{
			if (!IsInitialized) throw new InvalidOperationException("The Factory is not initialized. Could not add new type.");
			// Adding a type that is already mapped throws, as Dictionary.Add does for a duplicate
			// key.
			_typeEntryMap.Add(type, new FactoryTypeEntry(type.FullName, type));
		}

		public virtual void RemoveType(Type type)
		{
			if (!IsInitialized) throw new InvalidOperationException("The Factory is not initialized. Could not remove type");
			_typeEntryMap.Remove(type);
		}

		public virtual void AddInstance(TReferenceType instance)
		{
			// A duplicate name keeps the first instance.
			if (InstanceEntryMap.ContainsKey(instance.Name)) return;
			InstanceEntryMap.Add(instance.Name, instance);
		}

		public virtual void RemoveInstance(TReferenceType instance)
		{
			// Only removes the entry when it is this very instance, so another instance under the
			// same name stays cached.
			if (InstanceEntryMap.ContainsKey(instance.Name) && InstanceEntryMap[instance.Name].Equals(instance)) InstanceEntryMap.Remove(instance.Name);
		}

		public virtual T Get<T>() where T : TReferenceType
		{
			// The constructor argument convention is the context, then the name, then optionally a
			// component, and T needs a matching constructor.
			return Create<T>(new object[] { Context, string.Empty }, null);
		}

		public virtual T Get<T>(string name) where T : TReferenceType
		{
			return Create<T>(new object[] { Context, name }, null);
		}

		public virtual T Get<T>(string name, object initParam) where T : TReferenceType
		{
			return Create<T>(new object[] { Context, name }, initParam);
		}

		public T Get<T>(string name, object component, object initParam) where T : TReferenceType
		{
			return Create<T>(new object[] { Context, name, component }, initParam);
		}

		public virtual T Create<T>(object[] ctorParams) where T : TReferenceType
		{
			return Create<T>(ctorParams, null);
		}

		public virtual T Create<T>(object[] ctorParams, object initParam) where T : TReferenceType
		{
			// ctorParams[1] must be a string or null, or this cast throws.
			var name = (string) ctorParams[1];
			FactoryTypeEntry typeEntry;

			try
			{
				typeEntry = _typeEntryMap[typeof(T)];
			}
			catch (Exception e)
			{
				// Any failed lookup is turned into a KeyNotFoundException that names the missing
				// type, with the failure itself as its inner exception.
				throw new KeyNotFoundException("No Factory Entry found for '" + typeof(T).Name + "'. Maybe a missing FactoryEntryAttribute binding.", e);
			}

			// An empty name falls back to the entry's identifier. For a type added with AddType
			// that is its FullName, so repeated Get<T>() calls return one cached instance.
			// ctorParams[1] is rewritten so the new instance is constructed under that name.
			if (string.IsNullOrEmpty(name))
			{
				name = typeEntry.Identifier;
				ctorParams[1] = name;
			}

			// A cached instance is returned as it is, and initParam is not applied to it.
			if (InstanceExists(name)) return (T) InstanceEntryMap[name];

			var instance = (T) Activator.CreateInstance(typeof(T), ctorParams);
			if (instance.Equals(null)) throw new InvalidOperationException("Trying to Create invalid generic instance. Expected: '" + typeof(T).FullName + "'; given: '" + typeEntry.Type.FullName + "'");
			AddInstance(instance);

			instance.Disposed += EntryDisposedHandle;

			// Initialize is found by reflection as a public instance method; if none exists,
			// initParam is ignored.
			if (initParam != null)
			{
				var initMethod = instance.GetType().GetMethod("Initialize", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod);

				if (initMethod != null) initMethod.Invoke(instance, new[] { initParam });
			}
			return instance;
		}

		protected virtual bool InstanceExists(string name)
		{
			// Empty names never count as cached.
			return !string.IsNullOrEmpty(name) && InstanceEntryMap.ContainsKey(name);
		}

		protected virtual void EntryDisposedHandle(IInitializable<TContext, TIdentifier, TComponent> instance)
		{
			instance.Disposed -= EntryDisposedHandle;

			RemoveInstance((TReferenceType) instance);
		}
	}
}
