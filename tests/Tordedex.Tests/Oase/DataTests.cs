/*
 * Tests for the data layer: transfer objects and data models raising change events, a logical
 * property derived from two others, the single batched ModelChanged that Update produces, one-way
 * binding, and the index-carrying events of AbstractList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tordedex.Library.Utils;
using Tordedex.Oase.Core;
using Tordedex.Oase.Data;
using Tordedex.Oase.Reflections;
using Xunit;

namespace Tordedex.Tests.Oase
{
	public class DataTests
	{
		/// <summary>
		/// Its setters go through SetProperty, which raises PropertyChanged only when the value
		/// actually changes.
		/// </summary>
		public class PersonData : AbstractTransferObject
		{
			private string _first;
			private string _last;

			public string First { get { return _first; } set { SetProperty("First", ref _first, value); } }
			public string Last { get { return _last; } set { SetProperty("Last", ref _last, value); } }

			public override ITransferObject Clone()
			{
				return new PersonData { First = First, Last = Last };
			}
		}

		public class PersonModel : AbstractDataModel<PersonData, PersonModel, TestContext, ContextIdentifier, object>
		{
			private string _first;
			private string _last;

			public PersonModel(TestContext context) : base(context)
			{
			}

			public string First { get { return _first; } set { SetProperty("First", ref _first, value); } }
			public string Last { get { return _last; } set { SetProperty("Last", ref _last, value); } }

			/// <summary>
			/// Marks FullName as derived from First and Last, so a change to either is also
			/// reported as a FullName change.
			/// </summary>
			[LogicalProperty("First", "Last")]
			public string FullName { get { return _first + " " + _last; } }

			public override IDataModel<PersonData, PersonModel> Clone()
			{
				return (PersonModel) MemberwiseClone();
			}

			/// <summary>
			/// Sets First twice, so the update logs its first old and its last new value.
			/// </summary>
			protected override void Update(PersonData data, Action disableChangeLogging)
			{
				First = data.First;
				// Calls Trim on data.First, so data.First must not be null.
				First = First.Trim();
				Last = data.Last;
			}
		}

		public class Target
		{
			public object Received { get; set; }
		}

		/// <summary>
		/// The base list works on Elements, which this constructor supplies as an empty list.
		/// </summary>
		public class Names : AbstractList<string>
		{
			public Names()
			{
				Elements = new List<string>();
			}
		}

		[Fact]
		public void UpdateReportsOneModelChangedAndDirectSetsReportPropertyChanged()
		{
			var model = new PersonModel(TestContext.Create(ContextIdentifier.Seventh, null));
			var changes = new List<DataModelChangedEvent<PersonModel>>();
			var properties = new List<string>();
			model.ModelChanged += (sender, e) => changes.Add(e);
			model.PropertyChanged += (sender, e) =>
			{
				var change = (PropertyChangedEvent) e;
				properties.Add(e.PropertyName + ": " + change.OldValue + " -> " + change.NewValue);
			};

			// Update raises no PropertyChanged events; it reports everything in one ModelChanged.
			// First's new value is the trimmed "Ada". FullName's old value is " " because both
			// fields were null, and each property appears only once.
			model.Update(new PersonData { First = " Ada ", Last = "Lovelace" });
			Assert.Empty(properties);
			Assert.Single(changes);
			Assert.Same(model, changes[0].Model);
			Assert.Equal(new[] { "First:  -> Ada", "FullName:   -> Ada Lovelace", "Last:  -> Lovelace" },
			             changes[0].ChangedProperties.Select(c => c.PropertyName + ": " + c.OldValue + " -> " + c.NewValue));

			var target = new Target();
			// Copies the model's FullName into target.Received whenever it changes.
			OneWayBinding.Bind(new OneWayBinding.BindingProperties<PersonModel>(model, "FullName"),
			                   new OneWayBinding.BindingProperties<Target>(target, "Received"));
			model.Last = "Byron";
			// A direct set raises PropertyChanged for Last and then for the derived FullName.
			Assert.Equal(new[] { "Last: Lovelace -> Byron", "FullName: Ada Lovelace -> Ada Byron" }, properties);
			// The indexer finds "fullname" although the property is FullName, so name lookup here
			// ignores case.
			Assert.Equal("Ada Byron", model["fullname"]);
			Assert.Equal("Ada Byron", target.Received);
			// Direct sets add no ModelChanged event.
			Assert.Single(changes);
		}

		[Fact]
		public void TransferObjectsReportRealChangesOnly()
		{
			var data = new PersonData();
			var changed = new List<string>();
			data.PropertyChanged += (sender, e) => changed.Add(e.PropertyName + " " + ((PropertyChangedEvent) e).NewValue);

			data.First = "Ada";
			// Setting the same value again raises no event.
			data.First = "Ada";
			data.Last = "Lovelace";
			Assert.Equal(new[] { "First Ada", "Last Lovelace" }, changed);
		}

		[Fact]
		public void ListsReportChangesWithTheirIndicesAndBadIndicesThrowFirst()
		{
			var names = new Names();
			var events = new List<string>();
			names.Added += (sender, element, index) => events.Add("added " + element + " " + index);
			names.Removed += (sender, element, index) => events.Add("removed " + element + " " + index);
			names.Cleared += sender => events.Add("cleared " + sender.Count);

			names.Add("a");
			names.Add("b");
			// Inserting c at index 0 gives [c, a, b], so removing b reports index 2.
			names.AddAt(0, "c");
			names.Remove("b");
			// The bad index throws and raises no event.
			Assert.Throws<ArgumentOutOfRangeException>(() => names.RemoveAt(5));
			names.Clear();
			// The Cleared handler sees Count 0, so the event fires after the list is emptied.
			Assert.Equal(new[] { "added a 0", "added b 1", "added c 0", "removed b 2", "cleared 0" }, events);
		}
	}
}
