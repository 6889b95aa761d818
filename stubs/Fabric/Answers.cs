// Stand-in for the Fabric Answers analytics SDK (Fabric.Answers); analytics are not sent anywhere:
// each event is printed with its attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fabric.Answers
{
	public static class Answers
	{
		static void Print(string kind, string name, IEnumerable<string> parts)
		{
			Console.WriteLine("answers: " + kind + " " + name + " {" + string.Join(", ", parts) + "}");
		}

		static IEnumerable<string> Attributes(Dictionary<string, object> custom)
		{
			return custom == null ? Enumerable.Empty<string>() : custom.Select(p => p.Key + "=" + p.Value);
		}

		/// <summary>
		/// contentType and contentId are not printed, while Answers records both with the view.
		/// </summary>
		public static void LogContentView(string contentName = null, string contentType = null, string contentId = null, Dictionary<string, object> customAttributes = null)
		{
			Print("ContentView", contentName, Attributes(customAttributes));
		}

		public static void LogLevelEnd(string levelName = null, double? score = null, bool? success = null, Dictionary<string, object> customAttributes = null)
		{
			Print("LevelEnd", levelName, new[] { "score=" + score, "success=" + success }.Concat(Attributes(customAttributes)));
		}

		public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
		{
			Print("Custom", eventName, Attributes(customAttributes));
		}
	}
}
