/*
 * Keeps one lazily created shared instance, reached through GetInstance, and a protected
 * string-to-string map that only the class and its subclasses can reach.
 */
using System.Collections.Generic;

namespace Tordedex.Library.Utils
{
	public class Localization
	{
		private static Localization _instance;
		protected Dictionary<string, string> DefaultLocalizationMapping;

		public static Localization GetInstance() 
		{ 
			if (_instance == null) 
				_instance = new Localization();

			return _instance;
		}

		protected Localization() {}
	}
}
