/*
 * Keeps one lazily created GameController whose SpeedMultiplier is the speed divided by 12, times
 * the frame time.
 */
using UnityEngine;

public class GameController {
  private const float MaxForwardSpeed = 12.0f;

  private static GameController _instance;
  public float SpeedMultiplier;

  public static GameController GetInstance() {
    return _instance ?? (_instance = new GameController());
  }

  public void SetGameSpeed(float currentSpeed) {
    SpeedMultiplier = currentSpeed / MaxForwardSpeed * Time.deltaTime;
  }
}
