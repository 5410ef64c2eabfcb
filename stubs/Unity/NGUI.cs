// Stand-ins for the NGUI widgets that the menus use: plain components that keep their state and
// print what would change on screen. They draw nothing.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour {
  string _text = "";

  public string text {
    get => _text;
    set {
      if (_text != value) Engine.Print(name + ": " + value?.Replace("\n", " / "));
      _text = value;
    }
  }
}

public class UIAtlas : MonoBehaviour {
  public class Sprite {
    public string name;
  }

  public List<Sprite> spriteList = new List<Sprite>();
  public Sprite GetSprite(string name) => spriteList.Find(s => s.name == name);
}

public class UISprite : MonoBehaviour {
  public UIAtlas atlas;
  public UIAtlas.Sprite sprite;
}

/// <summary>A disabled panel hides its widgets.</summary>
public class UIPanel : MonoBehaviour { }

/// <summary>A disabled button's collider takes no clicks.</summary>
public class UIButton : MonoBehaviour {
  public bool isEnabled {
    get => GetComponent<Collider>().enabled;
    set => GetComponent<Collider>().enabled = value;
  }
}

/// <summary>
/// A click toggles the box, and a change sends functionName to eventReceiver. Boxes under one
/// radioButtonRoot form a group: checking one unchecks the others, and a UISavedOption on the root
/// keeps the checked box's name before the receiver hears of it.
/// </summary>
public class UICheckbox : MonoBehaviour {
  public bool startsChecked;
  public Transform radioButtonRoot;
  public GameObject eventReceiver;
  public string functionName = "OnActivate";
  bool _checked;

  void Awake() { _checked = startsChecked; }

  public bool isChecked {
    get => _checked;
    set {
      if (_checked == value) return;
      _checked = value;
      if (value && radioButtonRoot != null) {
        var saved = radioButtonRoot.GetComponent<UISavedOption>();
        if (saved != null) PlayerPrefs.SetString(saved.keyName, name);
        foreach (var other in radioButtonRoot.GetComponentsInChildren<UICheckbox>())
          if (other != this) other.isChecked = false;
      }
      if (eventReceiver != null) eventReceiver.SendMessage(functionName, this);
    }
  }

  void OnClick() {
    if (radioButtonRoot == null || !_checked) isChecked = !_checked;
  }
}

/// <summary>Checks the kept box of its group when the panel opens.</summary>
public class UISavedOption : MonoBehaviour {
  public string keyName;

  void Start() {
    var kept = PlayerPrefs.GetString(keyName);
    foreach (var box in GetComponentsInChildren<UICheckbox>())
      if (box.name == kept) box.isChecked = true;
  }
}

/// <summary>Forwards a click to target.</summary>
public class UIForwardEvents : MonoBehaviour {
  public GameObject target;

  void OnClick() {
    if (target != null) target.SendMessage("OnClick");
  }
}

public class UICamera : MonoBehaviour {
  /// <summary>What the last click hit.</summary>
  public static RaycastHit lastHit;
}

public static class NGUITools {
  public static GameObject AddChild(GameObject parent, GameObject prefab) {
    var child = Object.Instantiate(prefab);
    child.transform.parent = parent.transform;
    return child;
  }
}
