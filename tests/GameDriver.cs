using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the program from its own start (UnityEngine.Host, main.Main) with typed commands, in this
// process, with saves in a folder of the test run's own.
public static class GameDriver
{
	public static readonly string SaveDir = Path.Combine(Path.GetTempPath(), "ninja-tests-" + Environment.ProcessId);

	static GameDriver()
	{
		Environment.SetEnvironmentVariable("NINJA_SAVE_DIR", SaveDir);
	}

	// runs the commands (one a line) from a fresh start and returns what the program printed
	public static string Play(params string[] commands)
	{
		StringWriter output = new StringWriter();
		UnityEngine.Host.Run(new StringReader(string.Join("\n", commands) + "\n"), output);
		return output.ToString();
	}

	public static void DeleteSaves()
	{
		if (Directory.Exists(SaveDir)) {
			Directory.Delete(SaveDir, true);
		}
	}
}
