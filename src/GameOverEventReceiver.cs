using UnityEngine;

public class GameOverEventReceiver : MonoBehaviour
{
       // Our menu event handler
	public GUInterfaceEnd MenuEventHandler; 
		
	// Use this for initialization
	private void Start ()
	{
	}
	
	// Update is called once per frame
	private void Update ()
	{
	}
	
	/// <summary>
	/// Dispatches by the name of the collider the UI camera last hit. Other names are ignored, so
	/// renaming a button object disconnects it.
	/// </summary>
	private void OnClick()
    {
		if (UICamera.lastHit.collider != null)
		{
			switch(UICamera.lastHit.collider.name)
			{
				case "Submit":
					MenuEventHandler.Submit();
				break;
				case  "PostToFacebook":
					MenuEventHandler.PostToFacebook();
				break;
				case  "PostToTwitter":
					MenuEventHandler.PostToTwitter();
				break;
				case  "Restart":
					MenuEventHandler.Restart();		
				break;
			}
		
		}
	
	
	}
	
}
