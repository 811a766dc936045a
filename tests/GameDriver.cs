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

	// title -> save menu 最初から -> overwrite はい -> new-game screen ｹﾞｰﾑをｽﾀｰﾄする
	public static readonly string[] NEW_GAME = {
		"wait 3", "key 0x100000", "wait 2", "key 0x80000", "key 0x100000", "wait 2", "key 0x10000",
		"key 0x100000", "wait 3", "key 0x20000", "key 0x100000", "wait 10",
	};

	// a new game, SELECT through its opening talks until the village map is on top
	public static main.AppData NewGame()
	{
		Play(NEW_GAME);
		for (int i = 0; i < 20 && !(form.FormManager.GetInstance().GetTopForm() is form.GameForm); i++) {
			UnityEngine.Host.Step(1, 0x100000);
			UnityEngine.Host.Step(1);
		}
		Assert.IsType<form.GameForm>(form.FormManager.GetInstance().GetTopForm());
		return main.AppData.GetInstance();
	}

	// the date at the last tick of the 16th year (save_.ints 5-8: year, month, week, seconds)
	public static void LastTick(main.AppData apdat)
	{
		apdat.save_.ints[5] = 15;
		apdat.save_.ints[6] = 2;
		apdat.save_.ints[7] = 3;
		apdat.save_.ints[8] = 86400 - 2 * 240;
	}

	public static void DeleteSaves()
	{
		if (Directory.Exists(SaveDir)) {
			Directory.Delete(SaveDir, true);
		}
	}
}
