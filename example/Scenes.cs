// The editor project's part: the scenes, the prefabs in Resources and placeholders for missing art.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
	// name, rarity, size, lover, landing voice; one of them stands on a polygon collider
	static readonly (string name, int rarity, int size, string lover, string voice)[] Charas = {
		("boy", 0, 0, "", ""),
		("clerk", 0, 1, "", ""),
		("wrestler", 0, 2, "", ""),
		("romeo", 1, 1, "juliet", ""),
		("juliet", 1, 0, "romeo", ""),
		("singer", 2, 1, "", "chara08_Special1_A"),
		("robot", 2, 2, "", ""),
		("king", 3, 1, "", "chara10_Special3_C"),
	};
	/// <summary>
	/// This character's box collider is switched off in favour of a polygon one.
	/// </summary>
	const string PolyChara = "robot";

	// Power, BaseSpeed, NumAttack, Angle of enemy00 to enemy05
	static readonly (float power, float speed, int attacks, float angle)[] Enemies = {
		(15, 1.5f, 1, 15), (20, 1.8f, 0, 20), (20, 2.0f, 2, 25),
		(25, 2.2f, 1, 30), (25, 2.4f, 0, 20), (30, 2.6f, 2, 35),
	};

	public static void Register()
	{
		// Missing art, sounds and texts are blank placeholders named after their path.
		Resources.Missing = (path, type) => {
			// Everything after the last slash: "Sounds/bgm_game" gives "bgm_game"; a path without
			// a slash is kept whole.
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (path.StartsWith("Sounds/")) {
				return new AudioClip { name = name };
			}
			if (path.StartsWith("Text/")) {
				return new TextAsset(name) { name = name };
			}
			// Other folders get no placeholder.
			return path.StartsWith("Textures/") ? Art(name) : null;
		};
		Prefabs();
		Engine.Scenes["Scene02Game"] = Game;
		Engine.Scenes["Collection"] = Collection;
		Engine.Scenes["Collection2"] = Collection2;
		Engine.Scenes["Option"] = Option;
	}

	static Sprite Art(string name) => new Sprite { name = name, texture = new Texture2D(64, 64) };

	static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
	{
		var go = new GameObject(name);
		// The parent is set without keeping the world position, and x and y are then applied as a
		// world position.
		go.transform.SetParent(parent?.transform, false);
		go.transform.position = new Vector3(x, y);
		return go;
	}

	static SpriteRenderer Sprite(GameObject go, string art)
	{
		SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
		sr.sprite = art == null ? null : Art(art);
		return sr;
	}

	static Text Label(string name, GameObject parent) => Obj(name, parent).AddComponent<Text>();

	static Image Picture(string name, GameObject parent, string art = null)
	{
		Image img = Obj(name, parent).AddComponent<Image>();
		img.sprite = art == null ? null : Art(art);
		return img;
	}

	static Button Button(string name, GameObject parent, UnityAction action)
	{
		// The picture's art is named after the button, and Program's click command finds the
		// button by this name.
		Button button = Picture(name, parent, name).gameObject.AddComponent<Button>();
		button.onClick.AddListener(action);
		return button;
	}

	static BoxCollider2D Box(GameObject go, float w, float h)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w, h);
		return box;
	}

	static AudioSource Speaker(GameObject go, string sound)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = sound == null ? null : Resources.Load<AudioClip>("Sounds/" + sound);
		return source;
	}

	static void Prefabs()
	{
		GameObject bench = Obj("bench01");
		bench.AddComponent<CharaController>().CharaSize = -1;
		Sprite(bench, "bench01");
		Box(bench, 3, 0.8f);
		// Kinematic, so the physics step never moves it.
		bench.AddComponent<Rigidbody2D>().isKinematic = true;
		Resources.Add("bench01", bench);

		foreach (var c in Charas) {
			GameObject go = Obj(c.name);
			CharaController cc = go.AddComponent<CharaController>();
			cc.CharaSize = c.size;
			cc.Rarity = c.rarity;
			cc.Lover00 = c.lover;
			cc.PutSEName = c.voice;
			Sprite(go, null);
			// The box side grows with size: 0.8, 1.2 and 1.6 for sizes 0, 1 and 2.
			float h = 0.8f + 0.4f * c.size;
			Box(go, h, h);
			go.AddComponent<Rigidbody2D>();
			if (c.name == PolyChara) {
				// Only enabled colliders take part in physics, so the polygon alone counts. Its
				// bounds run from -0.8 to 0.8 on both axes, the same 1.6 square as a size-2 box.
				go.GetComponent<BoxCollider2D>().enabled = false;
				go.AddComponent<PolygonCollider2D>().points = new[] {
					new Vector2(-0.8f, -0.8f), new Vector2(0.8f, -0.8f), new Vector2(0.5f, 0.8f), new Vector2(-0.5f, 0.8f),
				};
			}
			Resources.Add("Prefab/Charactors/" + c.name, go);
			// Two sprites per character go under the path of its rarity, so characters of equal
			// rarity share one path.
			Resources.Add("Textures/character_" + c.rarity, Art(c.name));
			Resources.Add("Textures/character_" + c.rarity, Art(c.name + "2"));
		}

		for (int i = 0; i < 2; i++) {
			GameObject chute = Obj("Parachute0" + i);
			Sprite(chute, "parachute0" + i);
			Resources.Add("Prefab/Parachute0" + i, chute);
		}
		for (int i = 0; i < 4; i++) {
			GameObject effect = Obj("Effect0" + i);
			Sprite(effect, null);
			EffectCtrl ctrl = effect.AddComponent<EffectCtrl>();
			ctrl.nameSprite = "effect0" + i;
			ctrl.Life = 1.5f;
			Resources.Add("Prefab/Effect0" + i, effect);
			Resources.Add("Textures/effect", Art(ctrl.nameSprite + "_1"));
			Resources.Add("Textures/effect", Art(ctrl.nameSprite + "_2"));
		}
		GameObject balloon = Obj("Fukidashi00");
		Sprite(balloon, null);
		balloon.AddComponent<BaloonController>().Life = 1.5f;
		Resources.Add("Prefab/Fukidashi00", balloon);
		for (int i = 1; i <= 5; i++) {
			Resources.Add("Textures/baloon", Art("balloon0" + i));
			Resources.Add("Textures/baloon", Art("balloon0" + i + "_2"));
		}

		for (int i = 0; i < Enemies.Length; i++) {
			GameObject go = Obj("enemy0" + i);
			Sprite(go, null);
			// No gravity, so the physics step does not pull enemies down.
			go.AddComponent<Rigidbody2D>().gravityScale = 0;
			Box(go, 0.8f, 0.8f);
			// Prefabs count from 0, but sounds count from 1 and their prefix starts at 03: enemy00
			// gets "03_enemy01" and enemy05 gets "08_enemy06".
			Speaker(go, string.Format("{0:00}_enemy0{1}", 3 + i, 1 + i));
			EnemyController ec = go.AddComponent<EnemyController>();
			ec.nameSprite00 = go.name + "_1";
			ec.nameSprite01 = go.name + "_2";
			ec.nameSpriteDeath = go.name + "_death";
			(ec.Power, ec.BaseSpeed, ec.NumAttack, ec.Angle) = Enemies[i];
			Resources.Add("Prefab/" + go.name, go);
			// Three sprites per enemy, such as enemy00_1, enemy00_2 and enemy00_death.
			foreach (string art in new[] { ec.nameSprite00, ec.nameSprite01, ec.nameSpriteDeath }) {
				Resources.Add("Textures/enemy", Art(art));
			}
		}

		GameObject sign = Obj("GameOver");
		Sprite(sign, "gameover");
		sign.AddComponent<Rigidbody2D>();
		Box(sign, 4, 1);
		sign.AddComponent<ObjController>();
		Resources.Add("Prefab/GameOver", sign);

		GameObject card = Obj("GetCard");
		CardController cardCtrl = card.AddComponent<CardController>();
		GameObject panel = Obj("Panel", card);
		// The panel and its parts are children of the card, so Instantiate points a copy's fields
		// at the copy's own children.
		cardCtrl.panelParent = panel;
		cardCtrl.imgCard = Picture("ImageCard", panel);
		cardCtrl.textCardIndex = Label("TextCardIndex", panel);
		cardCtrl.textCardTitle = Label("TextCardTitle", panel);
		cardCtrl.textCardDesc = Label("TextCardDesc", panel);
		cardCtrl.imgNew = Picture("ImageNew", panel, "new");
		cardCtrl.imgStar0 = Picture("Star0", panel, "star");
		cardCtrl.imgStar1 = Picture("Star1", panel, "star");
		cardCtrl.imgStar2 = Picture("Star2", panel, "star");
		Button("ButtonClose", panel, cardCtrl.Close);
		cardCtrl.btnSns = Button("ButtonSns", panel, cardCtrl.Sns);
		Resources.Add("Prefab/GetCard", card);

		GameObject mark = Obj("NewMark");
		Sprite(mark, "new_mark");
		Resources.Add("Prefab/NewMark", mark);
	}

	static Camera MainCamera(float y, float size)
	{
		Camera cam = Obj("Main Camera").AddComponent<Camera>();
		cam.transform.position = new Vector3(0, y, -10);
		cam.orthographicSize = size;
		return cam;
	}

	static GameObject UICanvas()
	{
		GameObject canvas = Obj("Canvas");
		canvas.AddComponent<Canvas>();
		return canvas;
	}

	// The menu's tap sound and its music.
	static void Menu()
	{
		GameObject go = Obj("MenuController");
		MenuController menu = go.AddComponent<MenuController>();
		menu.audioTap = Speaker(go, "menu_tap");
		menu.audioBGM = Speaker(go, "bgm_menu");
	}

	static void Game()
	{
		// Size 5 shows ten units of height, from y 0.68 to 10.68, so the ground's top at 0 lies
		// just below the view.
		Camera cam = MainCamera(5.68f, 5);
		cam.gameObject.AddComponent<CameraController>();

		GameObject canvas = UICanvas();
		Text fps = Label("TextFPS", canvas);
		Text height = Label("TextScoreHeight", canvas);
		Text guys = Label("TextScoreNumGuys", canvas);
		Label("TextDebug", canvas);
		Image fade = Picture("Fade", canvas);
		// The fade starts opaque black.
		fade.color = new Color(0, 0, 0, 1);

		GameObject capture = Obj("CaptureCamera");
		capture.AddComponent<Camera>();
		CaptureCamera cc = capture.AddComponent<CaptureCamera>();
		cc.CaptureWidth = 320;
		cc.CaptureHeight = 480;
		// The capture camera starts switched off.
		capture.SetActive(false);

		GameObject go = Obj("GameController");
		go.AddComponent<LineRenderer>().positionCount = 10;
		GameController gc = go.AddComponent<GameController>();
		gc.audioSource = Speaker(go, null);
		gc.audioBGM = Speaker(go, "bgm_game");
		gc.MainCamera = cam;
		gc.PrefabBench = Resources.Load<GameObject>("bench01");
		gc.PrefabGameOver = Resources.Load<GameObject>("Prefab/GameOver");
		gc.textFPS = fps;
		gc.objCaptureCamera = capture;
		gc.textScoreHeight = height;
		gc.textScoreNumGuys = guys;
		gc.objFade = fade.gameObject;
		gc.EnemyIntervalSec = new float[] { 8, 6, 5, 4 };
		gc.Level1Height = 3;
		gc.Level1NumPeople = 3;
		gc.Level2Height = 5;
		gc.Level2NumPeople = 5;
		gc.Level3Height = 8;
		gc.Level3NumPeople = 8;
		gc.NumActivePeople = 4;
		gc.IncActivePeople = 2;
		Button("ButtonRestart", canvas, gc.RestartScene);
		Button("ButtonMenu", canvas, gc.ReturnToMenu);

		// A 20 by 1 box centred at -0.5 puts the ground's top at y 0.
		GameObject ground = Obj("Ground", null, 0, -0.5f);
		Box(ground, 20, 1);
		ground.AddComponent<GameGround>();

		GameObject slot = Obj("CursorSlot");
		Sprite(slot, "cursor");
		Box(slot, 1.5f, 1.5f);
		slot.AddComponent<CursorController>();
	}

	static void Collection()
	{
		MainCamera(0, 5);
		GameObject canvas = UICanvas();
		GameObject scroll = Obj("ScrollPanel", canvas);
		for (int i = 1; i <= 60; i++) {
			// Card01 to Card60, with buttons that have no listener here.
			Picture(string.Format("Card{0:00}", i), scroll).gameObject.AddComponent<Button>();
		}
		CollectionController ctrl = Obj("CollectionController").AddComponent<CollectionController>();
		ctrl.prefabGetCard = Resources.Load<GameObject>("Prefab/GetCard");
		ctrl.UICanvas = canvas;
		ctrl.panelScroll = scroll;
	}

	static void Collection2()
	{
		Camera cam = MainCamera(0, 6.4f);
		GameObject canvas = UICanvas();
		// Card 0 at the top; 1 to 60 in ten columns and six rows, 3 units apart.
		for (int i = 0; i <= 60; i++) {
			// Card 1 lands at (-13.5, 7.5), card 10 at (13.5, 7.5), card 11 at (-13.5, 4.5) and
			// card 60 at (13.5, -7.5).
			float x = i == 0 ? 0 : -13.5f + 3 * ((i - 1) % 10);
			float y = i == 0 ? 9 : 7.5f - 3 * ((i - 1) / 10);
			Sprite(Obj(string.Format("Collection_{0:00}", i), null, x, y), string.Format("library_thumb{0:00}", i));
		}
		Collection2Controller ctrl = Obj("Collection2Controller").AddComponent<Collection2Controller>();
		ctrl.MainCamera = cam;
		ctrl.UICanvas = canvas;
		ctrl.prefabGetCard = Resources.Load<GameObject>("Prefab/GetCard");
		ctrl.prefabNewMark = Resources.Load<GameObject>("Prefab/NewMark");
		ctrl.textCollection = Label("TextCollection", canvas);
		Menu();
	}

	static void Option()
	{
		MainCamera(0, 5);
		GameObject canvas = UICanvas();
		OptionController ctrl = Obj("OptionController").AddComponent<OptionController>();
		// The on and off buttons of a pair call the same toggle.
		ctrl.btnSoundOn = Button("ButtonSoundOn", canvas, ctrl.ToggleSound).gameObject;
		ctrl.btnSoundOff = Button("ButtonSoundOff", canvas, ctrl.ToggleSound).gameObject;
		ctrl.btnBGMOn = Button("ButtonBGMOn", canvas, ctrl.ToggleBGM).gameObject;
		ctrl.btnBGMOff = Button("ButtonBGMOff", canvas, ctrl.ToggleBGM).gameObject;
		ctrl.btnLogout = Button("ButtonLogout", canvas, ctrl.Logout).gameObject;
		Menu();
	}
}
