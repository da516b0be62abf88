/*
 * Runs one round of a stacking game through three modes driven by Update: a ten-frame fade-in
 * opening, play and game over. During play it spawns enemy prefabs on a randomized timer and
 * recomputes a level from the height Score and the stacked count; that level picks the enemy
 * prefab, the spawn interval and the character pool. It holds one character as a kinematic,
 * collider-less cursor until DropObject releases it into physics and appends it to the stack list
 * above the bench. Game over comes from CheckGame or from outside callers of SetGameOver; it
 * releases the stack into physics, reports the score, then waits before loading the result scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using GooglePlayGames;

public class GameController : MonoBehaviour {
  private enum EnumGameMode {
    Opening,
    Game,
    GameOver,
  };

  /// <summary>
  /// Height in meters; shown as whole meters plus centimeters and reported to the leaderboard as
  /// Score×100. This file only resets it.
  /// </summary>
  public static float Score;
  /// <summary>
  /// Number of dropped characters, excluding the bench, so always listGameObjects.Count-1 after a
  /// drop.
  /// </summary>
  public static int NumPeople;
  public static int NumSPeople;
  public static int NumMPeople;
  public static int NumLPeople;
  public static int CntSerifOMG;
  public static int CntSerifOhNo;
  public static int CntSerifYeah;
  public static int CntSerifGood;
  public static int CntSerifCool;
  public static int CntBeatEnemy;

  public Camera MainCamera;
  public GameObject PrefabBench;
  public GameObject PrefabGameOver;
  public Text textFPS;
  public GameObject objCaptureCamera;

  public Text textScoreHeight;
  public Text textScoreNumGuys;

  public GameObject objFade;

  private float EnemyInterval;

  private float DeltaTotal;

  /// <summary>
  /// Indexed by Level 0–3, so it needs at least four entries; each spawn waits a random 75–125% of
  /// the entry, e.g. 4 s gives 3–5 s.
  /// </summary>
  public float[] EnemyIntervalSec;

  private int FrameCount;

  private GameObject objCursor;
  /// <summary>
  /// Index 0 is the bench and later entries are dropped characters in drop order; CheckGame expects
  /// their y to never decrease along the list.
  /// </summary>
  private List<GameObject> listGameObjects;

  public AudioSource audioSource;
  private Dictionary<string, AudioClip> audioClips;

  public AudioSource audioBGM;

  private int Level;
  public int Level1Height;
  public int Level1NumPeople;
  public int Level2Height;
  public int Level2NumPeople;
  public int Level3Height;
  public int Level3NumPeople;

  /// <summary>
  /// Baseline count of stacked characters kept under physics; NowActivePeople raises it by one per
  /// IncActivePeople of accumulated Difficulty.
  /// </summary>
  public int NumActivePeople;
  public int IncActivePeople;
  public int NowActivePeople;
  public float Difficulty;

  private LineRenderer drawLine;

  private EnumGameMode GameMode;
  private int ModeTimer;

  private bool ScoreReported;

  private List<string> charalist;
  /// <summary>
  /// NumCharaLevels[i] is the cumulative count of prefabs with Rarity 0..i, so the first
  /// NumCharaLevels[Level] names of charalist form the pool for that level.
  /// </summary>
  private int[] NumCharaLevels;

  private void
  ListUpCharactors() {
    charalist = new List<string>();
    NumCharaLevels = new int[4];

    // Prefabs are grouped by Rarity 0 to 3 in that order; a prefab with any other Rarity is never
    // listed. Example: 5 of rarity 0 and 3 of rarity 1 give NumCharaLevels {5, 8, ...}.
    GameObject[] charaobjs = Resources.LoadAll<GameObject>("Prefab/Charactors");
    for (int i = 0; i < 4; i++) {
      foreach (GameObject chara in charaobjs) {
        CharaController cc = chara.GetComponent<CharaController>();
        if (cc.Rarity == i) {
          charalist.Add(chara.name);
        }
      }
      NumCharaLevels[i] = charalist.Count;
    }
  }

  private void
  CheckLevel() {
    // Checked from the top tier down, so the highest tier whose height or count threshold is met
    // wins; e.g. Score at or above Level2Height gives 2 even with few people.
    if (Score >= Level3Height || NumPeople >= Level3NumPeople) {
      Level = 3;
    } else
    if (Score >= Level2Height || NumPeople >= Level2NumPeople) {
      Level = 2;
    } else
    if (Score >= Level1Height || NumPeople >= Level1NumPeople) {
      Level = 1;
    } else {
      Level = 0;
    }
  }

  // Use this for initialization
  void
  Start () {
    // Presents every second vertical blank, e.g. 30 fps on a 60 Hz display; ModeTimer counts
    // frames, so its thresholds depend on this rate.
    QualitySettings.vSyncCount = 2;

    GameMode = EnumGameMode.Opening;
    ModeTimer = 0;

    // The LineRenderer needs at least ten positions, because DrawLine uses indexes 0–4 and
    // DrawLine2 uses 5–9.
    drawLine = GetComponent<LineRenderer> ();
    drawLine.SetColors(Color.red, Color.red);

    MenuController.RequestInterstitial();
  }

  public void
  DrawLine(Vector3 pos0, Vector3 pos1, Vector3 pos2, Vector3 pos3) {
    drawLine.SetPosition (0, pos0);
    drawLine.SetPosition (1, pos1);
    drawLine.SetPosition (2, pos2);
    drawLine.SetPosition (3, pos3);
    // Repeating pos0 at the fifth position closes the quad outline; DrawLine2 does the same with
    // its own five positions.
    drawLine.SetPosition (4, pos0);
  }

  public void
  DrawLine2(Vector3 pos0, Vector3 pos1, Vector3 pos2, Vector3 pos3) {
    drawLine.SetPosition (5, pos0);
    drawLine.SetPosition (6, pos1);
    drawLine.SetPosition (7, pos2);
    drawLine.SetPosition (8, pos3);
    drawLine.SetPosition (9, pos0);
  }

  private void
  InitGame() {
    Level = 0;

    // Runs once, from the first opening frame; ResetGame at the end builds the first stack.
    ListUpCharactors();

    // Load Audio
    audioClips = new Dictionary<string, AudioClip>();
    LoadSound("01_start");

    LoadSound("02_on01");
    LoadSound("03_enemy01");
    LoadSound("04_enemy02");
    LoadSound("05_enemy03");
    LoadSound("06_enemy04");
    LoadSound("07_enemy05");
    LoadSound("08_enemy06");
    LoadSound("09_enemy07");

    LoadSound("10_chara01_LonS_A");
    LoadSound("10_chara01_LonS_B");
    LoadSound("10_chara01_LonS_D");
    LoadSound("11_chara02_Unbrnc_A");
    LoadSound("11_chara02_Unbrnc_B");
    LoadSound("11_chara02_Unbrnc_D");
    LoadSound("12_chara03_PutM_A");
    LoadSound("12_chara03_PutM_B");
    LoadSound("12_chara03_PutM_C");
    LoadSound("13_chara04_CatchS_A");
    LoadSound("13_chara04_CatchS_B");
    LoadSound("13_chara04_CatchS_C");
    LoadSound("14_chara05_FallS");
    LoadSound("15_chara06_FallM");
    LoadSound("16_chara07_FallL");
    LoadSound("17_chara08_Special1_A");
    LoadSound("17_chara08_Special1_B");
    LoadSound("17_chara08_Special1_C");
    LoadSound("18_chara09_Special2_A");
    LoadSound("18_chara09_Special2_B");
    LoadSound("18_chara09_Special2_C");
    LoadSound("19_chara10_Special3_A");
    LoadSound("19_chara10_Special3_C");
    LoadSound("19_chara10_Special3_D");
    LoadSound("20_chara11_Hit_A");
    LoadSound("20_chara11_Hit_C");
    LoadSound("20_chara11_Hit_F");
    LoadSound("21_chara12_Sexy_A");
    LoadSound("21_chara12_Sexy_B");
    LoadSound("21_chara12_Sexy_D");
    LoadSound("21_chara12_Sexy_G");
    LoadSound("21_chara12_Sexy_H");

    LoadSound("30_balloon01");
    LoadSound("31_balloon02");
    LoadSound("32_balloon03");
    LoadSound("33_balloon04");
    LoadSound("34_balloon05");
    LoadSound("42_menu_Hi-Score");

    ResetGame();
  }

  private void
  LoadSound(String filename) {
    // The key drops everything up to the first underscore, e.g. "03_enemy01" becomes "enemy01" and
    // "42_menu_Hi-Score" becomes "menu_Hi-Score"; Dictionary.Add throws if two files produce the
    // same key.
    String key = filename.Substring(filename.IndexOf("_")+1);
    AudioClip clip = Resources.Load("Sounds/"+filename) as AudioClip;
    audioClips.Add(key, clip);
  }

  public void
  PlaySound(String key) {
    // Does nothing while sound is off; otherwise the indexer throws KeyNotFoundException for a key
    // that LoadSound never added.
    if (GameData.Instance.EnableSound != 0) {
      AudioClip clip = audioClips[key];
      audioSource.PlayOneShot(clip);
    }
  }

  public AudioClip
  GetAudioClip(String key) {
    return audioClips[key];
  }

  // Update is called once per frame
  void
  Update () {
    switch (GameMode) {
    case EnumGameMode.Opening:
      UpdateOpening();
      break;
    case EnumGameMode.Game:
      UpdateGame();
      break;
    case EnumGameMode.GameOver:
      UpdateGameOver();
      break;
    }
  }

  private void
  UpdateOpening() {
    int MAX = 10;

    if (ModeTimer < MAX) {
      if (ModeTimer == 0) {
        Handheld.StopActivityIndicator();

        InitGame();
      }
      ModeTimer++;

      // Alpha falls in tenths as ModeTimer goes 1 to 10, from 0.9 to 0; the frame after it reaches
      // 10 switches to Game mode.
      float f = (float)(MAX-ModeTimer)/MAX;

      // Fade
      objFade.GetComponent<Image>().color = new Color(0, 0, 0, f);
    } else {
      objFade.SetActive (false);
      PlaySound("start");

      // Start Game
      GameMode = EnumGameMode.Game;
      ModeTimer = 0;

      // Level is 0 here because InitGame has just reset it.
      EnemyInterval = UnityEngine.Random.Range(EnemyIntervalSec[Level]*0.75f, EnemyIntervalSec[Level]*1.25f);

      NextCursour();
    }
  }

  private void
  UpdateGame() {
    FrameCount++;
    // Starts the BGM once, on the 30th play frame, since FrameCount only grows until ResetGame.
    if (GameData.Instance.EnableBGM != 0 && FrameCount == 30) {
      audioBGM.Play();
    }

    DeltaTotal += Time.deltaTime;

    // Every 32 frames DeltaTotal holds their total time, so 32/DeltaTotal is the average rate,
    // e.g. 32 frames in 1.0667 s shows "30.0 fps".
    if ((FrameCount & 31) == 0) {
      float fps = 32 / DeltaTotal;
      textFPS.text = string.Format("{0:0.0} fps", fps);

      DeltaTotal = 0f;
    }

    // Timer
    EnemyInterval -= Time.deltaTime;
    if (EnemyInterval <= 0) {
      int EnemyLevel = Level;
      if (Level == 3) {
        // Integer Range excludes its upper bound, so level 3 spawns enemy03, enemy04 or enemy05;
        // levels 0–2 spawn enemy00 to enemy02.
        EnemyLevel = UnityEngine.Random.Range (3, 6);
      }
      String key = string.Format("enemy{0:00}", EnemyLevel);
      Instantiate(Resources.Load("Prefab/"+key), new Vector3(), new Quaternion());
      EnemyInterval = UnityEngine.Random.Range(EnemyIntervalSec[Level]*0.75f, EnemyIntervalSec[Level]*1.25f);
    }

    CheckGame();

    if (listGameObjects.Count > 0) {
      CharaController cc = GetLastObject().GetComponent<CharaController>();
      cc.DrawDebugRect2();
    }
  }

  private void
  CheckGame() {
    // E.g. Score 12.345 shows "12m34cm".
    textScoreHeight.text = string.Format("{0:00}m{1:00}cm", (int)Score, (int)(Score * 100f) % 100);
    textScoreNumGuys.text = NumPeople.ToString();

    // Check Game over
    float oldy = 0;
    foreach (GameObject go in listGameObjects) {
      // under the old object, game over
      if (go.transform.position.y < oldy) {
        SetGameOver();
        break;
      }
      oldy = go.transform.position.y;
    }
  }

  public void
  SetGameOver() {
    // Makes repeat calls no-ops after the first, since CheckGame and ground collisions can call
    // this on every frame.
    if (GameMode != EnumGameMode.Game) {
      return;
    }

    CameraController cc = MainCamera.GetComponent(typeof(CameraController)) as CameraController;

    // Capture camera
    objCaptureCamera.SetActive(true);
    // Targets the last stacked object, which is the bench when nothing has been dropped.
    objCaptureCamera.GetComponent<CaptureCamera>().SetTarget(listGameObjects[listGameObjects.Count-1]);
    cc.SetGameOverMode();

    // The banner grows with height, e.g. Score 30 gives scale 2, and stays at 1 below 15; it is
    // placed at the top edge of the camera view.
    float size = Mathf.Max(Score / 15f, 1f);
    GameObject obj = Instantiate(PrefabGameOver, new Vector3(0, MainCamera.transform.position.y + MainCamera.orthographicSize), new Quaternion()) as GameObject;
    obj.transform.localScale = new Vector3 (size, size, 1);

    GameMode = EnumGameMode.GameOver;
    ModeTimer = 0;

    // Holds UpdateGameOver until the leaderboard callback or the unauthenticated branch sets it.
    ScoreReported = false;

    // Remove cursor object
    if (objCursor != null) {
      Destroy(objCursor);
      objCursor = null;
    }

    // enable physics
    for (int i = 1; i < listGameObjects.Count; i++) {
      GameObject go = listGameObjects[i];
      Rigidbody2D rigidBody = go.GetComponent<Rigidbody2D>();
      rigidBody.isKinematic = false;
    }

    if (PlayGamesPlatform.Instance != null && PlayGamesPlatform.Instance.IsAuthenticated ()) {
      // Centimeters, truncated: 12.345 m reports 1234.
      long LeaderBoardScore = (long)(Score * 100f);
      Social.ReportScore(LeaderBoardScore, "LEADERBOARD_ID", (bool success) => {
        // handle success or failure
        ScoreReported = true;
      });
    } else {
      ScoreReported = true;
    }
  }

  private void
  UpdateGameOver() {
    ModeTimer++;

    if (ScoreReported) {
      // Leaves after 150 frames, or on a mouse release after 60; at 30 fps that is 5 s or 2 s.
      if (ModeTimer > 150 || (Input.GetMouseButtonUp(0) && ModeTimer > 60)) {
        ResultController.fromGame = true;
        Application.LoadLevel("Scene03Result");
      }
    }
  }

  public void
  RestartScene() {
    Application.LoadLevel(Application.loadedLevelName);
  }

  public void
  ReturnToMenu() {
    Application.LoadLevel("Scene01Title");
  }

  public void
  ResetGame() {
    // Clears the static counters, destroys the cursor and every stacked object including the old
    // bench, refits the camera, then places a new bench at index 0.
    Score = 0;
    NumPeople = 0;
    NumSPeople = 0;
    NumMPeople = 0;
    NumLPeople = 0;
    // reset serif counter
    CntSerifOMG = 0;
    CntSerifOhNo = 0;
    CntSerifYeah = 0;
    CntSerifGood = 0;
    CntSerifCool = 0;
    CntBeatEnemy = 0;
    Difficulty = 0;
    // Active limit returns to the baseline because Difficulty is now 0.
    NowActivePeople = NumActivePeople;


    // remove all
    if (objCursor != null) {
      Destroy(objCursor);
      objCursor = null;
    }
    if (listGameObjects != null) {
      foreach (GameObject go in listGameObjects) {
        Destroy(go);
      }
    }
    listGameObjects = new List<GameObject>();
    SetAspect();

    // Start
    GameObject obj = Instantiate(PrefabBench, new Vector3(0, 0.4f, 1), new Quaternion()) as GameObject;
    CharaController cc = obj.GetComponent<CharaController>();
    cc.Initialize(false, true);  // ready go
    listGameObjects.Add(obj);

    textScoreHeight.text = string.Format("{0:00}m{1:00}cm", (int)Score, (int)(Score * 100f) % 100);
    textScoreNumGuys.text = "0";

    // Camera
    CameraController cc2 = MainCamera.GetComponent(typeof(CameraController)) as CameraController;
    cc2.Reset();

    DeltaTotal = 0f;
    FrameCount = 0;
    textFPS.text = string.Empty;
  }

  /// 次のオブジェクトを準備する
  public void
  NextCursour() {
    // Only runs during play; the level is recomputed first so the new cursor may come from a
    // higher rarity pool.
    if (GameMode != EnumGameMode.Game) {
      return;
    }

    CheckLevel();

    // Remove Holing object
    if (objCursor != null) {
      Destroy(objCursor);
      objCursor = null;
    }

    // Add holding object
    int randint = UnityEngine.Random.Range(0, NumCharaLevels[Level]);
    UnityEngine.Object ResObj = Resources.Load("Prefab/Charactors/"+charalist[randint]);
    // Spawned at x=3 with colliders off and a sleeping kinematic body so it hangs without touching
    // anything until DropObject.
    objCursor = Instantiate(ResObj, new Vector3(3, 0, 0), new Quaternion()) as GameObject;
    CharaController cc = objCursor.GetComponent<CharaController>();
    cc.Initialize(true, false);

    BoxCollider2D boxCollider = objCursor.GetComponent<BoxCollider2D>();
    Rigidbody2D rigidBody = objCursor.GetComponent<Rigidbody2D>();
    PolygonCollider2D polyCollider = objCursor.GetComponent<PolygonCollider2D>();

    boxCollider.enabled = false;
    if (polyCollider != null) {
      polyCollider.enabled = false;
    }
    rigidBody.isKinematic = true;
    rigidBody.Sleep();
  }

  public void
  IncDifficulty(float val) {
    // Difficulty only accumulates once the stack exceeds the baseline active count.
    if (NumPeople > NumActivePeople) {
      Difficulty += val;
    }
  }

  /// 持っているオブジェクトを落とす
  public void
  DropObject(Vector3 pos) {
    // Needs a live cursor; only the collider type the character declares is re-enabled.
    CharaController cc = objCursor.GetComponent<CharaController>();
    if (cc.UsePolyCollider) {
      PolygonCollider2D polyCollider = objCursor.GetComponent<PolygonCollider2D>();
      polyCollider.enabled = true;
    } else {
      BoxCollider2D boxCollider = objCursor.GetComponent<BoxCollider2D>();
      boxCollider.enabled = true;
    }

    Rigidbody2D rigidBody = objCursor.GetComponent<Rigidbody2D>();
    rigidBody.isKinematic = false;
    rigidBody.WakeUp();

    // Each later object sits slightly further back in depth; with five objects already listed, Z
    // is -0.995.
    float Z = -1 + listGameObjects.Count / 1000.0f;
    objCursor.transform.position = new Vector3(objCursor.transform.position.x, objCursor.transform.position.y, Z);
    listGameObjects.Add(objCursor);

    // Update request
    NumPeople = listGameObjects.Count - 1;

    // active people
    if (NumPeople > NumActivePeople) {
      // The cast binds to Difficulty before integer division, and IncActivePeople must be nonzero:
      // baseline 10, Difficulty 7.9 and step 3 give 10 + 7/3 = 12.
      NowActivePeople = NumActivePeople + (int)Difficulty / IncActivePeople;
      // limit NumPeople < NowActivePeople
      if (NumPeople > NowActivePeople) {
        // Freezes the one object NowActivePeople places below the newest; with 13 people and a
        // limit of 12, index 1 becomes kinematic, leaving indexes 2–13 dynamic.
        GameObject go = listGameObjects[NumPeople - NowActivePeople];
        Rigidbody2D rigidBody2 = go.GetComponent<Rigidbody2D>();
        rigidBody2.isKinematic = true;
      }
    }

    // Sizes 0, 1 and 2 are tallied; any other size is not counted.
    switch(cc.CharaSize) {
    case 0: NumSPeople++; break;
    case 1: NumMPeople++; break;
    case 2: NumLPeople++; break;
    }

    // No cursor exists until NextCursour is called again.
    objCursor = null;
  }

  public BoxCollider2D
  GetLastCollider() {
    GameObject go = listGameObjects[listGameObjects.Count-1];
    return go.GetComponent<BoxCollider2D>();
  }

  public GameObject
  GetLastObject() {
    return listGameObjects[listGameObjects.Count-1];
  }

  public int
  GetNumObject() {
    // Excludes the bench at index 0.
    return listGameObjects.Count - 1;
  }

  public Vector3
  GetObjectPos(int idx) {
    return listGameObjects[idx].transform.position;
  }

  private void
  SetAspect() {
    float aspect = (float)Screen.width / Screen.height;
    // Keeps the visible width at 6.4 units: orthographicSize is half the height, so 1080×1920
    // (aspect 0.5625) gives about 5.69; the camera keeps this as its MinSize.
    float r = 6.4f / (2.0f * aspect);

    MainCamera.aspect = aspect;
    MainCamera.orthographicSize = r;

    CameraController cc = MainCamera.GetComponent(typeof(CameraController)) as CameraController;
    cc.MinSize = r;
  }

  // set Object break
  // calculate Camera position of GameOver
  public float
  GetGameOverCamX(float camy) {
    // Breaks each object above camy once, and returns the x of the highest object at or below
    // camy, or 0 if none lies above y 0.
    float maxy = 0;
    float maxx = 0;
    foreach (GameObject go in listGameObjects) {
      CharaController cc = go.GetComponent<CharaController>();

      // set break mode (above camera)
      if (go.transform.position.y > camy) {
        if (!cc.Broken) {
          cc.SetBreak();
        }
        continue;
      }

      // search maxy and camX
      if (go.transform.position.y > maxy) {
        maxy = go.transform.position.y;
        maxx = go.transform.position.x;
      }
    }
    return maxx;
  }

  // check newChara name is last?
  public bool
  IsNewChara(GameObject chara) {
    // Returns false if an object with the same name lies below chara, true otherwise, so only the
    // lowest copy of a name counts as new.
    foreach (GameObject go in listGameObjects) {
      if (go.transform.position.y < chara.transform.position.y &&
          go.name == chara.name)
        return false;
    }
    return true;
  }

}
