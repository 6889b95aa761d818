/*
 * Runs the player with text commands and returns what it prints, either as a child dotnet process
 * for each Run call or, through InProcess, inside the test process. Each Game has its own temp
 * data folder, passed as PERSISTENT_DATA_PATH, and a server folder, passed as STUB_SERVER_DIR.
 * Prefs are read from and written to playerprefs.json in that folder, so they carry over between
 * Run calls on one Game. InProcess resets Engine and clears two static fields of MyPurchaser
 * before it starts the player.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

/// <summary>Runs the player as a new user would, on its own data folder, with typed commands.</summary>
public sealed class Game : IDisposable
{
	public static readonly string Bin = AppContext.BaseDirectory;
	/// <summary>
	/// A new GUID per instance gives each Game a folder of its own.
	/// </summary>
	public readonly string Data = Path.Combine(Path.GetTempPath(), "cb-test-" + Guid.NewGuid().ToString("N"));
	public string Server = Path.Combine(Bin, "server");
	public string Errors = "";

	public Game() { Directory.CreateDirectory(Data); }

	public string Run(params string[] commands)
	{
		var start = new ProcessStartInfo("dotnet", Path.Combine(Bin, "Player.dll"))
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
		};
		start.Environment["PERSISTENT_DATA_PATH"] = Data;
		start.Environment["STUB_SERVER_DIR"] = Server;
		using (var p = Process.Start(start))
		{
			// stderr is read asynchronously while stdout is read to the end, so neither pipe can
			// fill up and stall the child.
			var errors = p.StandardError.ReadToEndAsync();
			// quit is appended and stdin closed, so the player reaches the end of its input after
			// the last command.
			p.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
			p.StandardInput.Close();
			var output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			Errors = errors.Result;
			return output;
		}
	}

	public Dictionary<string, JsonElement> Prefs
	{
		get { return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Path.Combine(Data, "playerprefs.json"))); }
	}

	public void SetPrefs(Dictionary<string, object> values)
	{
		File.WriteAllText(Path.Combine(Data, "playerprefs.json"), JsonSerializer.Serialize(values));
	}

	public string PathOf(string path) { return Path.Combine(Data, path); }

	/// <summary>
	/// An IOException during deletion is swallowed, and the folder is then left in place.
	/// </summary>
	public void Dispose() { try { Directory.Delete(Data, true); } catch (IOException) { } }
}

/// <summary>The player in this process, for what a test must reach inside: a store's owned product, layout sizes.</summary>
public static class InProcess
{
	public static string Play(string data, params string[] commands)
	{
		Engine.Reset();
		foreach (var name in new[] { "m_StoreController", "m_StoreExtensionProvider" })
			typeof(MyPurchaser).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data);
		Environment.SetEnvironmentVariable("STUB_SERVER_DIR", Path.Combine(data, "none"));
		// start always comes first, and More turns it into Player.Start.
		return More(new[] { "start" }.Concat(commands).ToArray());
	}

	public static string More(params string[] commands)
	{
		var output = new StringWriter();
		var console = Console.Out;
		// Console output is captured while the commands run and restored in finally, even when a
		// command throws.
		Console.SetOut(output);
		try
		{
			foreach (var command in commands)
				if (command == "start") Player.Start(); else Player.Execute(command);
		}
		finally { Console.SetOut(console); }
		return output.ToString();
	}

	public static RectTransform Find(string path) { return Engine.Resolve(path).transform; }
}
