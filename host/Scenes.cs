// The engine's part: the four scenes built in code, with the objects, components, fields, prefabs
// and names that the scripts look up. The tests build them the same way.
using System;
using System.Linq;
using UnityEngine;
using Layer = LevelController.EnemyPattern.PatternLayer;
using Pooled = ObjectPool.PoolableObjectType;

public static class Scenes {
  public static void Register() {
    // The keys are the names Engine.Load takes; Program loads Start first, and each builder runs
    // with printing off.
    Engine.Scenes["Start"]  = Start;
    Engine.Scenes["Loader"] = Loader;
    Engine.Scenes["Game"]   = Game;
    Engine.Scenes["End"]    = End;
  }

  static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0) {
    var go = new GameObject(name);
    // The parent is set first so that the given position is an offset from it: the Game camera at
    // (0, 5, -10) under a player at z 40 sits at z 30.
    go.transform.parent   = parent?.transform;
    go.transform.localPosition = new Vector3(x, y, z);
    return go;
  }

  static T Add<T>(string name, GameObject parent) where T : Component, new() {
    return Make(name, parent).AddComponent<T>();
  }

  static UILabel Label(string name, GameObject parent, string text = "") {
    var label = Add<UILabel>(name, parent);
    label.text = text;
    return label;
  }

  /// <summary>A clickable widget whose click is forwarded to receiver (set later where null).</summary>
  static GameObject Button(string name, GameObject parent, GameObject receiver) {
    var button = Make(name, parent);
    // Program's click looks for this Collider; without it, or with it disabled, the button takes
    // no click.
    button.AddComponent<Collider>();
    button.AddComponent<UIForwardEvents>().target = receiver;
    return button;
  }

  static UICheckbox Box(string name, GameObject parent, bool startsChecked) {
    var box = Make(name, parent);
    box.AddComponent<Collider>();
    var checkbox = box.AddComponent<UICheckbox>();
    checkbox.startsChecked = startsChecked;
    return checkbox;
  }

  static GameObject Camera(GameObject parent, float x, float y, float z) {
    var camera = Make("Main Camera", parent, x, y, z);
    camera.tag = "MainCamera";
    camera.AddComponent<Camera>();
    camera.AddComponent<AudioListener>();
    camera.AddComponent<AudioSource>();
    return camera;
  }

  static void Start() {
    var camera = Camera(null, 0, 3, -12);
    var gui = camera.AddComponent<GUInterfaceStart>();
    gui.LookAtTarget = Make("MenuShip", null, 0, 0, 5).transform;

    var anchor = Make("UI2DAnchor");
    var menu = anchor.AddComponent<MainMenuEventReceiver>();
    menu.MenuEventHandler = gui;
    menu.UI2DAnchor       = anchor;
    // The menu receiver and the GUI refer to each other, and the anchor is both the receiver's
    // object and the click target of the buttons below.
    gui.EventReceiver     = menu;

    var main = Add<UIPanel>("MainPanel", anchor);
    menu.MainPanel = main;
    gui.MainScreen = main.gameObject;
    foreach (var name in new[] { "BeginButton", "OptionsButton", "RefreshButton", "ViewLeaderboard" })
      Button(name, main.gameObject, anchor);
    menu.ChangePilotButton = Button("CreateCharacter", main.gameObject, anchor).AddComponent<UIButton>();
    Button("FeedbackButton", main.gameObject, null).AddComponent<GiveFeedback>();
    gui.RankLabel         = Label("RankLabel", main.gameObject);
    gui.HighestScoreLabel = Label("HighestScoreLabel", main.gameObject);
    var atlas = Add<UIAtlas>("MenuAtlas", anchor);
    // One atlas sprite per ship and pilot name, the same names the select panels offer as choices,
    // so ShipSprite and PilotSprite can show any of them.
    foreach (var name in Utils.AttributBonusesByName.Keys)
      atlas.spriteList.Add(new UIAtlas.Sprite { name = name });
    menu.ShipSprite  = Add<UISprite>("ShipSprite", main.gameObject);
    menu.PilotSprite = Add<UISprite>("PilotSprite", main.gameObject);
    menu.ShipSprite.atlas = menu.PilotSprite.atlas = atlas;
    // It sits inside MainPanel, so disabling MainPanel hides the upgrade panel too, by Program's
    // IsShown rule.
    menu.UpgradePanel = Add<UIPanel>("UpgradePanel", main.gameObject);
    Label("UpgradeText", menu.UpgradePanel.gameObject, "Trial edition: upgrade to change your pilot");
    Button("UpgradeNowButton", menu.UpgradePanel.gameObject, anchor);
    Button("NoThanksUpgrade", menu.UpgradePanel.gameObject, anchor);

    var options = Add<UIPanel>("OptionsPanel", anchor);
    menu.OptionsPanel = options;
    gui.OptionsScreen = options.gameObject;
    menu.EnableSFX   = Box("EnableSFX", options.gameObject, true);
    menu.EnableMusic = Box("EnableMusic", options.gameObject, true);
    menu.EnableSFX.functionName   = "OnToggleSoundFX";
    menu.EnableMusic.functionName = "OnToggleMusic";
    menu.EnableSFX.eventReceiver  = menu.EnableMusic.eventReceiver = anchor;
    menu.RegisterWithBranoZo = Button("optRegisterAccount", options.gameObject, anchor).AddComponent<UIButton>();
    menu.RegisterBenefits = Label("RegisterBenefits", options.gameObject, "Register to keep your scores on every device");
    menu.RegisteredBonus  = Label("RegisteredBonus", options.gameObject, "Your scores are kept online");
    Button("RestoreAccountButton", options.gameObject, anchor);
    Button("opt_ShowMain", options.gameObject, anchor);

    // This panel gets its own OptionsButton, named like the one in MainPanel; Program's click
    // takes whichever is shown, and the MainPanel one if both are.
    var restore = Add<UIPanel>("RestorePanel", anchor);
    menu.RestorePanel = restore;
    menu.Username = Label("Username", restore.gameObject);
    menu.Password = Label("Password", restore.gameObject);
    Button("SubmitButton", restore.gameObject, anchor);
    gui.RestoreSubmitLabel = Label("RestoreSubmitLabel", restore.gameObject);
    // Back to the options panel.
    Button("OptionsButton", restore.gameObject, anchor);

    // Both select panels are prefabs: they are out of the scene until cloned. The first name in
    // each list starts checked, here Ship_07 and General.
    menu.ChooseShipPanel  = SelectPanel("ChooseShipPanel", Utils.SelectedShip, Utils.ShipStatsLabelName, "ContinueSC", "BackBtnSC", "Ship_07", "Ship_11", "Ship_15");
    menu.ChoosePilotPanel = SelectPanel("ChoosePilotPanel", Utils.SelectedPilot, Utils.PilotStatsLabelName, "ContinueCC", "BackBtnCC", Utils.General, "Commander", "Scout");
  }

  /// <summary>A prefab: a radio group of boxes (the first checked), its stats label and two buttons.</summary>
  static GameObject SelectPanel(string name, string key, string statsLabel, string next, string back, params string[] choices) {
    // A root with no parent, so Engine.Prefab below takes the whole panel tree out at once.
    var panel = Add<UIPanel>(name, null).gameObject;
    var group = Make("Choices", panel);
    group.AddComponent<UISavedOption>().keyName = key;
    // The saved-option key sits on the group that is also every box's radioButtonRoot, and only
    // the box named like the first choice starts checked.
    foreach (var choice in choices)
      Box(choice, group, choice == choices[0]).radioButtonRoot = group.transform;
    Label(statsLabel, panel);
    Button(next, panel, null);
    Button(back, panel, null);
    // From here on GameObject.Find and Program's click and look no longer see the panel or its
    // children.
    return Engine.Prefab(panel);
  }

  static void Loader() {
    Make("Loader").AddComponent<LoadMainLevel>();
    Label("LoadingLabel", null, "Loading...");
  }

  static void Game() {
    var player = Make("Player");
    // This Collider is what Touch hands to the object the player touches.
    player.AddComponent<Collider>();
    player.AddComponent<PlayerControls>();
    // The camera follows the player.
    var camera = Camera(player, 0, 5, -10);
    // PlayerControls and Portal fetch the LevelController with Camera.main.GetComponent, which
    // finds it on this camera tagged MainCamera.
    var level = camera.AddComponent<LevelController>();
    // Program's look prints the score of this object through GUInterface.GetScore.
    camera.AddComponent<GUInterface>();
    Make("TotalScore").AddComponent<TotalScore>();

    var pool = Make("ObjectPool").AddComponent<ObjectPool>();
    // Enum.GetNames keeps declaration order, which GetObjectForType indexes with (int)type:
    // Asteroid is value 4, so Prefabs[4] is the prefab named Asteroid.
    pool.Prefabs = Enum.GetNames(typeof(Pooled)).Select(name => Prefab(name).gameObject).ToArray();
    // Added to prefabs already out of the scene; each clone gets a copy, and that is what makes
    // PlayerControls count a touch as a hit.
    foreach (var prefab in pool.Prefabs)
      prefab.AddComponent<PoolableObject>();

    // The platforms sit at x -20, 0 and 20, 5 below and 30 ahead of the origin; each alien one
    // shares the place of its plain one.
    level.Platform1 = Platform("Platform1", -20, false);
    level.Platform2 = Platform("Platform2", 0, false);
    level.Platform3 = Platform("Platform3", 20, false);
    level.Platform1Alien = Platform("Platform1Alien", -20, true);
    level.Platform2Alien = Platform("Platform2Alien", 0, true);
    level.Platform3Alien = Platform("Platform3Alien", 20, true);
    level.SkyboxUniverse1            = new Material { name = "Universe1" };
    level.SkyboxUniverse2            = new Material { name = "Universe2" };
    level.SkyboxUniverseFadeMaterial = new Material { name = "UniverseFade" };

    level.Portal = Prefab("Portal");
    // Tag and Portal component go on the prefab, so every clone carries both.
    level.Portal.gameObject.tag = "Portal";
    level.Portal.gameObject.AddComponent<Portal>();
    // The pickup has no PoolableObject, so touching one costs no health.
    level.PickupItems = new[] { Prefab("Pickup") };

    // Narrow fighter lines until difficulty 0.35, wide ones after; the other layers play throughout.
    level.EnemyPatterns = new[] {
      Pattern(Layer.EnemyFighterLayer, 0f, 0.35f, Pooled.EnemyFighter, 0.3f, -10, 0, 10),
      Pattern(Layer.EnemyFighterLayer, 0.35f, 2f, Pooled.EnemyFighter, 0.3f, -20, -15, 15, 20),
      Pattern(Layer.MineDropperLayer, 0f, 2f, Pooled.MineDropper, 0f, 0),
      Pattern(Layer.MotherShipLayer, 0f, 2f, Pooled.MotherShip, 0f, 0),
      Pattern(Layer.AsteroidLayer, 0f, 2f, Pooled.Asteroid, 0.5f, -8, 0, 8),
      Pattern(Layer.TurretLayer, 0f, 2f, Pooled.Turret, 1f, -12, 12),
    };
  }

  static Transform Prefab(string name) {
    var prefab = Make(name);
    // Without a Collider, Touch would hand the player null and PlayerControls.OnTriggerEnter would
    // throw on other.GetComponent.
    prefab.AddComponent<Collider>();
    return Engine.Prefab(prefab).transform;
  }

  /// <summary>An alien platform has its renderers on children.</summary>
  static Transform Platform(string name, float x, bool alien) {
    var platform = Make(name, null, x, -5, 30);
    platform.AddComponent<MeshExploder>();
    // GetComponent finds no MeshRenderer on an alien platform; GetComponentsInChildren finds its
    // two.
    if (alien) {
      Make(name + "Dome", platform).AddComponent<MeshRenderer>();
      Make(name + "Tower", platform).AddComponent<MeshRenderer>();
    } else {
      platform.AddComponent<MeshRenderer>();
    }
    return platform.transform;
  }

  /// <summary>One spawn at each x, from 150 ahead to 100 ahead; asteroids start anywhere within x.</summary>
  static LevelController.EnemyPattern Pattern(Layer layer, float min, float max, Pooled type, float delay, params float[] xs) {
    // Each x becomes one SpawnType, all of one type and delay: the turret pattern with x -12 and
    // 12 gives two spawns, from (-12, 0, 150) to (-12, 0, 100) and from (12, 0, 150) to (12, 0,
    // 100).
    return new LevelController.EnemyPattern {
      Layer = layer, MinDifficulty = min, MaxDifficulty = max, DelayNextPattern = 2f,
      SpawnTypes = xs.Select(x => new LevelController.SpawnType {
        PoolableObjectType = type, DelayNextSpawnBy = delay, RandomizeStartPosition = layer == Layer.AsteroidLayer,
        IntroStartPosition = new Vector3(x, 0, 150), IntroEndPosition = new Vector3(x, 0, 100),
      }).ToArray(),
    };
  }

  static void End() {
    var camera = Camera(null, 0, 3, -12);
    var gui = camera.AddComponent<GUInterfaceEnd>();
    // The buttons below forward their clicks to this camera, where the GameOverEventReceiver sits
    // with the End GUI as its handler.
    camera.AddComponent<GameOverEventReceiver>().MenuEventHandler = gui;
    gui.ScoreLabel = Label("ScoreLabel", null);
    gui.RankLabel  = Label("RankLabel", null, "New Rank:");
    foreach (var name in new[] { "Submit", "PostToFacebook", "PostToTwitter", "Restart" })
      Button(name, null, camera);
    // Named like the ship choices, one per ship, each a root at the origin.
    gui.ship07 = Make("Ship_07").transform;
    gui.ship11 = Make("Ship_11").transform;
    gui.ship15 = Make("Ship_15").transform;
  }
}
