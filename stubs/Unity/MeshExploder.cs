// Stand-in for the MeshExploder effect: it only says that the object explodes.
using UnityEngine;

public class MeshExploder : MonoBehaviour {
  public void Explode() {
    Engine.Print(name + " explodes");
  }
}
