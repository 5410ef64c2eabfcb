/*
 * Drives the Game scene frame by frame through the host's commands and checks level play: patterns
 * that spawn according to difficulty, portals that switch modes, crashes that end the run, and an
 * object pool that reuses inactive objects. The constructor resets shared state through
 * MenuTests.Reset, loads Game and takes the LevelController from the main camera, so each test
 * starts on a fresh level. Spawned matches copies by the prefab name with (Clone) appended, so
 * hand-made objects with the bare name are not counted.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static MenuTests;

public class LevelTests {
  readonly LevelController _level;

  public LevelTests() {
    Reset();
    Load("Game");
    _level = Camera.main.GetComponent<LevelController>();
  }

  static GameObject[] Spawned(string name) => Engine.Objects.Where(o => o.name == name + "(Clone)").ToArray();

  /// <summary>Frames until the first entrance portal appears, at difficulty above 0.5.</summary>
  void PlayToThePortal(Action everyFrame = null) {
    // everyFrame runs after each frame, including the frame in which the portal first appears, so
    // its checks see every spawn up to that point.
    while (Spawned("Portal").Length == 0) {
      Engine.Frame();
      everyFrame?.Invoke();
    }
  }

  [Fact]
  public void LevelPlaysItsPatternsWithinTheirDifficulty() {
    Type("wait 2");
    Assert.Equal(LevelController.LevelStatuses.Intro, _level.CurrentStatus);
    // During the intro the speed multiplier equals Time.deltaTime, which the stub host fixes at
    // 1/30.
    Assert.Equal(Time.deltaTime, GameController.GetInstance().SpeedMultiplier);
    var wideFighters = 0;
    PlayToThePortal(() => {
      // A fighter more than 10 units from the centre on x counts as wide, and the assertion allows
      // wide fighters only once difficulty is above 0.35.
      var wide = Spawned("EnemyFighter").Count(f => f.activeSelf && Math.Abs(f.transform.position.x) > 10);
      Assert.True(wide == 0 || _level.LevelDifficulty > 0.35f);
      wideFighters += wide;
    });
    Assert.Equal(LevelController.LevelStatuses.Play, _level.CurrentStatus);
    Assert.True(_level.LevelDifficulty > 0.5f);
    Assert.True(wideFighters > 0);
    // Enemies fly in ahead of the player, wherever it has got to.
    var player = GameObject.Find("Player").transform.position.z;
    // Spawned fighters must sit more than 50 units past the player on z, measured after play has
    // moved it forward.
    Assert.Contains(Spawned("EnemyFighter"), f => f.activeSelf && f.transform.position.z > player + 50);
    foreach (var name in new[] { "MineDropper", "MotherShip", "Pickup" })
      Assert.NotEmpty(Spawned(name));
    Assert.Empty(Spawned("Asteroid"));
  }

  [Fact]
  public void PortalsSwitchModesAndTheExitAddsItsValue() {
    PlayToThePortal();
    Type("touch Portal");
    Assert.Equal(LevelController.LevelMode.AsteroidAttack, _level.CurrentLevelMode);
    Assert.Contains("Platform1 explodes", Engine.Printed);
    Type("wait 11");
    Assert.NotEmpty(Spawned("Asteroid"));
    Assert.NotEmpty(Spawned("Turret"));
    Assert.True(GameObject.Find("Platform1AlienDome").GetComponent<MeshRenderer>().enabled);

    Type("touch Portal", "wait 1");
    Assert.Equal(LevelController.LevelMode.EnemyPlayField, _level.CurrentLevelMode);
    // The exit portal's value must bring the score to between 2 and 4.
    Assert.InRange(Camera.main.GetComponent<GUInterface>().GetScore(), 2, 4);
    Assert.Empty(GameObject.FindGameObjectsWithTag("Portal"));
    Assert.False(GameObject.Find("Platform1AlienDome").GetComponent<MeshRenderer>().enabled);
  }

  [Fact]
  public void ThreeCrashesEndTheRunWithItsScore() {
    Camera.main.GetComponent<GUInterface>().GiveBonus(7);
    // The 7-point bonus is given first, so the final label can only show 7 if crashes add nothing
    // to the score; two crashes leave the run in Game.
    Type("wait 4", "touch EnemyFighter", "touch EnemyFighter", "wait 1");
    Assert.Equal("Game", Engine.Scene);
    // The third crash ends the run, and the End scene is loaded within 3.5 seconds.
    Type("touch EnemyFighter", "wait 3.5");
    Assert.Equal("End", Engine.Scene);
    Assert.Equal("Final Score:\n7", Text("ScoreLabel"));
  }

  [Fact]
  public void PoolHandsBackAnObjectThatWentInactive() {
    var first = ObjectPool.instance.GetObjectForType(ObjectPool.PoolableObjectType.Turret, Vector3.zero, Quaternion.identity);
    var second = ObjectPool.instance.GetObjectForType(ObjectPool.PoolableObjectType.Turret, Vector3.zero, Quaternion.identity);
    Assert.NotSame(first, second);
    first.SetActive(false);
    // The inactive turret comes back instead of a new one, and it is reactivated and moved to the
    // requested position, so its z becomes 5.
    Assert.Same(first, ObjectPool.instance.GetObjectForType(ObjectPool.PoolableObjectType.Turret, new Vector3(1, 0, 5), Quaternion.identity));
    Assert.True(first.activeSelf);
    Assert.Equal(5, first.transform.position.z);
  }
}
