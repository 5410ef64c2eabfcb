using System.Collections;
using UnityEngine;

/// <summary>
/// The player's ship. It flies forward along z, sets the level playing after a short intro, and
/// loses one health for each pooled object it touches; at none left the level ends.
/// </summary>
public class PlayerControls : MonoBehaviour {
  public int Health = 3;
  public float ForwardSpeed = 12f;
  public float IntroLength = 3f;

  private LevelController _level;

  private void Start() {
    _level = Camera.main.GetComponent<LevelController>();
    StartCoroutine(Intro());
  }

  private IEnumerator Intro() {
    yield return new WaitForSeconds(IntroLength);
    _level.SetLevelStatus(LevelController.LevelStatuses.Play);
  }

  private void Update() {
    transform.Translate(0, 0, ForwardSpeed * Time.deltaTime);
    GameController.GetInstance().SetGameSpeed(ForwardSpeed);
  }

  public Vector3 GetPlayerPositionZ() {
    return new Vector3(0, 0, transform.position.z);
  }

  private void OnTriggerEnter(Collider other) {
    if (Health <= 0 || other.GetComponent<PoolableObject>() == null)
      return;

    Health--;
    if (Health == 0)
      _level.SetLevelStatus(LevelController.LevelStatuses.End);
  }
}
