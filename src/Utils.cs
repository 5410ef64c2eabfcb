using System.Collections.Generic;

/// <summary>
/// Names and settings shared by the scripts: PlayerPrefs keys, object names, web pages, the score
/// service address and the bonuses of each ship and pilot.
/// </summary>
public static class Utils {
  public const string SelectedShip  = "selship";
  public const string SelectedPilot = "selpilot";
  public const string General       = "General";

  // Names of the stats labels in the select panels.
  public const string ShipStatsLabelName  = "ShipStats";
  public const string PilotStatsLabelName = "PilotStats";

  public const string PurchaseURL             = "https://accounts.example/purchase.php";
  public const string HighScoreURL            = "https://accounts.example/highscores.php";
  // The account key is appended to these two.
  public const string facebook_ViewHighScores = "https://accounts.example/highscores.php?accountuid=";
  public const string twitter_ViewHighScores  = "https://accounts.example/highscores.php?accountuid=";

  // This is the trial edition: the pilot can't be changed and the upgrade panel shows.
  public static bool TimeTrialMode = true;

  // The score service, on this machine.
  public static string BranoZoURL = "http://localhost:8085/";

  public static readonly Dictionary<string, AttributBonus> AttributBonusesByName = new Dictionary<string, AttributBonus> {
    { "Ship_07",   new AttributBonus(0.10f, 0.10f, 0.10f, 0.10f) },
    { "Ship_11",   new AttributBonus(0.05f, 0.25f, 0.10f, 0.05f) },
    { "Ship_15",   new AttributBonus(0.25f, 0.05f, 0.05f, 0.20f) },
    { General,     new AttributBonus(0.10f, 0.00f, 0.10f, 0.15f) },
    { "Commander", new AttributBonus(0.15f, 0.10f, 0.05f, 0.05f) },
    { "Scout",     new AttributBonus(0.00f, 0.20f, 0.15f, 0.00f) },
  };
}

/// <summary>
/// Bonuses as fractions: 0.25 is 25%.
/// </summary>
public class AttributBonus {
  public float Health;
  public float Speed;
  public float Energy;
  public float Barrage;

  public AttributBonus(float health, float speed, float energy, float barrage) {
    Health  = health;
    Speed   = speed;
    Energy  = energy;
    Barrage = barrage;
  }
}
