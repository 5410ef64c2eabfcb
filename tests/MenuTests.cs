/*
 * Menu tests, plus the shared helpers that the other test classes import with using static. Reset
 * clears PlayerPrefs and the host's kept objects and printed lines, turns trial mode on, points
 * the score service at a loopback port with no listener, and registers the scenes again, so every
 * test starts alike. Load loads a scene and runs one frame, and Type passes each command to
 * Program.Run in order. The assertions read label text, PlayerPrefs keys and the lines the stubs
 * print.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Each test loads a scene from the host's builders and types commands as a player would.</summary>
public class MenuTests {
  public MenuTests() {
    Reset();
  }

  public static void Reset() {
    PlayerPrefs.DeleteAll();
    Utils.TimeTrialMode = true;
    // With no listener on this port, every score request fails unless a test starts a server at
    // the address.
    Utils.BranoZoURL    = ScoreClientTests.FreeAddress();
    Engine.Kept.Clear();
    Engine.Printed.Clear();
    Scenes.Register();
  }

  public static void Load(string scene) {
    Engine.Load(scene);
    Engine.Frame();
  }

  public static void Type(params string[] commands) {
    foreach (var command in commands) Program.Run(command);
  }

  public static string Text(string name) => GameObject.Find(name).GetComponent<UILabel>().text;
  /// <summary>
  /// This works because the OpenURL stub prints "open " followed by the address instead of opening
  /// it.
  /// </summary>
  public static bool Opened(string url) => Engine.Printed.Contains("open " + url);

  [Fact]
  public void OptionsAreSavedAndApplied() {
    Load("Start");
    Type("click OptionsButton", "click EnableSFX", "click EnableMusic");
    var camera = GameObject.Find("Main Camera");
    // Unchecking the boxes stores "False" under enbsnd and endmsc, and the camera's listener and
    // source are switched off to match.
    Assert.Equal("False", PlayerPrefs.GetString("enbsnd"));
    Assert.Equal("False", PlayerPrefs.GetString("endmsc"));
    Assert.False(camera.GetComponent<AudioListener>().enabled);
    Assert.False(camera.GetComponent<AudioSource>().enabled);
    Type("click EnableSFX", "click opt_ShowMain");
    Assert.True(camera.GetComponent<AudioListener>().enabled);
    Assert.NotNull(GameObject.Find("MainPanel"));
    Assert.Null(GameObject.Find("OptionsPanel"));
  }

  [Fact]
  public void ShipAndPilotAreChosenOutsideTheTrial() {
    Load("Start");
    Type("click CreateCharacter");
    // In trial mode CreateCharacter opens no ship panel, so the test then turns trial mode off and
    // loads the scene again.
    Assert.Null(GameObject.Find("ChooseShipPanel(Clone)"));

    Utils.TimeTrialMode = false;
    Load("Start");
    Type("click CreateCharacter", "click Ship_11");
    Assert.Equal("Ship_11", PlayerPrefs.GetString(Utils.SelectedShip));
    Assert.Equal("Health 5%  Speed 25%  Energy 10%  Barrage 5%  ", Text(Utils.ShipStatsLabelName));
    Type("click ContinueSC", "click Scout", "click ContinueCC");
    var menu = GameObject.Find("UI2DAnchor").GetComponent<MainMenuEventReceiver>();
    Assert.Equal("Ship_11", menu.ShipSprite.sprite.name);
    Assert.Equal("Scout", menu.PilotSprite.sprite.name);
    Assert.Null(GameObject.Find("ChoosePilotPanel(Clone)"));

    Type("click CreateCharacter");
    // Reopening the panel checks the kept ship through the group's UISavedOption, and the radio
    // group leaves the other ships unchecked.
    Assert.True(GameObject.Find("Ship_11").GetComponent<UICheckbox>().isChecked);
    Assert.False(GameObject.Find("Ship_07").GetComponent<UICheckbox>().isChecked);
    Type("click BackBtnSC");
    Assert.Null(GameObject.Find("ChooseShipPanel(Clone)"));
  }

  [Fact]
  public void TrialUpgradePanelOpensPurchasePageOrHides() {
    Load("Start");
    Type("click UpgradeNowButton", "click NoThanksUpgrade");
    Assert.True(Opened(Utils.PurchaseURL));
    Assert.False(GameObject.Find("UpgradePanel").GetComponent<UIPanel>().enabled);
  }

  [Fact]
  public void LeaderboardAndFeedbackOpenTheirPages() {
    Load("Start");
    Type("click ViewLeaderboard", "click FeedbackButton");
    Assert.True(Opened(Utils.HighScoreURL));
    Assert.True(Opened("mailto:support@studio.example"));
  }

  [Fact]
  public void MenuCameraOrbitsItsTarget() {
    Load("Start");
    var camera = GameObject.Find("Main Camera").transform;
    var target = new Vector3(0, 0, 10);
    var before = camera.position;
    Type("wait 2");
    Assert.True((camera.position - before).magnitude > 1);
    // Over 2 seconds the camera moves more than 1 unit while its distance to (0, 0, 10) stays the
    // same to 3 decimal places, which is what an orbit does.
    Assert.Equal((before - target).magnitude, (camera.position - target).magnitude, 3);
  }

  [Fact]
  public void BeginShowsTheLoaderThenTheGame() {
    Load("Start");
    Type("click BeginButton");
    Assert.Equal("Loader", Engine.Scene);
    // The loader stays up for at least 2.5 seconds and hands over to Game by 3.5 seconds.
    Type("wait 2.5");
    Assert.Equal("Loader", Engine.Scene);
    Type("wait 1");
    Assert.Equal("Game", Engine.Scene);
  }

  static void EndWithScore(int score) {
    var total = new GameObject("TotalScore").AddComponent<TotalScore>();
    total.TotalScoreCount = score;
    // DontDestroyOnLoad keeps TotalScore alive through the End scene load, so the scene can find
    // the score set here.
    Object.DontDestroyOnLoad(total.gameObject);
    Load("End");
  }

  [Fact]
  public void GameOverKeepsTheBestScoreAndShowsTheChosenShip() {
    PlayerPrefs.SetString("highscr", "100");
    PlayerPrefs.SetString(Utils.SelectedShip, "Ship_11");
    PlayerPrefs.SetString("endmsc", "False");
    EndWithScore(120);
    Assert.False(Camera.main.GetComponent<AudioSource>().enabled);
    Assert.Equal("Final Score:\n120", Text("ScoreLabel"));
    Assert.Equal("120", PlayerPrefs.GetString("highscr"));
    // Of the three ship models, only the chosen Ship_11 is present.
    Assert.Equal(new[] { "Ship_11" }, new[] { "Ship_07", "Ship_11", "Ship_15" }.Where(ship => GameObject.Find(ship) != null));

    Type("click Restart");
    EndWithScore(95);
    Assert.Equal("Final Score:\n95", Text("ScoreLabel"));
    // 95 is below the kept 120, so the best score stays at 120.
    Assert.Equal("120", PlayerPrefs.GetString("highscr"));
  }

  [Fact]
  public void SharePagesNeedAnAccount() {
    EndWithScore(10);
    Type("click PostToFacebook", "click PostToTwitter");
    // With no acctuid kept, neither share button opens a page.
    Assert.DoesNotContain(Engine.Printed, line => line.StartsWith("open"));

    PlayerPrefs.SetString("acctuid", "abc");
    Type("click PostToFacebook", "click PostToTwitter");
    Assert.True(Opened("http://www.facebook.com/share.php?u=" + Utils.facebook_ViewHighScores + "abc"));
    // The Twitter status must end with a space, the high-score address and the account key.
    Assert.Contains(Engine.Printed, line => line.StartsWith("open http://twitter.com/home?status=") && line.EndsWith(" " + Utils.twitter_ViewHighScores + "abc"));
  }

  [Fact]
  public void RestartGoesBackToTheMenu() {
    EndWithScore(0);
    Type("click Restart");
    Assert.Equal("Start", Engine.Scene);
  }
}
