using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows this scene for 3 seconds, then loads the Game scene.
/// </summary>
public class LoadMainLevel : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		StartCoroutine(LoadMainLevelDelayed());
	}

	IEnumerator LoadMainLevelDelayed()
	{
		yield return new WaitForSeconds(3);
		Application.LoadLevel("Game");
	}
	
	
	
	// Update is called once per frame
	void Update () {
	
	}
}
