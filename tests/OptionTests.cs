/*
 * Checks the Option scene through Play: each test starts the scene from a given save text or none,
 * drives it with typed commands, and asserts on the printed output, the save file in the test's
 * folder and GameData.Instance. The first test flips both toggles and restarts from the written
 * save. The second signs in before start and then logs out. The third checks the defaults and the
 * reading and rewriting of a hand-written save.
 */
using System.IO;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class OptionTests
{
	[Fact]
	public void ButtonsFollowTheSaveAndEachToggleSavesWithTheTapSound()
	{
		// The save has sound off, music on and no cards, and the shown button names follow that
		// state, so SoundOff and BGMOn are expected.
		using var play = new Play("Option", Play.Save(new int[0], new int[0], sound: 0, bgm: 1));
		string shown = play.Run("frames 1", "show");
		Assert.Contains("ButtonSoundOff", shown);
		Assert.DoesNotContain("ButtonSoundOn", shown);
		Assert.Contains("ButtonBGMOn", shown);
		Assert.DoesNotContain("ButtonLogout", shown);

		// Sound on: the tap is heard; music off: muted at once, and the tap with it.
		Assert.Contains("sound: menu_tap", play.Run("click ButtonSoundOff"));
		string bgm = play.Run("click ButtonBGMOn");
		Assert.Contains("mute: bgm_menu", bgm);
		Assert.Contains("sound: menu_tap", bgm);
		string save = File.ReadAllText(play.SaveFile);
		Assert.Contains("EnableSound=1", save);
		Assert.Contains("EnableBGM=0", save);

		// A second start shows the saved state and starts the music muted.
		using var again = new Play("Option", save);
		shown = again.Run("frames 1", "show");
		Assert.Contains("ButtonSoundOn", shown);
		Assert.Contains("ButtonBGMOff", shown);
		Assert.Contains("sound: bgm_menu (muted)", shown);
		// Sound off: the tap after the flip is silent.
		Assert.DoesNotContain("menu_tap", again.Run("click ButtonSoundOn"));
	}

	[Fact]
	public void LogoutShowsOnlyWhenSignedInAndSignsOut()
	{
		using var play = new Play("Option", signedIn: true);
		Assert.Contains("ButtonLogout", play.Run("frames 1", "show"));
		play.Run("click ButtonLogout");
		Assert.False(PlayGamesPlatform.Instance.IsAuthenticated());
		Assert.DoesNotContain("ButtonLogout", play.Show());
	}

	[Fact]
	public void SaveFileHasDefaultsAndIsReadAsWrittenByHand()
	{
		using (var play = new Play("Option")) {
			Assert.Equal(1, GameData.Instance.EnableSound);
			Assert.Equal(1, GameData.Instance.EnableBGM);
			Assert.DoesNotContain(true, GameData.Instance.HasCard);
			Assert.Equal(61, GameData.CardRarityList.Length);
		}
		// Cards 3 and 60 are owned and 60 is new, and a second CntTweetGetCard line follows the
		// one Save writes; the test expects the later line's 4 to win.
		using (var play = new Play("Option", Play.Save(new[] { 3, 60 }, new[] { 60 }, sound: 0) + "CntTweetGetCard=4\n")) {
			Assert.Equal(0, GameData.Instance.EnableSound);
			Assert.True(GameData.Instance.HasCard[3] && GameData.Instance.HasCard[60] && !GameData.Instance.HasCard[4]);
			Assert.True(GameData.Instance.IsNewCard[60] && !GameData.Instance.IsNewCard[3]);
			Assert.Equal(4, GameData.Instance.CntTweetGetCard);
			GameData.Instance.SaveData();
			// Index 3 is the fourth character, so HasCard starts with 000100.
			Assert.Contains("HasCard=000100", File.ReadAllText(play.SaveFile));
			Assert.Contains("CntTweetGetCard=4", File.ReadAllText(play.SaveFile));
		}
	}
}
