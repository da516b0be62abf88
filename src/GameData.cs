using UnityEngine;
using System.IO;

/// <summary>
/// The save data, loaded the first time it is used. It is kept in a text file as Name=value lines,
/// arrays as a row of 0 and 1 starting with card 0, so a save can be read and written by hand.
/// </summary>
public class GameData {
  private static GameData instance;

  // 1 = on
  public int EnableSound = 1;
  public int EnableBGM = 1;
  // Card 0 is unused.
  public bool[] HasCard = new bool[61];
  public bool[] IsNewCard = new bool[61];
  public int CntTweetGetCard;

  // Stars of each card, 1 to 3; 0 for the unused card 0.
  public static int[] CardRarityList = new int[] {
    0,
    1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
    1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
    1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
    2, 2, 2, 2, 2, 2, 2, 2, 2, 2,
    2, 2, 2, 2, 2, 2, 2, 2, 2, 2,
    3, 3, 3, 3, 3, 3, 3, 3, 3, 3,
  };

  public static GameData Instance {
    get {
      if (instance == null) {
        instance = new GameData();
        instance.LoadData();
      }
      return instance;
    }
  }

  private static string
  FilePath() {
    return Application.persistentDataPath + "/GameData.txt";
  }

  private void
  LoadData() {
    // No file means the defaults.
    if (!File.Exists(FilePath())) {
      return;
    }
    foreach (string line in File.ReadAllLines(FilePath())) {
      int eq = line.IndexOf('=');
      if (eq < 0) {
        continue;
      }
      string value = line.Substring(eq + 1);
      switch (line.Substring(0, eq)) {
      case "EnableSound": EnableSound = int.Parse(value); break;
      case "EnableBGM": EnableBGM = int.Parse(value); break;
      case "HasCard": ReadRow(value, HasCard); break;
      case "IsNewCard": ReadRow(value, IsNewCard); break;
      case "CntTweetGetCard": CntTweetGetCard = int.Parse(value); break;
      }
    }
  }

  private static void
  ReadRow(string row, bool[] flags) {
    for (int i = 0; i < flags.Length && i < row.Length; i++) {
      flags[i] = row[i] == '1';
    }
  }

  private static string
  WriteRow(bool[] flags) {
    char[] row = new char[flags.Length];
    for (int i = 0; i < flags.Length; i++) {
      row[i] = flags[i] ? '1' : '0';
    }
    return new string(row);
  }

  public void
  SaveData() {
    File.WriteAllLines(FilePath(), new string[] {
      "EnableSound=" + EnableSound,
      "EnableBGM=" + EnableBGM,
      "HasCard=" + WriteRow(HasCard),
      "IsNewCard=" + WriteRow(IsNewCard),
      "CntTweetGetCard=" + CntTweetGetCard,
    });
  }
}
