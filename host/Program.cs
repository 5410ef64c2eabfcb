// The start: builds the scenes, loads Start and runs a frame after each typed command.
using System;
using System.Linq;
using UnityEngine;

public static class Program {
  public static void Main() {
    Scenes.Register();
    Engine.Load("Start");
    // One frame before the first prompt runs Awake and Start of the Start scene's behaviours.
    Engine.Frame();
    Console.WriteLine("commands: click NAME, type NAME TEXT, wait SECONDS, touch NAME, look, quit");
    string line;
    // Input also ends at the end of the stream, not only at quit, which is matched after trimming.
    while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
      try {
        Run(line.Trim());
      } catch (Exception e) {
        // Run stops at the throw, so that command's closing frame is not run; the loop goes on to
        // the next line.
        Console.WriteLine("error: " + e.Message);
      }
    }
  }

  /// <summary>Runs one command, then a frame; look prints the screen as the frame leaves it.</summary>
  public static void Run(string command) {
    // At most three parts, so typed text keeps its spaces: "type Username my pilot" gives name
    // Username and text "my pilot".
    var words = command.Split(' ', 3);
    var name  = words.Length > 1 ? words[1] : "";
    switch (words[0]) {
      case "click":
        Click(name);
        break;
      case "type":
        Shown(name).GetComponent<UILabel>().text = words.Length > 2 ? words[2] : "";
        break;
      case "wait":
        // Together with the closing frame this gives 30 frames per second: wait 1 rounds to 30, so
        // 29 here plus one; wait 0.01 rounds to 0 and runs only the closing frame; a non-number
        // throws and Main prints it.
        for (var frames = Math.Round(double.Parse(name) * 30); frames > 1; frames--)
          Engine.Frame();
        break;
      case "touch":
        Touch(name);
        break;
      case "look":
        // look advances one frame before printing, then returns without the closing frame.
        Engine.Frame();
        // Scenes other than Game have no Player; then Look applies no distance cut.
        var player = GameObject.Find("Player");
        foreach (var go in Engine.Objects.Where(o => o.transform.parent == null).ToList())
          Look(go, "", player);
        return;
    }
    Engine.Frame();
  }

  /// <summary>Active, and under no disabled panel.</summary>
  static bool IsShown(GameObject go) {
    // Walks up to the root: any inactive object or disabled UIPanel on the way hides it.
    for (var t = go.transform; t != null; t = t.parent) {
      var panel = t.GetComponent<UIPanel>();
      if (!t.gameObject.activeSelf || (panel != null && !panel.enabled)) return false;
    }
    return true;
  }

  static GameObject Shown(string name) {
    // Names repeat across panels, such as the two OptionsButton objects in Start; the first shown
    // one in scene order wins, and null comes back if none is shown.
    return Engine.Objects.FirstOrDefault(o => o.name == name && IsShown(o));
  }

  static void Click(string name) {
    // Null when no shown object has that name or it has no Collider.
    var collider = Shown(name)?.GetComponent<Collider>();
    if (collider == null || !collider.enabled) {
      Console.WriteLine(name + " takes no click");
      return;
    }
    // Set before the message so that a handler reading UICamera.lastHit sees this collider.
    UICamera.lastHit = new RaycastHit { collider = collider };
    collider.SendMessage("OnClick");
  }

  /// <summary>The player touches the nearest active object whose name starts so, both ways.</summary>
  static void Touch(string name) {
    var player = GameObject.Find("Player");
    // An empty name matches every object, so touch alone picks the nearest; without a Player the
    // distance throws and Main prints the error.
    var target = Engine.Objects.Where(o => o.activeInHierarchy && o != player && o.name.StartsWith(name))
                               .OrderBy(o => (o.transform.position - player.transform.position).magnitude).FirstOrDefault();
    if (target == null) {
      Console.WriteLine("no " + name + " to touch");
      return;
    }
    // Both sides get the message, as a contact would deliver it; a side with no handler is passed
    // over without an error.
    player.SendMessage("OnTriggerEnter", target.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
    target.SendMessage("OnTriggerEnter", player.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
  }

  /// <summary>The game's camera follows 10 behind the player: what lies further back is off screen.</summary>
  static void Look(GameObject go, string indent, GameObject player) {
    // A skipped object's children are skipped too; with the player at z 50, anything below z 40 is
    // left out.
    if (!IsShown(go) || (player != null && go.transform.position.z < player.transform.position.z - 10)) return;
    var line = indent + Engine.Describe(go);
    var label    = go.GetComponent<UILabel>();
    var sprite   = go.GetComponent<UISprite>();
    var box      = go.GetComponent<UICheckbox>();
    var collider = go.GetComponent<Collider>();
    var renderer = go.GetComponent<Renderer>();
    var score    = go.GetComponent<GUInterface>();
    // Multi-line text is joined with " / " so each object stays on one printed line.
    if (label != null) line += ": " + label.text?.Replace("\n", " / ");
    if (sprite?.sprite != null) line += " [" + sprite.sprite.name + "]";
    if (box != null) line += box.isChecked ? " [x]" : " [ ]";
    if (collider != null && !collider.enabled) line += " (takes no click)";
    if (renderer != null && !renderer.enabled) line += " (hidden)";
    if (score != null) line += " score " + score.GetScore();
    Console.WriteLine(line);
    // Each level down adds two spaces of indent.
    foreach (Transform child in go.transform)
      Look(child.gameObject, indent + "  ", player);
  }
}
