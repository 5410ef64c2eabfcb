using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Client of the online score service. Each coroutine makes one request and reads the answer into
/// the public fields. A failed request leaves no account key and the player unranked.
/// </summary>
public class BranoZoHighScores {
  public string AccountKey;
  public string LastKnownRank;
  public string PlayerCount;
  public string HighestScore;
  public string IsRegistered;

  public IEnumerator CreateAccount() {
    var www = new WWW(Utils.BranoZoURL + "create.php");
    yield return www;
    AccountKey = (www.error == null) ? www.text : null;
  }

  /// <summary>
  /// The answer is "rank,players,highest,registered"; the service keeps the higher score.
  /// </summary>
  public IEnumerator GetCurrentRank(string accountKey, string highscore, string sessionLength) {
    var www = new WWW(Utils.BranoZoURL + "rank.php?accountuid=" + Uri.EscapeDataString(accountKey)
                      + "&score=" + Uri.EscapeDataString(highscore) + "&session=" + Uri.EscapeDataString(sessionLength));
    yield return www;
    if (www.error != null) {
      LastKnownRank = "0";
      yield break;
    }
    string[] answer = www.text.Split(',');
    LastKnownRank = answer[0];
    PlayerCount   = answer[1];
    HighestScore  = answer[2];
    IsRegistered  = answer[3];
  }

  /// <summary>
  /// The service answers the registered account's key, or "0".
  /// </summary>
  public IEnumerator RestoreAccount(string username, string password) {
    var www = new WWW(Utils.BranoZoURL + "restore.php?username=" + Uri.EscapeDataString(username)
                      + "&password=" + Uri.EscapeDataString(password));
    yield return www;
    AccountKey = (www.error == null) ? www.text : null;
  }

  public bool IsRanked() {
    int rank;
    return int.TryParse(LastKnownRank, out rank) && rank > 0;
  }
}
