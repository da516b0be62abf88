/*
 * Drives the two collection screens, a card list and a scrollable map, through Play. Play opens a
 * scene with an optional save of owned and new-marked cards, runs text commands (frames, click,
 * down, move, up, pinch, show) and returns what was printed. The tests search that text for one
 * line per object, with its position and its sprite, text, tint or hidden state. Commands within a
 * test build on the state left by earlier ones, and the static GameData, camera and Engine.Scene
 * are read between runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class CollectionTests
{
	/// <summary>
	/// Looked up again on every use, so it always reads the camera of the scene that is open now.
	/// </summary>
	static Camera Cam => GameObject.Find("Main Camera").GetComponent<Camera>();

	/// <summary>
	/// Counts the occurrences that do not overlap: "aXbXc" split on "X" gives three pieces, so the
	/// result is 2.
	/// </summary>
	static int Count(string text, string part) => text.Split(part).Length - 1;

	/// <summary>
	/// Each printed line that begins with "Star" and a digit becomes "-" if it ends in "hidden" and
	/// "*" otherwise, in printed order. Three star lines with only the last one hidden give "**-".
	/// </summary>
	static string Stars(string shown) => string.Concat(Regex.Matches(shown, @"Star\d .*").Select(m => m.Value.EndsWith("hidden") ? "-" : "*"));

	[Fact]
	public void ListShowsOwnedThumbnailsAndOpensCardsReadOnly()
	{
		// The save owns cards 2, 36 and 56, and only card 2 is marked new.
		using var play = new Play("Collection", Play.Save(new[] { 2, 36, 56 }, new[] { 2 }));
		string list = play.Run("frames 1", "show");
		Assert.Contains("Card02 (0.00, 0.00) sprite=library_thumb02", list);
		Assert.Contains("Card03 (0.00, 0.00) sprite=\n", list);
		// Every one of the sixty slots shows exactly one of three sprite forms: the default "Card"
		// sprite, an empty sprite for an unowned card, or an owned card's thumbnail.
		Assert.Equal(60, Count(list, "(0.00, 0.00) sprite=Card") + Count(list, "sprite=\n") + Count(list, "sprite=library_thumb"));

		string owned = play.Run("click Card02", "frames 5", "show");
		Assert.Contains("ImageCard (0.00, 0.00) sprite=library_image02", owned);
		Assert.Contains("TextCardTitle (0.00, 0.00) text=\"lib02_name\"", owned);
		Assert.Contains("TextCardDesc (0.00, 0.00) text=\"lib02_desc\"", owned);
		Assert.Contains("ImageNew (0.00, 0.00) sprite=new hidden", owned);
		Assert.Contains("ButtonSns (0.00, 0.00) sprite=ButtonSns hidden", owned);
		// The hidden share button takes no click. Opening the card from this list leaves its new
		// flag set, unlike a tap on the map in the test below.
		Assert.Contains("no button ButtonSns", play.Run("click ButtonSns"));
		Assert.True(GameData.Instance.IsNewCard[2]);

		string other = play.Run("click Card03", "frames 1", "show");
		// Opening a second card while one is open still leaves exactly one card panel.
		Assert.Equal(1, Count(other, "GetCard(Clone)"));
		Assert.Contains("ImageCard (0.00, 0.00) sprite=library_shadow03", other);
		Assert.Contains("TextCardTitle (0.00, 0.00) text=\"\"", other);
		Assert.Contains("TextCardDesc (0.00, 0.00) text=\"lib03_mission\"", other);

		play.Run("click ButtonClose", "frames 7");
		Assert.DoesNotContain(Engine.Scene, go => go.name == "GetCard(Clone)");
	}

	[Fact]
	public void StarsFollowTheCardsRarity()
	{
		using var play = new Play("Collection");
		play.Run("frames 1");
		// Card 15 gives one star, card 36 two and card 56 three.
		Assert.Equal("*--", Stars(play.Run("click Card15", "show")));
		Assert.Equal("**-", Stars(play.Run("click Card36", "frames 1", "show")));
		Assert.Equal("***", Stars(play.Run("click Card56", "frames 1", "show")));
	}

	[Fact]
	public void MapCountsMarksAndATapOpensACardAndClearsItsNewMark()
	{
		using var play = new Play("Collection2", Play.Save(new[] { 15, 26, 60 }, new[] { 15 }));
		string map = play.Run("frames 1", "show");
		// Three owned cards out of sixty, with the count padded to two digits.
		Assert.Contains("TextCollection (0.00, 0.00) text=\"03/60\"", map);
		Assert.Contains("Collection_15 (-1.50, 4.50) sprite=library_thumb15\n", map);
		// An unowned card keeps its thumbnail but is tinted black, and slot 00 stays hidden; the
		// NEW mark sits 0.25 below card 15.
		Assert.Contains("Collection_25 (-1.50, 1.50) sprite=library_thumb25 tint=0,0,0", map);
		Assert.Contains("Collection_00 (0.00, 9.00) sprite=library_thumb00 hidden", map);
		Assert.Contains("NewMark(Clone) (-1.50, 4.25)", map);

		// Owned and new: its picture, NEW mark and share button; the mark is cleared and saved.
		string tap = play.Run("down 187 967", "up", "frames 5", "show");
		Assert.Contains("sound: menu_tap", tap);
		Assert.Contains("ImageCard (0.00, 0.00) sprite=library_image15", tap);
		Assert.Contains("ImageNew (0.00, 0.00) sprite=new\n", tap);
		Assert.Contains("ButtonSns (0.00, 0.00) sprite=ButtonSns\n", tap);
		Assert.DoesNotContain("NewMark", tap);
		// Sixty-one flags, indices 0 to 60, are all cleared once card 15 has been seen.
		Assert.Contains("IsNewCard=" + new string('0', 61), File.ReadAllText(play.SaveFile));

		// While it is open the map takes no input.
		Assert.DoesNotContain("menu_tap", play.Run("down 453 701", "up", "frames 1"));
		play.Run("click ButtonClose", "frames 7");

		// Not owned: its shadow and mission, no NEW mark or share button.
		string unowned = play.Run("down 187 701", "up", "frames 5", "show");
		Assert.Contains("ImageCard (0.00, 0.00) sprite=library_shadow25", unowned);
		Assert.Contains("TextCardDesc (0.00, 0.00) text=\"lib25_mission\"", unowned);
		Assert.Contains("ImageNew (0.00, 0.00) sprite=new hidden", unowned);
		Assert.Contains("ButtonSns (0.00, 0.00) sprite=ButtonSns hidden", unowned);
	}

	[Fact]
	public void SlotZeroShowsOnlyWithAllSixty()
	{
		int[] all = new int[60];
		for (int i = 0; i < 60; i++) {
			// Cards 1 to 60, with no card marked new.
			all[i] = i + 1;
		}
		using var play = new Play("Collection2", Play.Save(all, new int[0]));
		string map = play.Run("frames 1", "show");
		Assert.Contains("text=\"60/60\"", map);
		Assert.Contains("Collection_00 (0.00, 9.00) sprite=library_thumb00\n", map);
	}

	[Fact]
	public void DragScrollsInsideTheMapPinchZoomsInLimitsAndATapIsAPressThatBarelyMoved()
	{
		using var play = new Play("Collection2", Play.Save(new[] { 26 }, new int[0]));
		play.Run("frames 1");
		// A press that moves 10 pixels is a drag: no card, the camera follows.
		Assert.DoesNotContain("GetCard", play.Run("down 453 701", "move 463 701", "up", "frames 1", "show"));
		// Dragging 10 pixels to the right moves the camera left. The 640-pixel width spans 2 * 6.4
		// * aspect world units, so the camera moves 10 times that span divided by 640.
		Assert.Equal(-10 * 2 * 6.4f * Cam.aspect / 640, Cam.transform.position.x, 3);
		// One that moves 6 is still a tap.
		Assert.Contains("GetCard(Clone)", play.Run("down 453 701", "move 459 701", "up", "frames 1", "show"));
		play.Run("click ButtonClose", "frames 7");

		// The view stays inside the map, 17.07 by 10.24 each side of its centre, at any zoom.
		for (int i = 0; i < 3; i++) {
			// Each round drags the finger 600 pixels left and 1000 pixels up, pushing the view to
			// its right and bottom limits. There the view's half-width (6.4 * aspect) and
			// half-height (6.4) just touch the map's edges.
			play.Run("down 600 568", "move 0 568", "up", "down 320 100", "move 320 1100", "up");
		}
		Assert.Equal(17.07f - 6.4f * Cam.aspect, Cam.transform.position.x, 3);
		Assert.Equal(-10.24f + 6.4f, Cam.transform.position.y, 3);

		// Two fingers zoom with their spread, from 6.4 to 10.24.
		play.Run("pinch 220 568 420 568", "pinch 270 568 370 568");
		Assert.Equal(10.24f, Cam.orthographicSize, 3);
		Assert.Equal(17.07f - 10.24f * Cam.aspect, Cam.transform.position.x, 3);
		Assert.Equal(0, Cam.transform.position.y, 3);
		play.Run("up", "pinch 270 568 370 568", "pinch 220 568 420 568", "up");
		Assert.Equal(6.4f, Cam.orthographicSize, 3);

		// No input while Enable is off.
		Collection2Controller.Enable = false;
		play.Run("down 320 1100", "move 320 100", "up");
		// The camera stays at the y of 0 that the zoom left it at, though a drag this long would
		// otherwise move it.
		Assert.Equal(0, Cam.transform.position.y, 3);
	}

	[Fact]
	public void CardOpensInFiveFramesSharesOnceAndClosesAway()
	{
		using var play = new Play("Collection2", Play.Save(new[] { 15 }, new int[0]), ja: true);
		string open = play.Run("frames 1", "down 187 967", "up", "show");
		// The panel grows from scale 0, reaches 0.6 after three more frames and loses its printed
		// scale (full size) after five.
		Assert.Contains("Panel (0.00, 0.00) scale=(0.00, 0.00)", open);
		Assert.Contains("Panel (0.00, 0.00) scale=(0.60, 0.60)", play.Run("frames 3", "show"));
		string shown = play.Run("frames 2", "show");
		Assert.Contains("Panel (0.00, 0.00)\n", shown);
		Assert.Contains("TextCardTitle (0.00, 0.00) text=\"lib15_name_ja\"", shown);
		Assert.Contains("TextCardDesc (0.00, 0.00) text=\"lib15_desc_ja\"", shown);

		string thumb = Path.Combine(play.Folder, "thumb.png");
		string share = play.Run("click ButtonSns");
		Assert.Contains("share: ミッションクリアで新キャラゲット！\nCHARACTERをチェックしよう！ #otokotower | http://www.stacking-game.example/ | " + thumb, share);
		// 0x89 is the first byte of the PNG signature.
		Assert.Equal(0x89, File.ReadAllBytes(thumb)[0]);
		play.Run("click ButtonSns");
		// The second share does not add to the count.
		Assert.Contains("CntTweetGetCard=1", File.ReadAllText(play.SaveFile));

		play.Run("click ButtonClose");
		Assert.False(File.Exists(thumb));
		// Closing, it takes no share and shrinks away, then is gone.
		Assert.DoesNotContain("share:", play.Run("click ButtonSns"));
		// After one frame of closing, the panel has shrunk to 0.8.
		Assert.Contains("Panel (0.00, 0.00) scale=(0.80, 0.80)", play.Run("frames 1", "show"));
		play.Run("frames 6");
		Assert.DoesNotContain(Engine.Scene, go => go.name == "GetCard(Clone)");
	}

	[Fact]
	public void ShareInEnglishUsesTheEnglishPage()
	{
		using var play = new Play("Collection2", Play.Save(new[] { 15 }, new int[0]));
		string share = play.Run("frames 1", "down 187 967", "up", "frames 5", "click ButtonSns");
		Assert.Contains("share: Get new characters by\nclearing missions!\nCheck characters! #otokotower | http://www.stacking-game.example/index_en.html", share);
	}
}
