using Tordedex.Oase.Core;

namespace Tordedex.Oase.NamespaceDefinition
{
	/// <summary>
	/// Shows the naming and layout conventions; it has no behaviour.
	/// </summary>
	public class CodingConventionsExample<TExample> : ICodingConventionsExampleInterface where TExample : class, new()
	{
		/// <summary>
		/// Example description
		/// </summary>
		private const string PrivateConstant = "PrivateConstant";
		/// <summary>
		/// Example description
		/// </summary>
		protected const string ProtectedConstant = "ProtectedConstant";
		/// <summary>
		/// Example description
		/// </summary>
		public const string PublicConstant = "PublicConstant";

		/// <summary>
		/// Example description
		/// </summary>
		private static string _privateStaticField;
		/// <summary>
		/// Example description
		/// </summary>
		protected static string ProtectedStaticField;
		/// <summary>
		/// Example description
		/// </summary>
		public static string PublicStaticField;

		/// <summary>
		/// Example description
		/// </summary>
		private static string _privateStaticProperty { get; set; }
		/// <summary>
		/// Example description
		/// </summary>
		protected static string ProtectedStaticProperty { get; set; }
		/// <summary>
		/// Example description
		/// </summary>
		public static string PublicStaticProperty { get; set; }

		/// <summary>
		/// Example description
		/// </summary>
		public event InitializedEventHandler<CodingConventionsExample<TExample>> Initialized;

		/// <summary>
		/// Example description
		/// </summary>
		public string PublicInstanceField;

		/// <summary>
		/// Example description
		/// </summary>
		private int _privateInstanceField;
		/// <summary>
		/// Example description
		/// </summary>
		protected string _protectedInstanceField;

		/// <summary>
		/// Example description
		/// </summary>
		private string PrivateInstanceProperty { get; set; }
		/// <summary>
		/// Example description
		/// </summary>
		public string PublicInstanceProperty { get; set; }
		/// <summary>
		/// Example description
		/// </summary>
		protected string ProtectedInstanceProperty { get; set; }

		/// <summary>
		/// Tordedex.Oase.NamespaceDefinition.CodingConventionsExample&lt;TExample&gt;.
		/// </summary>
		/// <param name="parameter">string.</param>
		public CodingConventionsExample(string parameter)
		{
			_privateInstanceField = 123;
			PrivateInstanceProperty = parameter;

			// Unused; shows how local variables are named.
			var localVariable = "localVariable";
		}

		/// <summary>
		/// Example method description
		/// </summary>
		private static void PrivateStaticMethod()
		{
			//method logic
		}

		/// <summary>
		/// Example method description
		/// </summary>
		protected static void ProtectedStaticMethod()
		{
			//method logic
		}

		/// <summary>
		/// Example method description
		/// </summary>
		public static void PublicStaticMethod()
		{
			//method logic
		}

		/// <summary>
		/// Example method description
		/// </summary>
		/// <param name="source">source</param>
		/// <param name="data">data</param>
		protected virtual void OnInitialized(CodingConventionsExample<TExample> source, object data)
		{
			// The handler is copied first so that a subscriber removed between the check and the
			// call cannot cause a null call.
			var handler = Initialized;
			if (handler != null) handler(source, data);
		}

		/// <summary>
		/// Example class description
		/// </summary>
		public class NestedClass
		{

		}

		public enum NestedEnum
		{
			Foo
		}
	}
}
