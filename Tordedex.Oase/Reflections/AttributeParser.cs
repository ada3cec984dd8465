using System;
using System.Collections.Generic;
using System.Reflection;
using Tordedex.Oase.Commands;
using Tordedex.Oase.Core;
using Tordedex.Oase.Data;
using Tordedex.Oase.Notifications;

namespace Tordedex.Oase.Reflections
{
	/// <summary>
	/// Reads the Oase attributes of a context, of its listeners and of data models.
	/// </summary>
	public class AttributeParser<TContext, TIdentifier, TComponent> where TContext : class, IContext<TContext, TIdentifier, TComponent>
	{
		/// <summary>
		/// One parser per context for the lifetime of the process, like the factories.
		/// </summary>
		private static readonly Dictionary<TContext, AttributeParser<TContext, TIdentifier, TComponent>> InstanceMap = new Dictionary<TContext, AttributeParser<TContext, TIdentifier, TComponent>>();

		protected readonly TContext Context;

		public static AttributeParser<TContext, TIdentifier, TComponent> GetInstance(TContext context)
		{
			if (!InstanceMap.ContainsKey(context)) InstanceMap.Add(context, new AttributeParser<TContext, TIdentifier, TComponent>(context));
			return InstanceMap[context];
		}

		protected AttributeParser(TContext context)
		{
			Context = context;
		}

		/// <summary>
		/// A new map of the context class's FactoryEntry types that are assignable to the reference
		/// type.
		/// </summary>
		public Dictionary<Type, FactoryTypeEntry> ParseFactoryEntryAttributes(Type referenceType)
		{
			var result = new Dictionary<Type, FactoryTypeEntry>();
			foreach (FactoryEntryAttribute entry in Context.GetType().GetCustomAttributes(typeof(FactoryEntryAttribute), true))
			{
				if (referenceType.IsAssignableFrom(entry.Type)) result.Add(entry.Type, new FactoryTypeEntry(entry.Identifier, entry.Type));
			}
			return result;
		}

		/// <summary>
		/// Each note of a CommandInterest's type creates a new command with the context, initializes
		/// it with the context's settings and executes it with the note.
		/// </summary>
		public List<IInterest<TContext>> ParseCommandInterestAttributes()
		{
			var result = new List<IInterest<TContext>>();
			foreach (CommandInterestAttribute interest in Context.GetType().GetCustomAttributes(typeof(CommandInterestAttribute), true))
			{
				var commandType = interest.CommandType;
				result.Add(new Interest<TContext>(interest.NoteType, note =>
				{
					var command = (ICommand<TContext, TIdentifier, TComponent>) Activator.CreateInstance(commandType, Context);
					command.Initialize(Context.InitSettings);
					command.Execute(note);
				}));
			}
			return result;
		}

		/// <summary>
		/// One interest per DelegateInterest on the listener's instance methods, public or not.
		/// </summary>
		public List<IInterest<TContext>> ParseDelegateInterestAttributes(object listener)
		{
			var result = new List<IInterest<TContext>>();
			foreach (var method in listener.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				foreach (DelegateInterestAttribute interest in method.GetCustomAttributes(typeof(DelegateInterestAttribute), true))
				{
					var action = (Action<INotification>) Delegate.CreateDelegate(typeof(Action<INotification>), listener, method);
					result.Add(new Interest<TContext>(interest.NoteType, action));
				}
			}
			return result;
		}

		/// <summary>
		/// Caches, for the model's type, each source property name with the LogicalProperty
		/// properties that depend on it. Nothing is cached for a type without any.
		/// </summary>
		public void ParseLogicalPropertyAttributes<TIn, TOut>(IDataModel<TIn, TOut> model) where TIn : ITransferObject, new() where TOut : IDataModel<TIn, TOut>
		{
			var type = model.GetType();
			var result = new Dictionary<string, LogicalPropertyCacheEntry>();
			foreach (var target in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				foreach (LogicalPropertyAttribute logicalProperty in target.GetCustomAttributes(typeof(LogicalPropertyAttribute), true))
				{
					foreach (var sourceName in logicalProperty.SourcePropertyNames)
					{
						if (!result.ContainsKey(sourceName)) result.Add(sourceName, new LogicalPropertyCacheEntry(type.GetProperty(sourceName)));
						result[sourceName].Targets.Add(target);
					}
				}
			}
			if (result.Count > 0) LogicalPropertyCache.Add(type, result);
		}

		/// <summary>
		/// Raises the context's Initialized event through the explicit IInitializable.Initialize,
		/// which AbstractInitializable keeps for that.
		/// </summary>
		public void AfterContextInitialized()
		{
			((IInitializable<TContext, TIdentifier, TComponent>) Context).Initialize(Context.InitSettings);
		}
	}
}
