/*
 * Gives each test its own temporary folder as persistentDataPath and resets the GameData singleton
 * by reflection. It also captures console output, sets the sign-in state, seeds Random and clears
 * touches before loading the scene. Run feeds commands to Program.Command and returns only the
 * text they added. Dispose restores the console and deletes the folder. Tests run one at a time
 * because all of this is shared static state.
 */
using System;
using System.IO;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts a scene as the example does, in a folder of its own, and plays typed input on it.
public sealed class Play : IDisposable
{
	static Play() { Program.Setup(Path.GetTempPath(), false, false); }

	public readonly string Folder = Directory.CreateTempSubdirectory().FullName;
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;

	public Play(string scene, string save = null, bool ja = false, bool signedIn = false)
	{
		Application.persistentDataPath = Folder;
		Application.systemLanguage = ja ? SystemLanguage.Japanese : SystemLanguage.English;
		if (save != null) {
			File.WriteAllText(SaveFile, save);
		}
		// Clearing the private static instance field keeps GameData.Instance from being carried
		// over from an earlier Play.
		typeof(GameData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Console.SetOut(output);
		if (signedIn) {
			PlayGamesPlatform.Instance.Authenticate(ok => { });
		} else {
			PlayGamesPlatform.Instance.SignOut();
		}
		UnityEngine.Random.InitState(1);
		Input.Touches = new Touch[0];
		Application.LoadLevel(scene);
	}

	public string SaveFile => Path.Combine(Folder, "GameData.txt");

	// Runs the commands and returns what they printed.
	public string Run(params string[] lines)
	{
		// Remembering the buffer length skips earlier output, so each call returns only its own
		// commands' text.
		int start = output.GetStringBuilder().Length;
		foreach (string line in lines) {
			Program.Command(line);
		}
		return output.ToString().Substring(start);
	}

	public string Show() => Run("show");

	// A save file with these cards owned and these new.
	public static string Save(int[] owned, int[] fresh, int sound = 1, int bgm = 1)
	{
		// There are 61 positions, matching the card count checked in the tests; an owned or new
		// index outside 0 to 60 throws.
		char[] has = new string('0', 61).ToCharArray(), isNew = new string('0', 61).ToCharArray();
		Array.ForEach(owned, i => has[i] = '1');
		Array.ForEach(fresh, i => isNew[i] = '1');
		return $"EnableSound={sound}\nEnableBGM={bgm}\nHasCard={new string(has)}\nIsNewCard={new string(isNew)}\nCntTweetGetCard=0\n";
	}

	public void Dispose()
	{
		Console.SetOut(console);
		Directory.Delete(Folder, true);
	}
}
