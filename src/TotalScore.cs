using UnityEngine;

/// <summary>
/// Carries the run's score from the Game scene to the End scene.
/// </summary>
public class TotalScore : MonoBehaviour {
  public int TotalScoreCount;
}
