using UnityEngine;

public class GiveFeedback : MonoBehaviour {
	// Use this for initialization
	private void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {
	}
	
	private void OnClick()
    {
    	// Opens the device mail client with a message to support.
    	Application.OpenURL("mailto:support@studio.example");
	}
	
}
