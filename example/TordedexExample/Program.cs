/*
 * Runs one pass through the Oase library as a console program. Main creates and initializes a
 * context, starts its module and sends a Greet note, which the context's CommandInterest turns
 * into a new GreetCommand. It then updates a PersonModel from a PersonData, binds the computed
 * Label onto a plain Badge and destroys the context. The attributes on the context class bind the
 * module, mediator and command to it, and all output goes through Logger.
 */
using System;
using Tordedex.Library.Log;
using Tordedex.Library.Utils;
using Tordedex.Oase.Commands;
using Tordedex.Oase.Core;
using Tordedex.Oase.Data;
using Tordedex.Oase.Mediators;
using Tordedex.Oase.Modules;
using Tordedex.Oase.Notifications;
using Tordedex.Oase.Reflections;

namespace Tordedex.Example
{
	/// <summary>
	/// Note types are used as keys in dictionaries keyed by object, which match by Equals, so the
	/// boxed Greet that GreetNote returns finds the boxed Greet given in the attributes.
	/// </summary>
	public enum NoteType { Greet }

	public class GreetNote : INotification
	{
		public object Type { get { return NoteType.Greet; } }
		public string Text { get; set; }
	}

	/// <summary>
	/// AttributeParser reads these from the context's type; a FactoryEntry without an identifier is
	/// named after the type's full name.
	/// </summary>
	[FactoryEntry(typeof(GreetModule))]
	[FactoryEntry(typeof(GreetMediator))]
	[CommandInterest(NoteType.Greet, typeof(GreetCommand))]
	public class ExampleContext : AbstractContext<ExampleContext, ContextIdentifier, object>
	{
		public ExampleContext(ContextIdentifier identifier, object component) : base(identifier, component) { }

		public override ExampleContext Initialize<T>(T initSettings)
		{
			if (ValidateIsInitialized(initSettings)) return this;
			return base.Initialize(initSettings);
		}
	}

	public class GreetModule : AbstractModule<ExampleContext, ContextIdentifier, object>
	{
		public GreetModule(ExampleContext context, string name) : base(context, name, null) { }

		/// <summary>
		/// IsStarted is set before OnStarted so that Started handlers already see the module as
		/// started.
		/// </summary>
		public override void Start() { IsStarted = true; OnStarted(); }

		public override void Stop() { IsStarted = false; OnStopped(); }
	}

	public class GreetMediator : AbstractMediator<ExampleContext, ContextIdentifier, object>
	{
		public GreetMediator(ExampleContext context, string name) : base(context, name) { }

		public override IMediator<ExampleContext, ContextIdentifier, object> Initialize(object initSettings)
		{
			if (ValidateIsInitialized(initSettings)) return this;
			return base.Initialize(initSettings);
		}

		/// <summary>
		/// HandleGreet is private, but ParseDelegateInterestAttributes also searches non-public
		/// instance methods and binds each as an Action of INotification. The method must therefore
		/// keep a void return and one INotification parameter.
		/// </summary>
		[DelegateInterest(NoteType.Greet)]
		private void HandleGreet(INotification note)
		{
			Logger.Info("mediator heard: " + ((GreetNote) note).Text);
		}
	}

	public class GreetCommand : AbstractCommand<ExampleContext, ContextIdentifier, object>
	{
		public GreetCommand(ExampleContext context) : base(context) { }

		public override ICommand<ExampleContext, ContextIdentifier, object> Initialize(object initSettings)
		{
			if (ValidateIsInitialized(initSettings)) return this;
			return base.Initialize(initSettings);
		}

		public override void Execute(INotification note)
		{
			if (ValidateIsExecuting(note)) return;
			// InitSettings comes from AttributeParser, which passes the context's settings: here
			// "example settings" from Main. The cast holds because only GreetNote carries
			// NoteType.Greet in this program.
			Logger.Info("command executed with " + InitSettings + ": " + ((GreetNote) note).Text);
			OnExecuted();
		}
	}

	public class PersonData : AbstractTransferObject
	{
		private string _name;
		private string _city;

		public string Name { get { return _name; } set { SetProperty("Name", ref _name, value); } }
		public string City { get { return _city; } set { SetProperty("City", ref _city, value); } }

		public override ITransferObject Clone() { return new PersonData { Name = Name, City = City }; }
	}

	public class PersonModel : AbstractDataModel<PersonData, PersonModel, ExampleContext, ContextIdentifier, object>
	{
		private string _name = "nobody";
		private string _city = "nowhere";

		public PersonModel(ExampleContext context) : base(context) { }

		public string Name { get { return _name; } set { SetProperty("Name", ref _name, value); } }
		public string City { get { return _city; } set { SetProperty("City", ref _city, value); } }

		/// <summary>
		/// A change to Name or City is reported for Label too, so a binding to Label is told about
		/// changes to either.
		/// </summary>
		[LogicalProperty("Name", "City")]
		public string Label { get { return _name + " from " + _city; } }

		public override IDataModel<PersonData, PersonModel> Clone() { return (PersonModel) MemberwiseClone(); }

		/// <summary>
		/// Copies both values through the setters, so each change goes through SetProperty.
		/// </summary>
		protected override void Update(PersonData data, Action disableChangeLogging)
		{
			Name = data.Name;
			City = data.City;
		}
	}

	public class Badge
	{
		public object Text { get; set; }
	}

	public static class Program
	{
		/// <summary>
		/// Arguments: the note's text, then the person's name and city.
		/// </summary>
		public static void Main(string[] args)
		{
			var text = args.Length > 0 ? args[0] : "Hello, Oase";
			var name = args.Length > 1 ? args[1] : "Ada";
			var city = args.Length > 2 ? args[2] : "London";

			var context = ExampleContext.Create(ContextIdentifier.Main, null);
			context.Initialized += sender => Logger.Info("context initialized with " + sender.InitSettings);
			context.Initialize("example settings");

			var module = context.GetModule<GreetModule>();
			module.Started += sender => Logger.Info("module started: " + sender.Name);
			module.Start();
			context.GetMediator<GreetMediator>().Initialize(null);
			context.Notify(new GreetNote { Text = text });

			var model = new PersonModel(context);
			model.ModelChanged += (sender, e) =>
			{
				foreach (var entry in e.ChangedProperties)
					Logger.Info("model changed: " + entry.PropertyName + " '" + entry.OldValue + "' -> '" + entry.NewValue + "'");
			};
			// With the defaults, Name goes from "nobody" to "Ada" and City from "nowhere" to
			// "London", and ModelChanged lists those old and new values.
			model.Update(new PersonData { Name = name, City = city });

			var badge = new Badge();
			// Bind copies Label at once, so badge.Text is "Ada from London" when it is logged.
			OneWayBinding.Bind(new OneWayBinding.BindingProperties<PersonModel>(model, "Label"),
			                   new OneWayBinding.BindingProperties<Badge>(badge, "Text"));
			Logger.Info("badge: " + badge.Text);

			ExampleContext.Destroy(ContextIdentifier.Main);
		}
	}
}
