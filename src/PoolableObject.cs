using UnityEngine;

/// <summary>
/// On every pooled prefab. Where the pool puts it is where its intro ends: SetStartPosition moves
/// it to the start, it flies to the end, and once the player is well past it, it turns inactive
/// and goes back to the pool.
/// </summary>
public class PoolableObject : MonoBehaviour {
  public float IntroSpeed = 20f;
  public float PassedDistance = 20f;

  private Vector3 _introEnd;
  private bool _inIntro;
  private GameObject _player;

  private void SetStartPosition(Vector3 start) {
    _introEnd          = transform.position;
    transform.position = start;
    _inIntro           = true;
  }

  private void Update() {
    if (_inIntro) {
      transform.position = Vector3.MoveTowards(transform.position, _introEnd, IntroSpeed * Time.deltaTime);
      _inIntro = (transform.position - _introEnd).magnitude > 0f;
    }

    if (_player == null)
      _player = GameObject.Find("Player");
    if (_player != null && _player.transform.position.z > transform.position.z + PassedDistance)
      gameObject.SetActive(false);
  }
}
