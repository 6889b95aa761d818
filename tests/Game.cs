using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

/// <summary>Runs the player as a new user would, on its own data folder, with typed commands.</summary>
public sealed class Game : IDisposable
{
	public static readonly string Bin = AppContext.BaseDirectory;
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
			var errors = p.StandardError.ReadToEndAsync();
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

	public void Dispose() { try { Directory.Delete(Data, true); } catch (IOException) { } }
}
