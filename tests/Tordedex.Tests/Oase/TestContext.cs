/*
 * Fixtures for the Oase tests: a note enum and note class, and a context whose attributes register
 * factories and command interests. It also defines a module, a mediator, a proxy, commands and a
 * macro. Every handler appends to the context's Log, so a test checks order by comparing one list.
 * The Initialize overrides return early when ValidateIsInitialized returns true and otherwise call
 * the base.
 */
using System.Collections.Generic;
using Tordedex.Oase.Commands;
using Tordedex.Oase.Core;
using Tordedex.Oase.Mediators;
using Tordedex.Oase.Modules;
using Tordedex.Oase.Notifications;
using Tordedex.Oase.Proxies;
using Tordedex.Oase.Reflections;

namespace Tordedex.Tests.Oase
{
	public enum Note
	{
		Ping,
		Pong,
		Run,
		Macro
	}

	public class TestNote : INotification
	{
		/// <summary>
		/// Typed as object, so a note type can be a Note value or any other value, such as the
		/// string used with HasInterests.
		/// </summary>
		public object Type { get; private set; }
		public string Text { get; private set; }

		public TestNote(object type, string text)
		{
			Type = type;
			Text = text;
		}
	}

	/// <summary>
	/// The tests' own context; every role it knows writes what it hears into Log.
	/// </summary>
	[FactoryEntry(typeof(TestModule))]
	[FactoryEntry(typeof(TestMediator))]
	[FactoryEntry(typeof(TestProxy), "proxy")]
	[CommandInterest(Note.Run, typeof(TestCommand))]
	[CommandInterest(Note.Macro, typeof(TestMacroCommand))]
	public class TestContext : AbstractContext<TestContext, ContextIdentifier, object>
	{
		/// <summary>
		/// Shared by every role in this context; tests clear it between phases.
		/// </summary>
		public readonly List<string> Log = new List<string>();

		public TestContext(ContextIdentifier identifier, object component) : base(identifier, component)
		{
		}

		public override TestContext Initialize<T>(T initSettings)
		{
			if (ValidateIsInitialized(initSettings)) return this;
			return base.Initialize(initSettings);
		}

		/// <summary>
		/// A private method, yet the Ping note reaches it through this attribute.
		/// </summary>
		[DelegateInterest(Note.Ping)]
		private void HandlePing(INotification note)
		{
			Log.Add("context " + ((TestNote) note).Text);
		}
	}

	public class TestModule : AbstractModule<TestContext, ContextIdentifier, object>
	{
		/// <summary>
		/// The factory chooses this constructor or the component one depending on whether a
		/// component argument is passed.
		/// </summary>
		public TestModule(TestContext context, string name) : base(context, name, null)
		{
		}

		public TestModule(TestContext context, string name, object component) : base(context, name, component)
		{
		}

		public override IModule<TestContext, ContextIdentifier, object> Initialize(object initSettings)
		{
			if (ValidateIsInitialized(initSettings)) return this;
			return base.Initialize(initSettings);
		}

		public override void Start()
		{
			// The flag is set before the event so handlers see the new state.
			IsStarted = true;
			OnStarted();
		}

		public override void Stop()
		{
			IsStarted = false;
			OnStopped();
		}

		/// <summary>
		/// One method is subscribed to both note types.
		/// </summary>
		[DelegateInterest(Note.Ping)]
		[DelegateInterest(Note.Pong)]
		protected void HandleNote(INotification note)
		{
			Context.Log.Add(Name + " " + ((TestNote) note).Text);
		}
	}

	public class TestMediator : AbstractMediator<TestContext, ContextIdentifier, object>
	{
		public TestMediator(TestContext context, string name) : base(context, name)
		{
		}

		public TestMediator(TestContext context, string name, object component) : base(context, name, component)
		{
		}

		public override IMediator<TestContext, ContextIdentifier, object> Initialize(object initSettings)
		{
			if (ValidateIsInitialized(initSettings)) return this;
			return base.Initialize(initSettings);
		}

		[DelegateInterest(Note.Pong)]
		public void HandlePong(INotification note)
		{
			Context.Log.Add("mediator " + ((TestNote) note).Text);
		}
	}

	public class TestProxy : AbstractInitializable<TestContext, ContextIdentifier, object>, IProxy<TestContext, ContextIdentifier, object>
	{
		public TestProxy(TestContext context, string name) : base(context, name)
		{
		}

		/// <summary>
		/// Returns this whatever ValidateIsInitialized reports, and never calls a base Initialize.
		/// </summary>
		public TestProxy Initialize(object initSettings)
		{
			ValidateIsInitialized(initSettings);
			return this;
		}

		protected override void Dispose(bool disposing)
		{
		}
	}

	/// <summary>
	/// Logs its execution with its settings and the note, then its Executed and Disposed events.
	/// </summary>
	public class TestCommand : AbstractCommand<TestContext, ContextIdentifier, object>
	{
		public TestCommand(TestContext context) : base(context, "command")
		{
		}

		public TestCommand(TestContext context, string name) : base(context, name)
		{
		}

		public override ICommand<TestContext, ContextIdentifier, object> Initialize(object initSettings)
		{
			if (ValidateIsInitialized(initSettings)) return this;
			var log = Context.Log;
			// Subscribed before base.Initialize, capturing the log list; these two handlers write
			// the "executed" and "disposed" entries the tests expect after each run.
			Executed += command => log.Add(command.Name + " executed");
			Disposed += command => log.Add(command.Name + " disposed");
			return base.Initialize(initSettings);
		}

		public override void Execute(INotification note)
		{
			// When ValidateIsExecuting returns true, the note is ignored.
			if (ValidateIsExecuting(note)) return;
			Context.Log.Add(Name + " " + InitSettings + " " + ((TestNote) note).Text);
			OnExecuted();
		}
	}

	/// <summary>
	/// Logs its execution like TestCommand, but finishes only when Finish is called.
	/// </summary>
	public class HeldCommand : TestCommand
	{
		public HeldCommand(TestContext context, string name) : base(context, name)
		{
		}

		/// <summary>
		/// Leaves out OnExecuted, so the command stays running until Finish is called.
		/// </summary>
		public override void Execute(INotification note)
		{
			if (ValidateIsExecuting(note)) return;
			Context.Log.Add(Name + " " + InitSettings + " " + ((TestNote) note).Text);
		}

		public void Finish()
		{
			OnExecuted();
		}
	}

	/// <summary>
	/// Runs the commands a, skipped and b; ValidateNext refuses the one named skipped.
	/// </summary>
	public class TestMacroCommand : AbstractMacroCommand<TestContext, ContextIdentifier, object>
	{
		/// <summary>
		/// Sub-commands in run order a, skipped, b; the Commands list is public and can be replaced
		/// before Initialize.
		/// </summary>
		public TestMacroCommand(TestContext context) : base(context, "macro", new ICommand<TestContext, ContextIdentifier, object>[] { new TestCommand(context, "a"), new TestCommand(context, "skipped"), new TestCommand(context, "b") })
		{
		}

		public override ICommand<TestContext, ContextIdentifier, object> Initialize(object initSettings)
		{
			if (ValidateIsInitialized(initSettings)) return this;
			return base.Initialize(initSettings);
		}

		protected override bool ValidateNext(ICommand<TestContext, ContextIdentifier, object> command)
		{
			// Refuses by name only; a refused command is passed over and the next one runs.
			return command.Name != "skipped";
		}

		/// <summary>
		/// Runs before the sub-command's own Executed handlers, which puts "macro after" ahead of
		/// that command's "executed" in the log.
		/// </summary>
		protected override void SubCommandExecuted(ICommand<TestContext, ContextIdentifier, object> command)
		{
			Context.Log.Add("macro after " + command.Name);
		}

		protected override void Finished()
		{
			Context.Log.Add("macro finished");
			// Raises the macro's own Executed event once the last sub-command is done.
			OnExecuted();
		}
	}
}
