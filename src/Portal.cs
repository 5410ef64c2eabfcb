using UnityEngine;

/// <summary>
/// Touched by the player, an entrance starts asteroid mode and an exit returns to enemy mode with
/// its value as a bonus.
/// </summary>
public class Portal : MonoBehaviour {
  public enum PortalType { Entrance, Exit }

  public PortalType TypeOfPortal;
  private int _value;

  public void SetValue(int value) {
    _value = value;
  }

  private void OnTriggerEnter(Collider other) {
    if (other.name != "Player")
      return;

    var level = Camera.main.GetComponent<LevelController>();
    if (TypeOfPortal == PortalType.Entrance)
      level.BeginTransitionToAsteroidMode();
    else
      level.BeginTransitionToEnemyMode(_value);
  }
}
