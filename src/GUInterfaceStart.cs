/*
 * Runs the main menu. Start sets the rank label to "Connecting...", launches UpdateWithBranoZo,
 * shows the locally stored best score and applies the sound settings. After a one-second wait,
 * UpdateWithBranoZo either fetches the rank for the stored account and score or creates a new
 * account. After another second it asks EventReceiver to refresh the register button.
 * RestoreAccount sets isSubmittingRestore and runs a coroutine that copies the server's account
 * key, best score and registration flag into PlayerPrefs, clears the flag, then reruns
 * UpdateWithBranoZo.
 */
using UnityEngine;
using System.Collections;

public class GUInterfaceStart : MonoBehaviour {
  public Transform LookAtTarget;
  public GameObject MainScreen;
  public GameObject OptionsScreen;

  public UILabel RankLabel;
  public UILabel HighestScoreLabel;
  public UILabel RestoreSubmitLabel;

  BranoZoHighScores _branozoCom;
  public MainMenuEventReceiver EventReceiver;

  /// <summary>
  /// True from the RestoreAccount call until the restore coroutine finishes, whether the restore
  /// succeeded or failed. Read through IsSubmittingRestore.
  /// </summary>
  private bool isSubmittingRestore;
  public void Start() {
    isSubmittingRestore = false;
    RankLabel.text = "Connecting...";
    _branozoCom = new BranoZoHighScores();
    StartCoroutine(UpdateWithBranoZo());

    string highscore = PlayerPrefs.GetString("highscr");
    HighestScoreLabel.text = "Score: " + (string.IsNullOrEmpty(highscore) ? "None" : highscore);

    SetSoundOptions();
    if ((Application.platform == RuntimePlatform.Android) && !Social.localUser.authenticated) {
        Social.localUser.Authenticate(ConfirmAuthenticated);
    }
  }
  
  void ConfirmAuthenticated(bool success) {
        if (success) {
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
  
  IEnumerator RestoreAccountWithBranozo(string username, string password) {
    RestoreSubmitLabel.text = "Restoring Account....\nPlease wait...";

    yield return StartCoroutine(_branozoCom.RestoreAccount(username, password));

    // An AccountKey of null or "0" counts as a failed restore. Only a real key overwrites the
    // local account data.
    if (_branozoCom.AccountKey != null && _branozoCom.AccountKey != "0") {
      RestoreSubmitLabel.text = "Account Restored!....\n" +  _branozoCom.AccountKey;

      // The rank query passes "0" as both score and session length. The HighestScore and
      // IsRegistered values saved next are whatever this query leaves on _branozoCom.
      yield return StartCoroutine(_branozoCom.GetCurrentRank(_branozoCom.AccountKey, "0", "0"));

      PlayerPrefs.SetString("isrgst", _branozoCom.IsRegistered);
      PlayerPrefs.SetString("highscr", _branozoCom.HighestScore);
      PlayerPrefs.SetString("acctuid", _branozoCom.AccountKey);
      ReportScore(_branozoCom.HighestScore);
      PlayerPrefs.Save();
    } else {
      RestoreSubmitLabel.text = "Failed to restore account.\nPlease ensure the username and\npassword are correct.";
    }

    // The flag is cleared before the pause and the rank refresh, so IsSubmittingRestore turns
    // false while the labels are still updating.
    isSubmittingRestore = false;
    yield return new WaitForSeconds(0.25f);
    yield return StartCoroutine(UpdateWithBranoZo());
  }

  IEnumerator UpdateWithBranoZo() {
    RankLabel.text = "Connecting...";
    // The one-second wait runs on every call, including calls from RefreshHighscore and after a
    // restore.
    yield return new WaitForSeconds(1.0f);
    if (PlayerPrefs.HasKey("acctuid")) {
      string accountKey    = PlayerPrefs.GetString("acctuid");
      string highscore     = PlayerPrefs.GetString("highscr");
      string sessionLength = PlayerPrefs.GetString("longsts");

      // An account with no stored best score sends no query and prompts the player to play
      // instead.
      if (!string.IsNullOrEmpty(highscore)) {
        yield return StartCoroutine(_branozoCom.GetCurrentRank(accountKey, highscore, sessionLength));

        PlayerPrefs.SetString("isrgst", _branozoCom.IsRegistered);
        PlayerPrefs.Save();
        if (_branozoCom.IsRanked()) {
          RankLabel.text          = "Rank: " + _branozoCom.LastKnownRank + "\nOut of " + _branozoCom.PlayerCount;
          HighestScoreLabel.text  = "Score: " + _branozoCom.HighestScore;
          ReportScore(_branozoCom.HighestScore);
        }
        else {
          RankLabel.text = "Rank: Not Ranked";
        }
      } else {
        RankLabel.text = "Play Now\nto get ranked.";
      }
    } else {
      yield return StartCoroutine(_branozoCom.CreateAccount());

      // A null key leaves "acctuid" unset, so the next call tries to create an account again.
      if (_branozoCom.AccountKey != null) {
        PlayerPrefs.SetString("acctuid", _branozoCom.AccountKey);
        PlayerPrefs.Save();
        RankLabel.text = "Play Now\nto get ranked.";
      } else {
        RankLabel.text = "Error.\nTry again later";
      }
    }
    yield return new WaitForSeconds(1.0f);
    // Runs on every path after a further second, including after an account-creation error.
    EventReceiver.RefereshRegisterButtonStatus();
  }

  public void Update(){
    // The target keeps the look target's height, with x forced to 0 and z shifted by 5. For
    // example, (3, 2, 10) becomes (0, 2, 15). The camera faces that point and orbits the vertical
    // axis through it at 5 degrees per second.
    Vector3 target = LookAtTarget.position;
    target.x       = 0;
    target.z += 5.0f;

    // Move camera around free camera axis
    transform.LookAt(target);
    transform.RotateAround(target, Vector3.up, 5.0f * Time.deltaTime);
  }

  public void BeginGame() {
    Application.LoadLevel("Loader");
  }

  public void RefreshHighscore() {
    StartCoroutine(UpdateWithBranoZo());
  }

  public void SetSoundOptions() {
    AudioListener soundSource = GetComponent<AudioListener>();
    AudioSource musicSource   = GetComponent<AudioSource>();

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

  public void RestoreAccount(string username, string password) {
    isSubmittingRestore = true;
    StartCoroutine(RestoreAccountWithBranozo(username, password));
  }

  public bool IsSubmittingRestore() {
    return isSubmittingRestore;
  }
}
