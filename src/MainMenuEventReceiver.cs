/*
 * Handles the main menu's clicks and checkbox toggles. Clicks arrive in OnClick, which switches on
 * the collider name from NGUI's last hit and toggles the main, options and restore panels. The
 * ship and pilot selection screens are created as children of the 2D anchor, and each new instance
 * is rewired so its events come back to this object. Sound settings and the selected ship and
 * pilot are read from PlayerPrefs. The preview sprites are refreshed every frame.
 */
using UnityEngine;

public class MainMenuEventReceiver : MonoBehaviour {
	
	
	public GUInterfaceStart MenuEventHandler;
	
	public UIPanel MainPanel;
	public UIPanel OptionsPanel;
	public UIPanel RestorePanel;
	
	public UICheckbox EnableSFX;
	public UICheckbox EnableMusic;
	
	public UIButton RegisterWithBranoZo;
	public UILabel RegisterBenefits;
	
	public UILabel Username;
	public UILabel Password;
	
	public UISprite ShipSprite;
	public UISprite PilotSprite;
	
	public GameObject UI2DAnchor;
	public GameObject ChooseShipPanel;
	public GameObject ChoosePilotPanel;
    public UIButton ChangePilotButton;
    public UIPanel UpgradePanel;
	/// <summary>
	/// Holds the current ship- or pilot-selection instance so it can be destroyed before another
	/// one is created.
	/// </summary>
	private GameObject _tempCurrentCharacterSelect;
	public UILabel RegisteredBonus;

	private void Start()
	{	
		MainPanel.gameObject.SetActive(true);
		OptionsPanel.gameObject.SetActive(false);
		RestorePanel.gameObject.SetActive(false);

		// Values are written with bool.ToString(), so they are compared against "True"; the
		// default leaves sound and music on before any setting is saved.
		string sfx   = PlayerPrefs.GetString("enbsnd", "True");
		string music = PlayerPrefs.GetString("endmsc", "True");
		
		EnableSFX.isChecked   = (sfx   == "True");
		EnableMusic.isChecked = (music == "True");
		
		RefereshRegisterButtonStatus();
		UpdateShipAndPilot();
        // Time-trial mode locks pilot changes; outside it the upgrade panel component is disabled.
        if (Utils.TimeTrialMode)
        {
            ChangePilotButton.isEnabled = false;
        }
        else
        {
            UpgradePanel.enabled = false;
        }
	}

    private void Update()
    {
        UpdateShipAndPilot();
    }
	
	/// <summary>
	/// There are three outcomes. On iPhone all register UI is hidden. With no stored acctuid, or
	/// with isrgst equal to "1", only the bonus label shows. Otherwise the register button and
	/// benefits show.
	/// </summary>
	public void RefereshRegisterButtonStatus()
	{
		var acctuid  = PlayerPrefs.GetString("acctuid", string.Empty);
		var isrgst   = PlayerPrefs.GetString("isrgst", "0");
		
		// this platform is bad because we need to handle things like a real
		// existing store, no branozo and slightly different credentials to login
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			RegisterWithBranoZo.gameObject.SetActive(false);
			RegisterBenefits.gameObject.SetActive(false);
			RegisteredBonus.gameObject.SetActive(false);
		}

		else if( string.IsNullOrEmpty( acctuid ) || isrgst == "1" )
		{
			RegisterWithBranoZo.gameObject.SetActive(false);
			RegisterBenefits.gameObject.SetActive(false);
			RegisteredBonus.gameObject.SetActive(true);
		}
		else
		{
			RegisterWithBranoZo.gameObject.SetActive(true);
			RegisterBenefits.gameObject.SetActive(true);
			RegisteredBonus.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Called by NGUI when something under this object is clicked; it does nothing when the last
	/// hit has no collider, and names outside the switch are ignored.
	/// </summary>
	private void OnClick()
	{
		if (UICamera.lastHit.collider != null)
		{
			var lastName = UICamera.lastHit.collider.name;
			
			switch( lastName )
			{
				case "BeginButton":
				{
					MenuEventHandler.BeginGame();
					break;	
				}

				case "OptionsButton":
				{
                    Debug.Log("Active set options button.");
					MainPanel.gameObject.SetActive(false);
					OptionsPanel.gameObject.SetActive(true);
					RestorePanel.gameObject.SetActive(false);
					RefereshRegisterButtonStatus();
					break;
				}
				
				
				case "RefreshButton":
				{
					MenuEventHandler.RefreshHighscore();
					break;	
				}
				

				case "opt_ShowMain":
				{
					if (Utils.TimeTrialMode)
					{
						UpgradePanel.enabled = true;
					}
					MainPanel.gameObject.SetActive(true);
					OptionsPanel.gameObject.SetActive(false);
					RefereshRegisterButtonStatus();
					break;	
				}
				
				case "optRegisterAccount":
				{
					// The stored acctuid is inserted as a query parameter of the registration
					// page.
					var acctuid = PlayerPrefs.GetString("acctuid");
					var url = string.Format("https://accounts.example/register.php?accountuid={0}", acctuid);
					Application.OpenURL(url);
					break;	
				}
				
				
				case "RestoreAccountButton":
				{
					MainPanel.gameObject.SetActive(false);
					OptionsPanel.gameObject.SetActive(false);
					RestorePanel.gameObject.SetActive(true);
					break;
				}
				
				
				case "SubmitButton":
				{
					// A new restore request is sent only while the handler reports none in
					// progress.
					if (!MenuEventHandler.IsSubmittingRestore())
					{
						MenuEventHandler.RestoreAccount(Username.text, Password.text);
					}
					break;
				}
				
				// Both names rebuild the ship screen from the prefab; the old instance is
				// destroyed first so only one selection screen exists.
				case "BackBtnCC":
				case "CreateCharacter":
				{
					if ( _tempCurrentCharacterSelect != null )
						Destroy( _tempCurrentCharacterSelect );
					
					MainPanel.gameObject.SetActive(false);
					OptionsPanel.gameObject.SetActive(false);
					RestorePanel.gameObject.SetActive(false);
					
					_tempCurrentCharacterSelect = NGUITools.AddChild( UI2DAnchor, ChooseShipPanel );
					SetEventForwarder();
					UpdateStats();
					UpdateShipAndPilot();
					break;
				}
				
				case "ContinueSC":
				{
					Destroy(_tempCurrentCharacterSelect);
					
					// The pilot screen replaces the ship screen and needs its own rewiring, since
					// it is a fresh instance.
					_tempCurrentCharacterSelect = NGUITools.AddChild( UI2DAnchor, ChoosePilotPanel );
					UpdateStats();
					SetEventForwarder();
					break;
				}
				
				// Leaves selection and shows only the main panel; the options and restore panels
				// stay inactive.
				case "BackBtnSC":
				case "ContinueCC":
				{
					Destroy(_tempCurrentCharacterSelect);
					_tempCurrentCharacterSelect = null;
					
					MainPanel.gameObject.SetActive( true );
					UpdateShipAndPilot();
					break;	
				}

		        case "UpgradeNowButton":
		        {
		            Application.OpenURL(Utils.PurchaseURL);
		            break;
		        }

		        case "NoThanksUpgrade":
		        {
		            if (Utils.TimeTrialMode)
		            {
                        UpgradePanel.enabled = false;
		            }
		            break;
		        }

                case "ViewLeaderboard":
		        {
		            ShowLeaderboard();
                    break;
		        }

			}
		}
	}

    /// <summary>
    /// iPhone uses the platform leaderboard UI; other platforms open the high-score page in a
    /// browser.
    /// </summary>
    private void ShowLeaderboard()
    {	
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
			Social.ShowLeaderboardUI();
        }
        else
        {
            Application.OpenURL(Utils.HighScoreURL);
        }
    }
	
	/// <summary>
	/// Must run after each AddChild: it points the new screen's event forwarders at this object so
	/// their clicks reach OnClick, and makes every checkbox call UpdateStats when toggled.
	/// </summary>
	private void SetEventForwarder()
	{
		var events = _tempCurrentCharacterSelect.GetComponentsInChildren<UIForwardEvents>();
		foreach( var item in events )
		{
			item.target = this.gameObject;	
		}
		
		var checks = _tempCurrentCharacterSelect.GetComponentsInChildren<UICheckbox>();
		foreach( var item in checks )
		{
			item.functionName = "UpdateStats";
			item.eventReceiver = this.gameObject;
		}
		
	}
	
	
	public void UpdateStats()
	{
		UpdateStatsLabel(Utils.PilotStatsLabelName, Utils.SelectedPilot, Utils.General);
		UpdateStatsLabel(Utils.ShipStatsLabelName, Utils.SelectedShip,"Ship_07");
	}
	
	public void OnToggleSoundFX()
	{
		PlayerPrefs.SetString("enbsnd", EnableSFX.isChecked.ToString());	
		MenuEventHandler.SetSoundOptions();
	}
	
	public void OnToggleMusic()
	{
		PlayerPrefs.SetString("endmsc", EnableMusic.isChecked.ToString());	
		MenuEventHandler.SetSoundOptions();
	}
	
	/// <summary>
	/// Runs every frame from Update, so the preview sprites follow any PlayerPrefs change without
	/// an explicit call.
	/// </summary>
	public void UpdateShipAndPilot()
	{
		var ship = PlayerPrefs.GetString(Utils.SelectedShip , "Ship_07");
		var pilot = PlayerPrefs.GetString(Utils.SelectedPilot, Utils.General);
		
		ShipSprite.sprite = ShipSprite.atlas.GetSprite(ship);
		PilotSprite.sprite = PilotSprite.atlas.GetSprite(pilot);
	}
	
	/// <summary>
	/// Does nothing if no object with the label's name exists, for example when the other selection
	/// screen is open. A stored name missing from the bonus table makes the dictionary lookup
	/// throw.
	/// </summary>
	public void UpdateStatsLabel(string labelName, string readValueName, string defaultValue)
	{
		var obj = GameObject.Find( labelName );
		if (obj != null)
		{
			var label = obj.GetComponentInChildren<UILabel>();
			var currentPilotName = PlayerPrefs.GetString( readValueName, defaultValue);
			var pilotBonus = Utils.AttributBonusesByName[currentPilotName];
			
			// Multipliers are shown as truncated percentages, so 1.255 gives 125.
			var health  = (int)(pilotBonus.Health * 100);
			var speed   = (int)(pilotBonus.Speed * 100);
			var energy  = (int)(pilotBonus.Energy * 100);
			var barrage = (int)(pilotBonus.Barrage * 100);
			
			var message = string.Format("Health {0}%  Speed {1}%  Energy {2}%  Barrage {3}%  ", 
										health, speed, energy, barrage);
			label.text = message;
		}
	}
	
}
