/*
 * Tests for the context framework, run against the TestContext fixture: contexts keyed by
 * ContextIdentifier, the module, mediator and proxy factories, delegate and command interests, and
 * start and stop events. Most assertions compare context.Log, which every handler in the fixture
 * appends to, so the expected order of entries is the order in which handlers and commands ran.
 */
using System;
using System.Collections.Generic;
using Tordedex.Oase.Core;
using Tordedex.Oase.Notifications;
using Xunit;

namespace Tordedex.Tests.Oase
{
	/// <summary>
	/// Contexts, factories, notifiers and parsers live for the whole process: each test has its own
	/// identifier.
	/// </summary>
	public class ContextTests
	{
		/// <summary>
		/// Uses string as its identifier type, which the first test expects the base constructor to
		/// reject with ArgumentException.
		/// </summary>
		public class NamedContext : AbstractContext<NamedContext, string, object>
		{
			public NamedContext(string identifier, object component) : base(identifier, component)
			{
			}
		}

		[Fact]
		public void ContextIsCreatedOnceInitializedWithEverythingInPlaceFoundAndDestroyed()
		{
			var context = TestContext.Create(ContextIdentifier.First, "component");
			// A second Create with the same identifier returns the existing context and ignores
			// the new component "other".
			Assert.Same(context, TestContext.Create(ContextIdentifier.First, "other"));
			Assert.Equal("component", context.Component);

			var initialized = new List<string>();
			// Inside Initialized, the handler checks that the Ping delegate interest from
			// HandlePing is already registered and that the "proxy" factory entry resolves, so
			// both exist before the event is raised.
			context.Initialized += sender => initialized.Add(sender.InitSettings + " " + context.HasInterests(Note.Ping) + " " + context.GetProxy<TestProxy>().Name);
			Assert.Same(context, context.Initialize("settings"));
			Assert.Equal(new[] { "settings True proxy" }, initialized);
			Assert.Same(context, TestContext.GetInstance(ContextIdentifier.First));

			// Destroy disposes the context and removes it from lookup, so GetInstance returns null
			// afterwards.
			TestContext.Destroy(ContextIdentifier.First);
			Assert.True(context.IsDisposed);
			Assert.Null(TestContext.GetInstance(ContextIdentifier.First));

			Assert.Throws<ArgumentException>(() => new NamedContext("not an enum", null));
		}

		[Fact]
		public void FactoriesKeepDefaultAndNamedInstancesAndDropDisposedOnes()
		{
			var context = TestContext.Create(ContextIdentifier.Second, null).Initialize("settings");

			// Without a name, the factory returns one shared default instance named after the
			// type's full name; a named request gets its own instance carrying that name.
			var module = context.GetModule<TestModule>();
			Assert.Same(module, context.GetModule<TestModule>());
			Assert.Equal(typeof(TestModule).FullName, module.Name);
			Assert.NotSame(module, context.GetModule<TestModule>("named"));
			Assert.Equal("named", context.GetModule<TestModule>("named").Name);
			Assert.Same(context.GetMediator<TestMediator>(), context.GetMediator<TestMediator>());
			// The name "proxy" comes from the FactoryEntry on TestContext.
			Assert.Equal("proxy", context.GetProxy<TestProxy>().Name);

			// An extra argument after the name becomes the component, so the factory uses the
			// three-parameter constructor.
			Assert.Equal("module component", context.GetModule<TestModule>("with component", "module component").Component);
			Assert.Equal("mediator component", context.GetMediator<TestMediator>("with component", "mediator component").Component);
			// For a proxy, the argument after the name is taken as init settings.
			Assert.Equal("init param", context.GetProxy<TestProxy>("with param", "init param").InitSettings);
			// A third argument initializes the new module with it as settings.
			var started = context.GetModule<TestModule>("with param", null, "module param");
			Assert.True(started.IsInitialized);
			Assert.Equal("module param", started.InitSettings);

			// UnboundModule has no FactoryEntry on TestContext, so the factory throws.
			Assert.Throws<KeyNotFoundException>(() => context.GetModule<UnboundModule>());

			// Once the cached default is disposed, the next request builds a fresh instance.
			module.Dispose();
			var rebuilt = context.GetModule<TestModule>();
			Assert.NotSame(module, rebuilt);
			Assert.False(rebuilt.IsDisposed);
		}

		public class UnboundModule : TestModule
		{
			public UnboundModule(TestContext context, string name) : base(context, name)
			{
			}
		}

		[Fact]
		public void DelegateInterestsHearTheirNoteTypesUntilTheirListenerIsDisposedOrReset()
		{
			var context = TestContext.Create(ContextIdentifier.Third, null).Initialize("settings");
			var module = (TestModule) context.GetModule<TestModule>().Initialize(null);
			var other = (TestModule) context.GetModule<TestModule>("other").Initialize(null);
			context.GetMediator<TestMediator>().Initialize(null);

			// Ping reaches the context's own handler first, then both modules in creation order.
			// Notify on a module reaches every Pong listener, the mediator included, and not only
			// that module.
			context.Notify(new TestNote(Note.Ping, "ping"));
			module.Notify(new TestNote(Note.Pong, "pong"));
			var moduleName = module.Name;
			Assert.Equal(new[] { "context ping", moduleName + " ping", "other ping", moduleName + " pong", "other pong", "mediator pong" }, context.Log);
			// Three Ping interests: the context, module and other.
			Assert.Equal(3, context.GetInterests(Note.Ping).Length);

			context.Log.Clear();
			// Disposing one module and resetting the other both drop their interests, leaving only
			// the context's Ping and the mediator's Pong.
			module.Dispose();
			other.Reset();
			context.Notify(new TestNote(Note.Ping, "ping"));
			context.Notify(new TestNote(Note.Pong, "pong"));
			Assert.Equal(new[] { "context ping", "mediator pong" }, context.Log);
			Assert.Single(context.GetInterests(Note.Ping));
			Assert.False(context.HasInterests("nobody listens"));

			// The same interest added twice is kept twice, and Remove takes out one.
			var interest = new Interest<TestContext>(Note.Pong, note => context.Log.Add("interest"));
			context.Add(interest);
			context.Add(interest);
			context.Remove(interest);
			context.Log.Clear();
			context.Notify(new TestNote(Note.Pong, "pong"));
			// The one remaining copy logs once, after the mediator's handler, which was added
			// earlier.
			Assert.Equal(new[] { "mediator pong", "interest" }, context.Log);
		}

		[Fact]
		public void CommandInterestsRunNewCommandsAndMacrosRunTheirSubCommandsInOrder()
		{
			var context = TestContext.Create(ContextIdentifier.Fifth, null).Initialize("settings");

			// Each Run note gets a new TestCommand named "command", initialized with the context's
			// settings. Each one is disposed after it executes.
			context.Notify(new TestNote(Note.Run, "one"));
			context.Notify(new TestNote(Note.Run, "two"));
			Assert.Equal(new[] { "command settings one", "command executed", "command disposed", "command settings two", "command executed", "command disposed" }, context.Log);

			context.Log.Clear();
			context.Notify(new TestNote(Note.Macro, "go"));
			// The macro starts b from inside a's Executed event, so the log nests: a and b run,
			// then "macro finished", then b's and a's own Executed and Disposed entries unwind.
			// ValidateNext refuses "skipped", so it never logs.
			Assert.Equal(new[] { "a settings go", "macro after a", "b settings go", "macro after b", "macro finished", "b executed", "b disposed", "a executed", "a disposed" }, context.Log);

			// A macro reset while its sub-command runs is not advanced when that command finishes.
			var held = new HeldCommand(context, "held");
			var macro = new TestMacroCommand(context);
			// Drops the three sub-commands given in the constructor, so only held runs.
			macro.Commands.Clear();
			macro.AddCommand(held);
			macro.Initialize("settings");
			context.Log.Clear();
			macro.Execute(new TestNote(Note.Macro, "go"));
			macro.Reset();
			held.Finish();
			// No "macro after held" or "macro finished" appears, because the reset macro does not
			// react when held finishes.
			Assert.Equal(new[] { "held settings go", "held executed", "held disposed" }, context.Log);
		}

		[Fact]
		public void StartAndStopRaiseStartedAndStopped()
		{
			var context = TestContext.Create(ContextIdentifier.Sixth, null).Initialize("settings");
			var module = context.GetModule<TestModule>();
			var events = new List<string>();
			// The handlers read IsStarted, which shows that Start and Stop set the flag before
			// raising the event.
			module.Started += sender => events.Add("started " + sender.IsStarted);
			module.Stopped += sender => events.Add("stopped " + sender.IsStarted);

			module.Start();
			module.Stop();
			Assert.Equal(new[] { "started True", "stopped False" }, events);
		}
	}
}
