using UnityEngine;

/// <summary>
/// The level's score. Exit portals add their value through GiveBonus.
/// </summary>
public class GUInterface : MonoBehaviour {
  private int _score;

  public int GetScore() {
    return _score;
  }

  public void GiveBonus(int bonus) {
    _score += bonus;
  }
}
