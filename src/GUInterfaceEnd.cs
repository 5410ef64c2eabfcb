/*
 * Runs the end-of-game screen. Start takes the run's score from a TotalScore object, raises the
 * stored best score in PlayerPrefs when needed, shows the score, applies the sound settings and
 * shows only the selected ship model. Submit starts a coroutine chain: UpdateWithBranoZo first
 * creates an account if no "acctuid" key is stored, then SubmitHighscore sends the stored best
 * score and session length to BranoZoHighScores and shows the returned rank. The share methods and
 * SubmitHighscore all depend on that stored account key.
 */
using UnityEngine;
using System.Collections;

public class GUInterfaceEnd : MonoBehaviour {
  public GUISkin mySkin;
  public UILabel ScoreLabel;
  public UILabel RankLabel;

  private int _finalScore;
  /// <summary>
  /// Set by the first Submit and never cleared, so later clicks do nothing until the scene is
  /// loaded again.
  /// </summary>
  private bool _submitted;
  BranoZoHighScores _branozoCom;

  public Transform ship07;
  public Transform ship11;
  public Transform ship15;
  
  void Start() {
    // The TotalScore object is destroyed after its count is read, so a later lookup returns null
    // and the score falls back to 0.
    if (GameObject.Find("TotalScore") != null) {
      _finalScore = GameObject.Find("TotalScore").GetComponent<TotalScore>().TotalScoreCount;
      Destroy(GameObject.Find("TotalScore"));
    } else {
      _finalScore = 0;
    }

    _branozoCom = new BranoZoHighScores();
    _submitted   = false;

    // The best score is stored as a string and is replaced when it is missing or lower than this
    // run. For example, a stored "120" with a final score of 150 becomes "150", while a final
    // score of 90 keeps "120".
    string highscore = PlayerPrefs.GetString("highscr");
    if (string.IsNullOrEmpty(highscore)) {
      highscore = _finalScore.ToString();
    } else if (_finalScore > int.Parse(highscore)) {
      highscore = _finalScore.ToString();
    }

    if (!string.IsNullOrEmpty(highscore)) {
      PlayerPrefs.SetString("highscr", highscore);
      PlayerPrefs.Save();
    }

    ScoreLabel.text = "Final Score:\n" + _finalScore.ToString();
    SetSoundOptions();

    // A missing key falls back to Ship_07. Any name that matches no case leaves all three models
    // hidden.
    string ship = PlayerPrefs.GetString(Utils.SelectedShip, "Ship_07");
    ship07.gameObject.SetActive(false);
    ship11.gameObject.SetActive(false);
    ship15.gameObject.SetActive(false);
    
    switch(ship) {
      case "Ship_07":
        ship07.gameObject.SetActive(true);
        break;
      case "Ship_11":
        ship11.gameObject.SetActive(true);
        break;
      case "Ship_15":
        ship15.gameObject.SetActive(true);
        break;
    }
    
    if ((Application.platform == RuntimePlatform.Android) && !Social.localUser.authenticated) {
        Social.localUser.Authenticate(ConfirmAuthenticated);
    }
  }
  
  void ConfirmAuthenticated(bool success) {
        if (success) {
        }
    }

  private void SetSoundOptions() {
    AudioListener soundSource = GetComponent<AudioListener>();
    AudioSource musicSource   = GetComponent<AudioSource>();

    // Only the exact string "False" disables music or sound. A missing key defaults to "True", and
    // any other value enables the source.
    string SoundEnabled = PlayerPrefs.GetString("enbsnd", "True");
    string MusicEnabled = PlayerPrefs.GetString("endmsc", "True");

    if (MusicEnabled == "False") {
      musicSource.enabled = false;
    } else {
      musicSource.enabled = true;
    }

    if (SoundEnabled == "False") {
      soundSource.enabled = false;
    } else {
      soundSource.enabled = true;
    }
  }

  public void Submit () {
    if (!_submitted) {
      RankLabel.text = "New Rank: Connecting...";
      _submitted = true;

      StartCoroutine(UpdateWithBranoZo());
    }
  }

  /// <summary>
  /// The account is created only when no key is stored. If CreateAccount leaves AccountKey null,
  /// nothing is saved or submitted and the rank label stays at "Connecting...".
  /// </summary>
  IEnumerator UpdateWithBranoZo() {
    if (PlayerPrefs.HasKey("acctuid")) {
      yield return StartCoroutine(SubmitHighscore());
    } else {
      yield return StartCoroutine(_branozoCom.CreateAccount());

      if (_branozoCom.AccountKey != null) {
        PlayerPrefs.SetString("acctuid", _branozoCom.AccountKey);
        PlayerPrefs.Save();

        yield return StartCoroutine(SubmitHighscore());
      }
    }
  }
  
  public void ReportScore(string score) {
        if ((Application.platform != RuntimePlatform.Android) && !Social.localUser.authenticated) {
            return;
        }
        int myScore = 0;
        if (int.TryParse(score, out myScore)) {
            Social.ReportScore(myScore, "0001", this.ConfirmScoreReported);
        }
    }
  void ConfirmScoreReported (bool success) {
    }
  
  /// <summary>
  /// The stored best score is sent, not necessarily this run's score. With no stored score, nothing
  /// is sent and the label is left unchanged.
  /// </summary>
  IEnumerator SubmitHighscore() {
    string accountKey    = PlayerPrefs.GetString("acctuid");
    string highscore     = PlayerPrefs.GetString("highscr");
    string sessionLength = PlayerPrefs.GetString("longsts");

    if (!string.IsNullOrEmpty(highscore)) {
      yield return StartCoroutine(_branozoCom.GetCurrentRank(accountKey, highscore, sessionLength));

      if (_branozoCom.IsRanked()) {
        RankLabel.text = "New Rank: " + _branozoCom.LastKnownRank;
        ReportScore(_branozoCom.HighestScore);
      } else {
        RankLabel.text = "New Rank:  Not Ranked";
      }
    }
  }

  public void PostToFacebook() {
    // "nothing" is the default for a missing key, so sharing is skipped until an account key has
    // been stored.
    string accountKey = PlayerPrefs.GetString("acctuid", "nothing");
    if (accountKey == "nothing")
      return;

    string url = Utils.facebook_ViewHighScores + accountKey;

    Application.OpenURL("http://www.facebook.com/share.php?u=" + url);
  }

  public void PostToTwitter() {
    string accountKey = PlayerPrefs.GetString("acctuid", "nothing");
    if (accountKey == "nothing")
      return;

    string url = Utils.twitter_ViewHighScores + accountKey;

    Application.OpenURL("http://twitter.com/home?status=Checkout my high score on Galactic Run! " + url);
  }

  public void Restart() {
    Application.LoadLevel("Start");
  }
}
