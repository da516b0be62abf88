/*
 * Plays the main game scene through Play and checks the printed output and GameController's static
 * counters. Helper methods turn world points into screen pixels, grab the waiting character and
 * drop it over the tower, and find characters by their components. Playing runs 41 frames, so the
 * opening fade and the cursor's slide are over before a test begins. Each test reads state that
 * earlier runs left behind, such as Score, NumPeople and the camera's position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class GameTests
{
	/// <summary>
	/// Looked up on every use, so it stays valid after a restart reloads the scene.
	/// </summary>
	static GameController Ctrl => GameObject.Find("GameController").GetComponent<GameController>();
	static Camera Cam => GameObject.Find("Main Camera").GetComponent<Camera>();

	// The screen pixel of a world point.
	static string At(float x, float y)
	{
		Vector3 c = Cam.transform.position;
		float size = Cam.orthographicSize;
		return $"{320 + (x - c.x) / (size * Cam.aspect) * 320} {568 + (y - c.y) / size * 568}";
	}

	// Grabs the waiting character at its home and holds its centre at x, `above` over the top of
	// the tower (the finger is 0.9 above the centre).
	static string Hold(Play play, float x, float above = 0.6f)
	{
		// With nothing dropped, the tower's top is the bench's top edge at 0.8.
		float top = Mathf.Max(GameController.Score, 0.8f);
		return play.Run("down 540 936", "move " + At(x, top + 0.9f + above), "show");
	}

	/// <summary>
	/// The 25 frames give a released character time to fall and settle.
	/// </summary>
	static string Drop(Play play, float x, float above = 0.6f) => Hold(play, x, above) + play.Run("up", "frames 25");

	static List<CharaController> Charas() =>
		Engine.Active().FindAll(go => go.GetComponent<CharaController>() != null).ConvertAll(go => go.GetComponent<CharaController>());

	/// <summary>
	/// The waiting or held character is the only kinematic one, other than the bench, whose box
	/// collider is switched off.
	/// </summary>
	static CharaController Held() =>
		Charas().Find(c => c.name != "bench01(Clone)" && c.GetComponent<Rigidbody2D>().isKinematic && c.GetComponent<BoxCollider2D>().enabled == false);

	static GameObject Spawn(string prefab, float x, float y) =>
		(GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefab), new Vector3(x, y), new Quaternion());

	static Play Playing(bool signedIn = false)
	{
		var play = new Play("Scene02Game", signedIn: signedIn);
		// By frame 41 the fade is over and the cursor slot has reached its place.
		play.Run("frames 41");
		return play;
	}

	[Fact]
	public void OpeningFadesInThenPlayBeginsWithTheNextCharacter()
	{
		using var play = new Play("Scene02Game");
		string first = play.Run("frames 1", "show");
		Assert.Contains("Interstitial failed to load: no ad service", first);
		Assert.Contains("Fade (0.00, 0.00) sprite= tint=0,0,0 alpha=0.90", first);
		Assert.Contains("bench01(Clone) (0.00, 0.40)", first);
		// The fade goes from 0.90 to 0 over nine frames, and on the next frame play begins and the
		// fade is removed.
		Assert.Contains("alpha=0.00", play.Run("frames 9", "show"));
		string start = play.Run("frames 1", "show");
		Assert.Contains("sound: 01_start", start);
		Assert.DoesNotContain("Fade", start);
		Assert.Matches(@"\(Clone\) \(2.20, 1\d.\d\d\) sprite=\w+ kinematic scale=\(0.75, 0.75\)", start);
		Assert.Contains("Parachute00(Clone) (2.20", start);
	}

	[Fact]
	public void HeldCharacterFollowsTheFingerAndDropsOnlyOverTheTower()
	{
		using var play = new Play("Scene02Game");
		// A canvas with no TextDebug: the characters write no debug text.
		UnityEngine.Object.Destroy(GameObject.Find("TextDebug"));
		play.Run("frames 41");
		CharaController held = Held();
		Assert.Equal(0, held.CharaSize);
		Assert.Contains("CatchS", play.Run("down 540 936"));
		// Beside the tower it shows half-transparent, and let go it floats back home.
		string beside = play.Run("move " + At(2, 3), "show");
		// The finger is at y 3, so the centre shows 0.9 lower, at 2.10.
		Assert.Contains(held.name + " (2.00, 2.10) sprite=" + held.name.Replace("(Clone)", "") + " alpha=0.50 kinematic", beside);
		play.Run("up", "frames 30");
		Assert.Equal(2.2f, held.transform.position.x, 2);
		Assert.Equal(0, Ctrl.GetNumObject());
		// Over the top of the tower it falls and lands.
		Drop(play, 0);
		Assert.Equal(1, Ctrl.GetNumObject());
		Assert.False(held.GetComponent<Rigidbody2D>().isKinematic);
		// It rests with its centre at 0.8 + 0.38 = 1.18, so its bottom sits on the bench's top.
		Assert.Equal(1.18f, held.transform.position.y, 1);
	}

	[Fact]
	public void DropIsAllowedOnlyInTheBandOverTheTop()
	{
		using var play = Playing();
		// Its bottom (0.38 below the centre) from half a unit into the bench's top to one unit above
		// it, and over the top edge (1.5 each side).
		Assert.Contains("alpha=0.50 kinematic", Drop(play, 0, above: 1.5f));
		Assert.Contains("alpha=0.50 kinematic", Drop(play, 1.6f));
		Assert.Contains("alpha=0.50 kinematic", Drop(play, 0, above: -0.2f));
		Assert.Equal(0, Ctrl.GetNumObject());
		// Let go overlapping, it is lifted to stand on the top.
		Drop(play, 1.4f, above: 0);
		Assert.Equal(1, Ctrl.GetNumObject());
		Assert.Equal(1.18f, Ctrl.GetLastObject().transform.position.y, 1);
	}

	[Fact]
	public void LandingsScoreAndSpeakByWhereTheyLand()
	{
		using var play = Playing();
		// On the bench, neither good nor bad: a landing voice.
		string bench = Drop(play, 0) + play.Show();
		Assert.Contains("sound: 02_on01", bench);
		Assert.Matches("sound: (21_chara12_Sexy|12_chara03_PutM)", bench);
		// The tower's height is the character's top edge: 1.18 + 0.38 = 1.56.
		Assert.Contains("TextScoreHeight (0.00, 0.00) text=\"01m56cm\"", bench);
		Assert.Contains("TextScoreNumGuys (0.00, 0.00) text=\"1\"", bench);
		Assert.NotNull(Held());

		// Centred: a happy balloon and sparkles.
		string good = Drop(play, 0) + play.Show();
		Assert.Matches("sound: 3[234]_balloon0[345]", good);
		Assert.Contains("Fukidashi00(Clone)", good);
		Assert.Equal(2, good.Split("Effect01(Clone)").Length - 1);
		Assert.Contains("text=\"2\"", good);

		// Off centre by most of the top's half width: a pinch balloon.
		Vector3[] top = Ctrl.GetLastObject().GetComponent<CharaController>().GetRect();
		// GetRect's first two corners give the top edge's ends, and the drop lands 0.8 of its half
		// width off centre.
		string bad = Drop(play, 0.8f * (top[1].x - top[0].x) / 2);
		Assert.Matches("sound: 3[01]_balloon0[12]", bad);
		Assert.True(GameController.CntSerifOMG + GameController.CntSerifOhNo == 1);
		Assert.True(GameController.Score > 2.5f);
	}

	[Fact]
	public void LoverPairAndBigOnSmallGetTheirEffects()
	{
		using var play = Playing();
		// Each entry names the lower character, the one dropped on it, and the effect the lower
		// one should carry.
		foreach (var (below, above, effect) in new[] { ("romeo", "juliet", "Effect02"), ("boy", "wrestler", "Effect00") }) {
			GameObject low = Spawn("Prefab/Charactors/" + below, -1, 1.5f);
			low.GetComponent<CharaController>().Initialize(false);
			play.Run("frames 10");
			Spawn("Prefab/Charactors/" + above, -1, 3f).GetComponent<CharaController>().Initialize(false);
			play.Run("frames 20");
			Assert.Equal(2, Array.FindAll(low.GetComponentsInChildren<EffectCtrl>(), e => e.name == effect + "(Clone)").Length);
			// Forty frames let the pair clear before the next one is placed.
			UnityEngine.Object.Destroy(low);
			play.Run("frames 40");
		}
	}

	[Fact]
	public void LevelRisesWithHeightOrCountAndBringsRarerCharacters()
	{
		using var play = Playing();
		// Each entry sets height and count and names the expected level. The rarest of 40 draws
		// must equal that level exactly, so no draw goes above it and at least one reaches it.
		foreach (var (score, people, level) in new[] { (0f, 0, 0), (3f, 0, 1), (0f, 5, 2), (8f, 0, 3), (0f, 8, 3) }) {
			GameController.Score = score;
			GameController.NumPeople = people;
			int rarest = 0;
			for (int i = 0; i < 40; i++) {
				Ctrl.NextCursour();
				rarest = Math.Max(rarest, Held().Rarity);
				play.Run("frames 1");
			}
			Assert.Equal(level, rarest);
		}
	}

	[Fact]
	public void PastTheActiveCapTheLowestFreeCharacterIsFrozen()
	{
		using var play = Playing();
		// NumActivePeople is 4: from the fifth drop on, one more is frozen each time.
		foreach (var frozen in new[] { "", "", "", "", "T", "TT" }) {
			Drop(play, 0);
			var tower = Charas().FindAll(c => c.name != "bench01(Clone)" && c != Held());
			tower.Sort((a, b) => a.transform.position.y.CompareTo(b.transform.position.y));
			// The tower is read lowest first and padded with "F" for free characters, so after the
			// sixth drop it reads "TTFFFF".
			Assert.Equal(frozen.PadRight(tower.Count, 'F'), string.Concat(tower.ConvertAll(c => c.GetComponent<Rigidbody2D>().isKinematic ? "T" : "F")));
		}
	}

	[Fact]
	public void SoundsAreKeyedByTheNameAfterTheirNumber()
	{
		using var play = Playing();
		// The name without its number prefix finds the numbered clip, while the full numbered name
		// is not a key.
		Assert.Contains("sound: 17_chara08_Special1_A", Capture(() => Ctrl.PlaySound("chara08_Special1_A")));
		Assert.Contains("sound: 42_menu_Hi-Score", Capture(() => Ctrl.PlaySound("menu_Hi-Score")));
		Assert.Throws<KeyNotFoundException>(() => Ctrl.PlaySound("17_chara08_Special1_A"));
		GameData.Instance.EnableSound = 0;
		// With sound off, nothing is printed.
		Assert.Equal("", Capture(() => Ctrl.PlaySound("start")));
	}

	[Fact]
	public void EnemiesComeFromASideAndATapBeatsThem()
	{
		using var play = Playing();
		GameObject enemy = null;
		string came = "";
		while ((enemy = GameObject.Find("enemy00(Clone)")) == null) {
			came += play.Run("frames 1");
		}
		Assert.Contains("sound: 03_enemy01", came);
		Vector3 from = enemy.transform.position;
		Assert.True(Mathf.Abs(from.x) > 4);
		play.Run("frames 20");
		// Twenty frames later the enemy is lower and closer to the middle.
		Assert.True(enemy.transform.position.y < from.y && Mathf.Abs(enemy.transform.position.x) < Mathf.Abs(from.x));

		string tap = play.Run("down " + At(enemy.transform.position.x, enemy.transform.position.y), "show");
		Assert.Contains("sound: 09_enemy07", tap);
		// The enemy's own line is the one that carries the death sprite.
		Assert.Contains("enemy00(Clone) ", tap.Split("sprite=enemy00_death")[0]);
		Assert.Equal(1, GameController.CntBeatEnemy);
		play.Run("frames 60");
		Assert.Null(GameObject.Find("enemy00(Clone)"));

		// One left alone flies off the screen and is removed.
		while ((enemy = GameObject.Find("enemy00(Clone)")) == null) {
			play.Run("frames 1");
		}
		// The loop stops after 300 frames at most, and from holds the last position seen while the
		// enemy was still in the scene.
		for (int i = 0; i < 300 && Engine.Scene.Contains(enemy); i++) {
			from = enemy.transform.position;
			play.Run("frames 1");
		}
		Assert.DoesNotContain(enemy, Engine.Scene);
		Assert.True(Mathf.Abs(from.x) > 4);
		Assert.Equal(1, GameController.CntBeatEnemy);
	}

	[Fact]
	public void EnemyHitPushesTheCharacterThenIsKnockedBackOrGone()
	{
		using var play = Playing();
		Drop(play, 0);
		GameObject chara = Ctrl.GetLastObject();
		foreach (string prefab in new[] { "Prefab/enemy00", "Prefab/enemy01" }) {
			GameObject enemy = Spawn(prefab, 0, 0);
			EnemyController ec = enemy.GetComponent<EnemyController>();
			play.Run("frames 1");
			// Put beside the character on the side it flies from.
			int side = -Math.Sign(enemy.GetComponent<Rigidbody2D>().velocity.x);
			enemy.transform.position = chara.transform.position + new Vector3(side * 0.75f, 0.1f);
			// With its velocity zeroed, the sign checked below comes only from the hit.
			chara.GetComponent<Rigidbody2D>().velocity = new Vector2();
			string hit = play.Run("frames 1", "show");
			Assert.Matches("sound: 20_chara11_Hit_[ACF]", hit);
			Assert.Contains("Effect03(Clone)", hit);
			Assert.Equal(-side, Math.Sign(chara.GetComponent<Rigidbody2D>().velocity.x));
			if (ec.name == "enemy00(Clone)") {
				// NumAttack 1: knocked back to its own side, with no attack left.
				Assert.Equal(0, ec.NumAttack);
				Assert.Equal(side, Math.Sign(enemy.GetComponent<Rigidbody2D>().velocity.x));
				Assert.NotNull(GameObject.Find("enemy00(Clone)"));
				UnityEngine.Object.Destroy(enemy);
			} else {
				Assert.Null(GameObject.Find("enemy01(Clone)"));
			}
			// The character is moved back to the middle before the next enemy.
			chara.transform.position = new Vector3(0, chara.transform.position.y);
		}
	}

	[Fact]
	public void GameOverCapturesBreaksReportsAndGoesToTheResult()
	{
		using var play = Playing(signedIn: true);
		for (int i = 0; i < 8; i++) {
			Drop(play, 0);
		}
		float score = GameController.Score;
		// Eight landings lift the camera above 7.
		Assert.True(Cam.transform.position.y > 7);
		// A character on the ground ends play.
		Ctrl.GetLastObject().transform.position = new Vector3(2.5f, 0.5f);
		string over = play.Run("frames 30", "show");
		byte[] png = File.ReadAllBytes(Path.Combine(play.Folder, "ss.png"));
		Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(png, 1, 3));
		// A PNG stores its width in bytes 16 to 19 and its height in bytes 20 to 23, big-endian.
		// The low two bytes of each are read here, giving 320 by 480.
		Assert.Equal(320, png[18] * 256 + png[19]);
		Assert.Equal(480, png[22] * 256 + png[23]);
		// The score is reported in hundredths and truncated, so 9.876 becomes 987.
		Assert.Contains("leaderboard LEADERBOARD_ID: " + (long)(score * 100f), over);
		Assert.Contains("GameOver(Clone)", over);
		Assert.Matches("sound: 1[456]_chara0[567]_Fall[SML]", over);
		// A character shows its own name followed by 2 as its sprite.
		Assert.Matches(@"(\w+)\(Clone\) \S+ \S+ sprite=\1[2]", over);
		// Apart from the bench, no character stays kinematic.
		Assert.DoesNotContain("kinematic", over.Replace("bench01(Clone) (0.00, 0.40) sprite= kinematic", ""));
		Assert.DoesNotContain("Scene03Result", play.Run("frames 121"));
		// The flag is cleared first, so the check below shows that the move to the result scene
		// sets it.
		ResultController.fromGame = false;
		Assert.Contains("load level: Scene03Result", play.Run("frames 1"));
		Assert.True(ResultController.fromGame);
	}

	[Fact]
	public void GameOverComesFromTheGroundOrAFallBelowOnceAndATapAfterSixtyFramesLeaves()
	{
		using (var play = Playing()) {
			Drop(play, 0);
			// Beside the bench on the ground, not lower than the bench: the ground ends it.
			Ctrl.GetLastObject().transform.position = new Vector3(2.5f, 0.45f);
			play.Run("frames 3");
			Assert.Single(Engine.Active(), go => go.name == "GameOver(Clone)");
			// A second call adds no second GameOver.
			Ctrl.SetGameOver();
			Assert.Single(Engine.Active(), go => go.name == "GameOver(Clone)");
			// A tap within sixty frames of game over is ignored, and the next tap loads the
			// result.
			Assert.DoesNotContain("Scene03Result", play.Run("frames 57", "down 320 500", "up"));
			Assert.Contains("load level: Scene03Result", play.Run("down 320 500", "up"));
		}
		using (var play = Playing()) {
			Drop(play, 0);
			Drop(play, 0);
			// Lower than the one under it, off the ground.
			GameObject top = Ctrl.GetLastObject();
			top.transform.position = new Vector3(-2.5f, 1.0f);
			Assert.Contains("GameOver(Clone)", play.Run("frames 1", "show"));
		}
	}

	[Fact]
	public void HudShowsFpsAndTheDebugRectangles()
	{
		using var play = Playing();
		string hud = play.Run("frames 2", "show");
		Assert.Contains("TextFPS (0.00, 0.00) text=\"30.0 fps\"", hud);
		Assert.Contains("(1.92, 9.", hud.Split("line=")[1]);
		// The bench's rectangle is drawn as a closed line of five points.
		Assert.Contains("(-1.50, 0.80) (1.50, 0.80) (1.50, 0.00) (-1.50, 0.00) (-1.50, 0.80)", hud);
	}

	[Fact]
	public void RestartPlaysAfreshAndMenuGoesToTheTitle()
	{
		using var play = Playing();
		Drop(play, 0);
		Assert.Contains("load level: Scene02Game", play.Run("click ButtonRestart"));
		Assert.Contains("Fade (0.00, 0.00) sprite= tint=0,0,0 alpha=0.90", play.Run("frames 1", "show"));
		Assert.Equal(0, Ctrl.GetNumObject());
		Assert.Contains("load level: Scene01Title", play.Run("click ButtonMenu"));
		// Going to the title leaves the scene empty.
		Assert.Empty(Engine.Scene);
	}

	[Fact]
	public void ScreenshotOnRequestWritesTheScreen()
	{
		using var play = Playing();
		CameraController cc = Cam.GetComponent<CameraController>();
		cc.ReqSS = true;
		play.Run("frames 1");
		byte[] png = File.ReadAllBytes(Path.Combine(play.Folder, "ss.png"));
		Assert.Equal(640, png[18] * 256 + png[19]);
		Assert.Equal(1136, png[22] * 256 + png[23]);
		// The request flag is cleared once the screenshot is written.
		Assert.False(cc.ReqSS);
	}

	[Fact]
	public void CursorSlotSlidesInAndDroppedInTheBandDropsTheHeldCharacter()
	{
		using var play = new Play("Scene02Game");
		Assert.Contains("CursorSlot (4.00, 16.56)", play.Run("frames 1", "show"));
		// In 40 frames the cursor slot slides 4 units down.
		Assert.Contains("CursorSlot (4.00, 12.56)", play.Run("frames 40", "show"));
		CharaController held = Held();
		// Grabbed near its corner of the screen, let go over the bench.
		Assert.Contains("CursorSlot (2.80, 11.20) sprite=cursor alpha=0.50", play.Run("down 600 1120", "show"));
		play.Run("move 320 200", "up");
		Assert.Equal(1, Ctrl.GetNumObject());
		Assert.False(held.GetComponent<Rigidbody2D>().isKinematic);
	}

	[Fact]
	public void FallingObjectRaisesTheCameraWhenItFirstLandsAboveIt()
	{
		using var play = Playing();
		// A falling bench dropped higher up lands on the GameOver object at 10.
		Spawn("bench01", 0, 8).GetComponent<CharaController>().Initialize(false, true);
		Spawn("Prefab/GameOver", 0, 10);
		play.Run("frames 30");
		Assert.True(Cam.transform.position.y > 8);
	}

	[Fact]
	public void EffectsAndBalloonsAnimateAndExpire()
	{
		using var play = Playing();
		Spawn("Prefab/Effect00", 0, 5);
		Spawn("Prefab/Effect01", 0, -2);
		GameObject balloon = Spawn("Prefab/Fukidashi00", 1, 5);
		Assert.Contains("sound: 30_balloon01", Capture(() => balloon.GetComponent<BaloonController>().Initialize("balloon01_2", "balloon01")));
		string shown = play.Run("frames 8", "show");
		Assert.Contains("Effect00(Clone) (0.00, 5.00) sprite=effect00_2", shown);
		Assert.Contains("Fukidashi00(Clone) (1.00, 5.00) sprite=balloon01_2", shown);
		// Below the view it goes at once.
		Assert.DoesNotContain("Effect01", shown);
		Assert.Contains("sprite=effect00_1", play.Run("frames 8", "show"));
		// The effect is still there after 43 frames but gone after 46, and the balloon expires by
		// then too.
		Assert.Contains("Effect00", play.Run("frames 27", "show"));
		string gone = play.Run("frames 3", "show");
		Assert.DoesNotContain("Effect00", gone);
		Assert.DoesNotContain("Fukidashi00", gone);
	}

	/// <summary>
	/// Collects what the action writes to Console, such as "sound:" lines, by swapping the output
	/// writer for the call.
	/// </summary>
	static string Capture(Action action)
	{
		TextWriter before = Console.Out;
		var text = new StringWriter();
		Console.SetOut(text);
		action();
		Console.SetOut(before);
		return text.ToString();
	}
}
