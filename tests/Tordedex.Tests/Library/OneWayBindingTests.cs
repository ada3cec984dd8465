/*
 * Tests OneWayBinding with each kind of source and target: a property that raises PropertyChanged,
 * a Func, a property setter and an Action. It also tests the argument checks of the constructors.
 */
using System;
using Tordedex.Library.Data;
using Tordedex.Library.Utils;
using Xunit;

namespace Tordedex.Tests.Library
{
	public class OneWayBindingTests
	{
		public class Source : INotifyPropertyChanged
		{
			private int _value;
			public event PropertyChangedEventHandler PropertyChanged;

			public int Value
			{
				get { return _value; }
				set { _value = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value")); }
			}

			public int Other { get; set; }

			public void RaiseOther(int other)
			{
				Other = other;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Other"));
			}
		}

		public class Target
		{
			public object Received { get; set; }
		}

		[Fact]
		public void PropertyToPropertyFollowsTheBoundNameOnlyUntilCleared()
		{
			var source = new Source { Value = 1 };
			var target = new Target();

			var binding = OneWayBinding.Bind(new OneWayBinding.BindingProperties<Source>(source, "Value"),
			                                 new OneWayBinding.BindingProperties<Target>(target, "Received"));
			Assert.Equal(1, target.Received);

			source.Value = 2;
			Assert.Equal(2, target.Received);

			// The target is overwritten by hand and then only Other is raised. The binding ignores
			// names other than Value, so the hand-set value stays.
			source.Value = 3;
			target.Received = "untouched";
			source.RaiseOther(9);
			Assert.Equal("untouched", target.Received);

			// Once cleared, a later change to Value no longer reaches the target.
			binding.Clear();
			source.Value = 4;
			Assert.Equal("untouched", target.Received);
		}

		[Fact]
		public void PropertyToActionAndFuncSourcesCopyTheirValues()
		{
			var source = new Source { Value = 5 };
			object received = null;
			OneWayBinding.Bind(new OneWayBinding.BindingProperties<Source>(source, "Value"), value => received = value);
			Assert.Equal(5, received);
			source.Value = 6;
			Assert.Equal(6, received);

			var target = new Target();
			var counter = 0;
			// A Func source is read on each Bind call rather than on change, so the counter gives
			// 1 at the first Bind and 2 at the second.
			var funcToProperty = new OneWayBinding(() => ++counter, target, "Received").Bind();
			Assert.Equal(1, target.Received);
			funcToProperty.Bind();
			Assert.Equal(2, target.Received);

			new OneWayBinding(() => "from func", value => received = value).Bind();
			Assert.Equal("from func", received);
		}

		[Fact]
		public void InvalidSourcesAndNamesThrow()
		{
			var target = new Target();
			// A property source must implement INotifyPropertyChanged or the constructor throws
			// InvalidOperationException. An empty or null name gives ArgumentNullException.
			Assert.Throws<InvalidOperationException>(() => new OneWayBinding(new object(), "Value", target, "Received"));
			Assert.Throws<ArgumentNullException>(() => new OneWayBinding(new Source(), "", target, "Received"));
			Assert.Throws<ArgumentNullException>(() => new OneWayBinding(new Source(), "Value", target, null));
			Assert.Throws<ArgumentNullException>(() => new OneWayBinding(new Source(), null, _ => { }));
		}
	}
}
