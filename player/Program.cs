// The start: does the host's part of the Unity player. Builds the scenes, runs the frame loop and
// turns typed lines into the user's touches, button presses and keys.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Lean.Touch;

public static class Player
{
	/// <summary>
	/// Runs Start once, then executes each line read from standard input until Engine.QuitRequested
	/// turns true or input ends (ReadLine gives null).
	/// </summary>
	public static void Main()
	{
		Start();
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			Execute(line);
	}

	public static void Start()
	{
		// Set before any scene is built, so number parsing and printing don't depend on the host's
		// locale; under a comma-decimal culture 0.5 would otherwise print as 0,5.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scenes.Register();
		SceneManager.LoadScene("MainMenu");
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>
	/// Splits on spaces, so no argument can contain one, and ignores blank lines and lines starting
	/// with #. wait, quit, tree and net act at once and return. The other known commands become an
	/// action handed to Engine.Frame, so their arguments are read only when that action runs. A
	/// missing argument throws IndexOutOfRangeException.
	/// </summary>
	public static void Execute(string line)
	{
		var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#")) return;
		Action input;
		switch (a[0])
		{
			case "wait": Engine.Run(F(a[1])); return;
			case "quit": Application.Quit(); return;
			case "tree": foreach (var root in Engine.Roots()) Print(root.transform, 0); return;
			case "click": input = () => Invoke(Find(a[1]), a[2], a.Length > 3 ? a[3] : null); break;
			case "toggle": input = () => Toggle(Find(a[1]).GetComponent<Toggle>()); break;
			case "tap": input = () => LeanTouch.HostTap(new Vector2(F(a[1]), F(a[2]))); break;
			case "drag": input = () => LeanTouch.HostDrag(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4]))); break;
			case "pinch": input = () => LeanTouch.HostPinch(F(a[1])); break;
			case "scroll": input = () => { var rt = Find(a[1]).transform; rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, F(a[2])); }; break;
			// Enum.Parse is case-sensitive here, so key Escape works but key escape throws, as any
			// unknown name does.
			case "key": input = () => Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1])); break;
			// Any word other than off, including on, makes the network reachable.
			case "net": Application.internetReachability = a[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; return;
			case "pause": input = () => { Engine.SendToAll("OnApplicationFocus", false); Engine.SendToAll("OnApplicationPause", true); }; break;
			case "resume": input = () => { Engine.SendToAll("OnApplicationPause", false); Engine.SendToAll("OnApplicationFocus", true); }; break;
			default: Console.Error.WriteLine("unknown command: " + line); return;
		}
		Engine.Frame(input);
	}

	static GameObject Find(string path)
	{
		var go = Engine.Resolve(path);
		if (go == null) throw new ArgumentException("no object " + path);
		return go;
	}

	/// <summary>
	/// Calls the named public instance method on the first component that has it; an overloaded
	/// name makes GetMethod throw. Each parameter gets a new PointerEventData, int.Parse(arg) if it
	/// is an int, or else arg itself. Example: click Canvas/Panel Select 2 on Select(int) calls
	/// Select(2), and with no arg a string parameter gets null.
	/// </summary>
	static void Invoke(GameObject target, string method, string arg)
	{
		foreach (var c in target.GetComponents<Component>())
		{
			var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
			if (m == null) continue;
			var args = m.GetParameters().Select(p => p.ParameterType == typeof(PointerEventData) ? new PointerEventData()
				: p.ParameterType == typeof(int) ? int.Parse(arg) : (object)arg).ToArray();
			m.Invoke(c, args);
			return;
		}
		throw new ArgumentException("no method " + method + " on " + target.name);
	}

	/// <summary>
	/// Works like a ToggleGroup that can't be switched off. A toggle that is already on stays as it
	/// is. Otherwise each member that is on is turned off and its handler runs, and then this
	/// toggle is turned on and its own handler runs. A toggle the scene never registered throws
	/// KeyNotFoundException.
	/// </summary>
	static void Toggle(Toggle toggle)
	{
		if (toggle.isOn) return;
		foreach (var other in Scenes.Toggles[toggle].group.Where(t => t.isOn)) { other.isOn = false; Scenes.Toggles[other].changed(); }
		toggle.isOn = true;
		Scenes.Toggles[toggle].changed();
	}

	/// <summary>
	/// Prints active objects depth-first, two spaces per level, with whatever state their
	/// components show. An inactive object hides its whole subtree.
	/// </summary>
	static void Print(Transform t, int depth)
	{
		var go = t.gameObject;
		if (!go.activeInHierarchy) return;
		var line = new string(' ', depth * 2) + go.name;
		var text = go.GetComponent<Text>();
		if (text != null) line += " text \"" + text.text + "\"";
		var mesh = go.GetComponent<TextMesh>();
		if (mesh != null) line += " text \"" + mesh.text + "\"";
		var image = go.GetComponent<Image>();
		if (image != null) line += " image " + image.color + (image.fillAmount < 1f ? " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "");
		var toggle = go.GetComponent<Toggle>();
		if (toggle != null) line += " toggle " + (toggle.isOn ? "on" : "off");
		// An object whose grandparent has a ScrollRect is the scroll's content under its Viewport,
		// so its y position is printed.
		if (t.parent != null && t.parent.parent != null && t.parent.parent.GetComponent<ScrollRect>() != null) line += " scroll " + go.transform.anchoredPosition.y.ToString(CultureInfo.InvariantCulture);
		var group = go.GetComponent<CanvasGroup>();
		if (group != null) line += " alpha " + group.alpha.ToString(CultureInfo.InvariantCulture);
		var camera = go.GetComponent<Camera>();
		if (camera != null) line += " camera " + camera.orthographicSize.ToString("0.00", CultureInfo.InvariantCulture) + " at " + (Vector2)camera.transform.position;
		var svg = go.GetComponent<SVGImporter.SVGRenderer>();
		if (svg != null) line += " regions " + string.Join(",", svg.regionColors.Select(c => c.ToString()));
		Console.WriteLine(line);
		for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1);
	}
}
