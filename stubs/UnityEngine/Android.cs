// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject); there is no phone here.
// Each call is printed. SDK_INT is 30, other static string fields give their names, calls that
// return a string give a new id, calls that return an object a new object; startActivity prints
// the intent's action, type and extras.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		string action, type;
		readonly List<string> extras = new List<string>();

		public AndroidJavaObject(string className, params object[] args) : this(className, !(args is null))
		{
			Print("new " + className, args);
		}

		internal AndroidJavaObject(string className, bool created) { this.className = className; }

		static void Print(string what, object[] args)
		{
			Console.WriteLine("android: " + what + "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject o ? o.className : a)) + ")");
		}

		static T Answer<T>(string name)
		{
			if (typeof(T) == typeof(int)) return (T)(object)(name == "SDK_INT" ? 30 : 0);
			if (typeof(T) == typeof(string)) return (T)(object)name;
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name, false);
			return default(T);
		}

		public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
		public T CallStatic<T>(string methodName, params object[] args) { Call(methodName, args); return Result<T>(methodName); }
		public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return Result<T>(methodName); }

		static T Result<T>(string methodName) { return typeof(T) == typeof(string) ? (T)(object)Guid.NewGuid().ToString("N").Substring(0, 8) : Answer<T>(methodName); }

		public void Call(string methodName, params object[] args)
		{
			Print(className + "." + methodName, args);
			if (methodName == "setAction") action = (string)args[0];
			else if (methodName == "setType") type = (string)args[0];
			else if (methodName == "putExtra") extras.Add(args[0] + "=" + (args[1] is AndroidJavaObject o ? o.className : args[1]));
			else if (methodName == "startActivity" && args[0] is AndroidJavaObject intent)
				Console.WriteLine("android: started " + intent.action + " type " + intent.type + " extras " + string.Join("; ", intent.extras));
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, false) { }
	}
}
