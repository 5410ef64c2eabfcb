/*
 * Runs the menus against BranoZoServer, a score server started in-process on a free loopback port,
 * and checks account creation, ranking, registration, restore and rank submission. StartServer
 * points Utils.BranoZoURL at the server, so a scene that asks before the server starts gets
 * failures, as the first test relies on. Request makes a blocking GET through the WWW stub.
 * RegisteredAccount creates an account, posts a score for it and registers it as pilot with
 * password secret, then returns the key.
 */
using UnityEngine;
using Xunit;
using static MenuTests;

/// <summary>Each test starts the stand-in score server on a free loopback port.</summary>
public class ScoreServiceTests {
  public ScoreServiceTests() {
    Reset();
  }

  static string StartServer() {
    Utils.BranoZoURL = ScoreClientTests.FreeAddress();
    new BranoZoServer(Utils.BranoZoURL);
    return Utils.BranoZoURL;
  }

  static string Request(string page) => new WWW(Utils.BranoZoURL + page).text;

  static string RegisteredAccount(int score) {
    var key = Request("create.php");
    Request("rank.php?accountuid=" + key + "&score=" + score + "&session=");
    Request("register.php?accountuid=" + key + "&username=pilot&password=secret");
    return key;
  }

  [Fact]
  public void MenuMakesAnAccountThenShowsTheRank() {
    Load("Start");
    Type("wait 1.5");
    // No server is running yet, so the rank request fails and the label shows the error text.
    Assert.Equal("Error.\nTry again later", Text("RankLabel"));

    StartServer();
    Type("click RefreshButton", "wait 1.5");
    Assert.Equal("Play Now\nto get ranked.", Text("RankLabel"));
    Assert.NotEqual("", PlayerPrefs.GetString("acctuid"));

    RegisteredAccount(80);
    PlayerPrefs.SetString("highscr", "50");
    Type("click RefreshButton", "wait 1.5");
    // The registered account's 80 beats the menu account's 50, which gives rank 2 of 2.
    Assert.Equal("Rank: 2\nOut of 2", Text("RankLabel"));
    Assert.Equal("Score: 50", Text("HighestScoreLabel"));
  }

  [Fact]
  public void RegisterButtonShowsOnlyForAnUnregisteredAccount() {
    StartServer();
    Load("Start");
    Type("wait 2.5", "click OptionsButton");
    Assert.NotNull(GameObject.Find("RegisterBenefits"));
    Assert.Null(GameObject.Find("RegisteredBonus"));
    Type("click optRegisterAccount");
    var key = PlayerPrefs.GetString("acctuid");
    Assert.True(Opened("https://accounts.example/register.php?accountuid=" + key));

    // The server answers "1" when registration succeeds.
    Assert.Equal("1", Request("register.php?accountuid=" + key + "&username=ace&password=pw"));
    PlayerPrefs.SetString("highscr", "10");
    Type("click opt_ShowMain", "click RefreshButton", "wait 2.5", "click OptionsButton");
    Assert.Null(GameObject.Find("optRegisterAccount"));
    Assert.Null(GameObject.Find("RegisterBenefits"));
    Assert.NotNull(GameObject.Find("RegisteredBonus"));
  }

  [Fact]
  public void RestoreNeedsTheRightPasswordAndKeepsTheAccount() {
    StartServer();
    var key = RegisteredAccount(300);
    Load("Start");
    // The 0.5-second wait gives the first submit time to finish before its result is checked.
    Type("click OptionsButton", "click RestoreAccountButton", "type Username pilot", "type Password wrong", "click SubmitButton", "wait 0.5");
    Assert.StartsWith("Failed to restore account.", Text("RestoreSubmitLabel"));

    // The second submit comes while the first is busy, and is ignored.
    Type("type Password secret", "click SubmitButton", "type Password wrong", "click SubmitButton", "wait 0.5");
    Assert.Equal("Account Restored!....\n" + key, Text("RestoreSubmitLabel"));
    Assert.Equal(key, PlayerPrefs.GetString("acctuid"));
    // Restoring brings back the server's score of 300 as highscr and stores "1" under isrgst.
    Assert.Equal("300", PlayerPrefs.GetString("highscr"));
    Assert.Equal("1", PlayerPrefs.GetString("isrgst"));
  }

  [Fact]
  public void SubmitMakesAnAccountAndShowsTheNewRankOnce() {
    StartServer();
    PlayerPrefs.SetString("highscr", "40");
    Load("End");
    Type("click Submit", "wait 0.5");
    Assert.Equal("New Rank: 1", Text("RankLabel"));
    Assert.NotEqual("", PlayerPrefs.GetString("acctuid"));

    Type("click Submit", "wait 0.5");
    // UILabel prints only when its text changes, so a single such line means the second submit
    // never set the label back to Connecting.
    Assert.Single(Engine.Printed.FindAll(line => line == "RankLabel: New Rank: Connecting..."));
  }
}
