/*
 * Drives the main menu and the in-game UI: Awake looks up each menu object and button by absolute
 * scene path and reads the saved sound and tutorial flags, Start wires the button clicks and
 * restores the sound toggle, and SetScene switches between the main menu root and the game root.
 * Round state lives in GloVar static fields shared with other scripts, chiefly isPlaying,
 * currentScore, highScore and currentScene. A round starts in InitGame, which resets the score and
 * lives and then calls GameManager.InitGame and PlayerController.InitGame. It ends in the GameOver
 * coroutine, which saves a new high score and shows the regular or the PocketLeague result menu
 * depending on PLController's gameplay mode. Pause, tutorial and game over freeze play by setting
 * Time.timeScale to 0 and clearing isPlaying.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class MainUI : MonoBehaviour
{
	GameObject menuMain;
	Button btnPlay;
	Button btnGameCenter;
	Button btnFreeGames;
	Button btnSoundOn;
	Button btnSoundOff;
	
	GameObject menuGame;
	Button btnPause;
	exSpriteFont fontGameScore;
	GameObject displayPosition;
	GameObject displayBird;
	GameObject menuPause;
	Button btnResume;
	Button btnRestart;
	Button btnMenu;
	Button btnPauseSoundOn;
	Button btnPauseSoundOff;
	GameObject menuResult;
	Button btnResultRestart;
	Button btnResultMenu;
	Button btnResultGameCenter;
	exSpriteFont fontScore;
	exSpriteFont fontHighScore;
	GameObject menuTutorial;
	Button btnOK;
	Button btnTutorial;
	GameManager gameManager; 
	PlayerController playerController;
	
	#region PocketLeague
	private GameObject plMenuResult;
	private exSpriteFont plMenuFontScore;
	#endregion
	
	/// <summary>
	/// Each GameObject.Find path must exist in the scene with its component attached, or the
	/// chained GetComponent call throws. GameObject.Find returns only active objects, so these
	/// lookups must run before SetScene or InitGame deactivates any of these roots or menus.
	/// </summary>
	public virtual void  Awake()
	{

		//Load all setting
		menuMain = GameObject.Find("/Main");
					
		btnGameCenter = GameObject.Find("/Main/BtnGameCenter").GetComponent<Button>();
		btnFreeGames = GameObject.Find("/Main/BtnFreeGames").GetComponent<Button>();
		btnSoundOn = GameObject.Find("/Main/BtnSoundOn").GetComponent<Button>();
		btnSoundOff = GameObject.Find("/Main/BtnSoundOff").GetComponent<Button>();
		
		gameManager = GetComponent(typeof(GameManager)) as GameManager;
		playerController = GameObject.Find("/Game/GamePlay/Player").GetComponent(typeof(PlayerController)) as PlayerController;
		
		menuGame = GameObject.Find("/Game");
		fontGameScore = GameObject.Find("/Game/UI/FontScore").GetComponent<exSpriteFont>();
		displayBird = GameObject.Find("/Game/UI/DisplayBird");
		displayPosition = GameObject.Find("/Game/UI/DisplayPosition");
		
		btnPause = GameObject.Find("/Game/UI/BtnPause").GetComponent<Button>();

		menuPause = GameObject.Find("/Game/UIMenuPause");
		menuResult = GameObject.Find("/Game/UIMenuResult");
		menuTutorial = GameObject.Find("/Game/UIMenuTutorial");

		btnResume = GameObject.Find("/Game/UIMenuPause/BtnResume").GetComponent<Button>();
		btnRestart = GameObject.Find("/Game/UIMenuPause/BtnRestart").GetComponent<Button>();
		btnMenu = GameObject.Find("/Game/UIMenuPause/BtnMenu").GetComponent<Button>();
		btnPauseSoundOn = GameObject.Find("/Game/UIMenuPause/BtnSoundOn").GetComponent<Button>();
		btnPauseSoundOff = GameObject.Find("/Game/UIMenuPause/BtnSoundOff").GetComponent<Button>();
		
		btnResultRestart = GameObject.Find("/Game/UIMenuResult/BtnPlay").GetComponent<Button>();
		btnResultMenu = GameObject.Find("/Game/UIMenuResult/BtnMenu").GetComponent<Button>();
		btnResultGameCenter = GameObject.Find("/Game/UIMenuResult/BtnGameCenter").GetComponent<Button>();
		
		btnOK = GameObject.Find("/Game/UIMenuTutorial/BtnOK").GetComponent<Button>();
		btnTutorial = GameObject.Find("/Game/UI/BtnTutorial").GetComponent<Button>();
		
		fontScore = GameObject.Find("/Game/UIMenuResult/FontScore").GetComponent<exSpriteFont>();
		fontHighScore = GameObject.Find("/Game/UIMenuResult/FontHighscore").GetComponent<exSpriteFont>();
		
		// A missing "Sound" key defaults to 1, so sound starts on at first launch.
		GloVar.isSoundOn	= PlayerPrefs.GetInt("Sound",1)==1;
		
		// The GloVar flag is static, so the clip list is loaded only once per run however many
		// times Awake runs.
		if(!GloVar.isSoundLoad) {
			GloVar.isSoundLoad = true;
			AudioManager.Load(new string[] {"bgm", "button", "bang", "bomb", "drop", "coin", "rocket", "protection", "birdfly", "plane"});
		}
		
		// Only CloseTutorial writes IsTutorial as 1, so the tutorial opens automatically at each
		// round start until the player has closed it once.
		if (PlayerPrefs.GetInt("IsTutorial",0)==0) GloVar.isTutorialOn = true;
		#region PocketLeague
		plMenuResult = GameObject.Find("/Game/PLUIMenuResult");
		plMenuFontScore = GameObject.Find("/Game/PLUIMenuResult/FontScore").GetComponent<exSpriteFont>();
		#endregion
	}
	
	/// <summary>
	/// Runs after Awake, so every reference used here is already set.
	/// </summary>
	public virtual void  Start()
	{
		if (!GloVar.isLoadAds) {
			GloVar.isLoadAds = true;
		}
		
		//Start Game Background Music
		AudioManager.PlayMusic("bgm");
		//Button Events
		btnGameCenter.AddClickEvent(ClickGameCenter);
		btnFreeGames.AddClickEvent(ClickFreeGames);
		btnFreeGames.active = false;
		btnSoundOn.AddClickEvent(ClickSound);
		btnPauseSoundOn.AddClickEvent(ClickSound);
		btnSoundOff.AddClickEvent(ClickSound);
		btnPauseSoundOff.AddClickEvent(ClickSound);
		
		// A missing key reads as 0, which InitGame and UpdateScore treat as no high score yet and
		// hide the progress bird.
		GloVar.highScore= PlayerPrefs.GetInt("Player HighScore");
		
		btnPause.AddClickEvent(PauseGame);
        btnResume.AddClickEvent(ResumeGame);
        btnRestart.AddClickEvent(RestartGame);
        btnResultRestart.AddClickEvent(RestartGame);
        btnMenu.AddClickEvent(BackToMenu);
        btnResultMenu.AddClickEvent(BackToMenu);
		btnResultGameCenter.AddClickEvent(ClickGameCenter);
		btnOK.AddClickEvent(CloseTutorial);
		btnTutorial.AddClickEvent(OpenTutorial);
		
		// Restores whatever scene name GloVar last held; any value other than "Game" shows the
		// main menu.
		SetScene(GloVar.currentScene);
		
		//Set Audio Button
		if (GloVar.isSoundOn == false){
			//Off Music
			AudioManager.SetMusicVolume(0);
			AudioManager.SetSoundVolume(0);
			
			btnSoundOn.gameObject.SetActive(false);
			btnPauseSoundOn.gameObject.SetActive(false);
			btnSoundOff.gameObject.SetActive(true);
			btnPauseSoundOff.gameObject.SetActive(true);
		}
		else {
			//ON Music
			AudioManager.SetMusicVolume(1);
			AudioManager.SetSoundVolume(1);

			btnSoundOn.gameObject.SetActive(true);
			btnPauseSoundOn.gameObject.SetActive(true);
			btnSoundOff.gameObject.SetActive(false);
			btnPauseSoundOff.gameObject.SetActive(false);
		}
		
		btnGameCenter.gameObject.SetActive(false);
		btnResultGameCenter.gameObject.SetActive(false);
		
		// The parameterless PlayGame overload is the one that matches these callbacks, so starting
		// from PLController plays no click sound.
		PLController.Instance.OnClickGuestButton = PlayGame;
		PLController.Instance.OnStartGame = PlayGame;
		PLController.Instance.OnCompleteLogout = ResetGame;
	}

    public virtual void Update()
    {
		// Only on Android, and only while the main menu root is active, since GameObject.Find
		// returns null for an inactive object.
		if (Application.platform == RuntimePlatform.Android) {
			// The Esc flag keeps the exit prompt from stacking while one is open. The almost-zero
			// time scale freezes the menu without stopping time entirely.
			if (!AdManager.Esc && GameObject.Find("/Main")!=null && Input.GetKeyDown(KeyCode.Escape)) {
				string[] vals = {"Yes","No"};
				AdManager.BuyConsume("Exit Game","Confirm?",vals);
				AdManager.Esc = true;
				Time.timeScale = 0.0001f;
			};
		}
    }
		
    /// <summary>
    /// Stores the name in GloVar.currentScene first, which ClickSound reads to choose the music
    /// volume. Entering "Game" halves the music and calls InitGame, so each switch into the game
    /// starts a fresh round.
    /// </summary>
    public virtual void  SetScene(string sceneName)
    {
        GloVar.currentScene = sceneName;

        switch (sceneName)
        {
            case "Main":

                menuGame.SetActive(false);
				menuMain.SetActive(true);
				AudioManager.SetMusicVolume(1);

                break;

            case "Game":

                menuGame.SetActive(true);
				menuMain.SetActive(false);
				AudioManager.SetMusicVolume(0.5f);
				InitGame();

                break;

            default:
				//same as main
				menuGame.SetActive(false);
                menuMain.SetActive(true);
				AudioManager.SetMusicVolume(1);
                break;
        }
    }
	
	public virtual void ResetGame()
	{
		// Cleared before the switch so PlayerController.FixedUpdate stops moving the bird.
		GloVar.isPlaying = false;
		SetScene("Main");
	}
	
	public virtual void PlayGame()
	{
		SetScene("Game");
	}
	
	public virtual void PlayGame(Button btn)
	{
		AudioManager.PlaySound("button");
        SetScene("Game");
	}
	
	public virtual void ClickGameCenter(Button btn)
	{
	}

	public virtual void UpdateGameCenterHighscore()
	{
	}
	
	public virtual void ClickFreeGames(Button btn)
	{
		AudioManager.PlaySound("button");
	}
	
	/// <summary>
	/// Chooses by the clicked button's name: both on-buttons are named BtnSoundOn per their Awake
	/// paths, so either one turns sound off, and any other button turns it on.
	/// </summary>
	public virtual void ClickSound(Button btn)
	{
		AudioManager.PlaySound("button");
		if (btn.name == "BtnSoundOn") {
			GloVar.isSoundOn = false;
			PlayerPrefs.SetInt("Sound",0);
			
			btnSoundOn.gameObject.SetActive(false);
			btnPauseSoundOn.gameObject.SetActive(false);
			btnSoundOff.gameObject.SetActive(true);
			btnPauseSoundOff.gameObject.SetActive(true);
			
			//Off Music
			AudioManager.SetMusicVolume(0);
			AudioManager.SetSoundVolume(0);
			
		} else {
			GloVar.isSoundOn = true;
			PlayerPrefs.SetInt("Sound",1);
			
			btnSoundOn.gameObject.SetActive(true);
			btnPauseSoundOn.gameObject.SetActive(true);
			btnSoundOff.gameObject.SetActive(false);
			btnPauseSoundOff.gameObject.SetActive(false);

			//On Music
			if (GloVar.currentScene == "Main")
				AudioManager.SetMusicVolume(1);
			else 
				AudioManager.SetMusicVolume(0.5f);
			AudioManager.SetSoundVolume(1);
		}
		
	}
	
	/// <summary>
	/// Resets all overlays, the time scale and the round state before delegating to GameManager and
	/// PlayerController. RestartGame calls it directly from the pause and result menus, so it must
	/// undo anything those left behind, such as a time scale of 0.
	/// </summary>
	public virtual void InitGame()
	{
		menuPause.SetActive(false);
		menuResult.SetActive(false);
		menuTutorial.SetActive(false);
		#region PocketLeague
		plMenuResult.SetActive(false);
		#endregion
		
		Time.timeScale = 1;
		GloVar.isPlaying = true;
		GloVar.isBetweenResult = false;
		
		GloVar.currentScore = 0;
		GloVar.currentLife = 3;
		fontGameScore.text = "0";
		
		// Comes after isPlaying is set true, which OpenTutorial's guard requires; called earlier
		// it would return without showing anything.
		if (GloVar.isTutorialOn)
			OpenTutorial(null);
		
		// The progress bird starts at x 0; UpdateScore moves it toward 320 as the score nears the
		// high score.
		if (GloVar.highScore > 0) {
			displayPosition.SetActive(true);
			displayBird.SetActive(true);
			
			Vector3 newPos = displayBird.transform.localPosition;
			newPos.x = 0;
			displayBird.transform.localPosition = newPos;
		} else {
			displayPosition.SetActive(false);
			displayBird.SetActive(false);
		}
		
		gameManager.InitGame();
		playerController.InitGame();
	}
	
	
	/// <summary>
	/// Returns once the result menu is up or while play is already stopped, so it cannot stack over
	/// a pause or another tutorial. A null button means the automatic open from InitGame and skips
	/// the click sound.
	/// </summary>
	public virtual void OpenTutorial(Button btn)
	{
		if(menuResult.activeSelf || !GloVar.isPlaying) return;
		if (btn) AudioManager.PlaySound("button");
		
		Time.timeScale = 0;
		menuTutorial.SetActive(true);
		GloVar.isPlaying = false;
	}
	
	/// <summary>
	/// Always resumes play; the first close also stores IsTutorial so later rounds skip the
	/// automatic tutorial.
	/// </summary>
	public virtual void CloseTutorial(Button btn)
	{
		AudioManager.PlaySound("button");

		Time.timeScale = 1;
		menuTutorial.SetActive(false);
		GloVar.isPlaying = true;
		
		if (GloVar.isTutorialOn) {
			GloVar.isTutorialOn = false;
			PlayerPrefs.SetInt("IsTutorial",1);
		};
	}
	
	/// <summary>
	/// Same guard as OpenTutorial, so a pause cannot open over the result menu or a tutorial.
	/// </summary>
	public virtual void PauseGame(Button btn)
    {
		if(menuResult.activeSelf || !GloVar.isPlaying) return;
		AudioManager.PlaySound("button");

		Time.timeScale = 0;
		menuPause.SetActive(true);
		GloVar.isPlaying = false;
		
		#region PocketLeague
		// Restart and Menu show only in the Default gameplay mode, so other PLController modes
		// leave just resume and the sound toggle.
		btnRestart.gameObject.SetActive(PLController.Instance.gameplayMode == PLController.GameplayMode.Default);
		btnMenu.gameObject.SetActive(PLController.Instance.gameplayMode == PLController.GameplayMode.Default);
		#endregion
    }

    public virtual void ResumeGame(Button btn)
    {
		AudioManager.PlaySound("button");

		Time.timeScale = 1;
        menuPause.SetActive(false);
		GloVar.isPlaying = true;
    }

    /// <summary>
    /// InitGame hides the pause and result menus and restores the time scale, so the same handler
    /// serves both menus.
    /// </summary>
    public virtual void RestartGame(Button btn)
    {
		AudioManager.PlaySound("button");
		InitGame();
    }

    public virtual void BackToMenu(Button btn)
    {
		AudioManager.PlaySound("button");

		// The main menu runs at normal time, while pause and results leave the time scale at 0.
		Time.timeScale = 1;
        GloVar.isPlaying = false;
        SetScene("Main");
		
		#region PocketLeague
		PLController.Instance.TogglePocketLeagueButton(true);
		#endregion
    }

    /// <summary>
    /// Started by PlayerController.Falldown. WaitForSeconds counts scaled time while the time scale
    /// is still 1, so the fall plays out for a second with isBetweenResult set before time is
    /// frozen and a result menu appears.
    /// </summary>
    public virtual IEnumerator GameOver()
    {
		GloVar.isPlaying = false;
		GloVar.isBetweenResult = true;
		yield return new WaitForSeconds(1);
		GloVar.isBetweenResult = false;
				
		ScreenFade.Fade(Color.black,1,0,0.5f);
        menuPause.SetActive(false);
		
		Time.timeScale = 0;
		
		// The float score is cast to int, which truncates: 41.7 is saved as 41.
		if (GloVar.currentScore > GloVar.highScore) {
			PlayerPrefs.SetInt("HighScoreNeedUpload",1);
			PlayerPrefs.SetInt("Player HighScore",(int)GloVar.currentScore);
			GloVar.highScore = (int)GloVar.currentScore;
		}
		UpdateGameCenterHighscore();
        
		#region PocketLeague
		// Non-Default modes report the floored score to PLController and show the PocketLeague
		// result menu; the Default mode shows score and high score in the regular one.
		if(PLController.Instance.gameplayMode != PLController.GameplayMode.Default){
			plMenuFontScore.text = ""+ Mathf.Floor(GloVar.currentScore);
			PLController.Instance.EndGame(Mathf.Floor(GloVar.currentScore));
			Debug.Log("CALL Game Over");
			plMenuResult.SetActive(true);
			PLController.Instance.ToggleGameOverButton(true, 0, -0.5f);
		} else {
			fontScore.text = ""+ Mathf.Floor(GloVar.currentScore);
			fontHighScore.text = ""+ Mathf.Floor(GloVar.highScore);
			Debug.Log("CALL Game Over2");
			menuResult.SetActive(true);
		}
		#endregion
    }
	
	/// <summary>
	/// Adds to the float score and shows it floored. With a positive high score the bird's x is
	/// score divided by high score, scaled to 0..320: 50 against 200 gives 0.25 × 320 = 80, and any
	/// score past the high score clamps at 320. The highScore check also keeps the division from
	/// using zero.
	/// </summary>
	public virtual void UpdateScore(float addScore)
	{
		GloVar.currentScore += addScore;
		fontGameScore.text = ""+ Mathf.Floor(GloVar.currentScore);
	
		if (GloVar.highScore > 0) {
			Vector3 newPos = displayBird.transform.localPosition;
	        newPos.x = Mathf.Clamp((GloVar.currentScore / GloVar.highScore) * 320,0,320); 
			displayBird.transform.localPosition = newPos;
		}
	}
}
