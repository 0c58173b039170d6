/*
 * Runs the league front end as one persistent Unity object: it tracks which page is showing,
 * handles login choice and remembered usernames, shows pop-up dialogs, and routes results from
 * PLEngine jobs to handlers. Awake keeps a single instance across scene loads, and Start calls
 * Initialize, which sets defaults, finds scene objects by name or tag, wires buttons through
 * IOManager and subscribes handlers to PLEngine events. Navigation is kept in currentPage and
 * previousPage through SetCurrentPage; Update's Escape handling and Error both branch on
 * currentPage. Every engine error event subscribed here goes to Error, which opens the shared
 * pop-up; each dialog adds listeners to its buttons and HideDialog clears them before the next
 * one. Guest, User and Vip set isMember, world and gameplayMode, and ResetVariables puts them
 * back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class PLController : MonoBehaviour 
{
    /// <summary>
    /// The screen the player is on; set only through SetCurrentPage, so the page before it is kept
    /// in previousPage.
    /// </summary>
    public enum Page
    {
        None, Main, Guest, LoginUser, LoginVip, Register, Loading, Profile,
        QuickMatchStartingGame, QuickMatchGame, GroupChallengeStartingGame, GroupChallengeGame,
        TournamentStartingGame, TournamentGame, PracticeStartingGame, PracticeGame, ReturningToPocketLeague,
        Info, NotificationData, History, Friend, FriendProfile
    }

    /// <summary>
    /// Default is a round outside the league, as a guest plays it. Any other mode makes the game
    /// treat the round as a league round.
    /// </summary>
    public enum GameplayMode
    {
        None, Default, QuickMatch, GroupChallenge, Tournament, Practice
    }

    /// <summary>
    /// Set by the first instance's Awake; any later copy destroys itself, so this always points at
    /// the surviving object.
    /// </summary>
    public static PLController Instance;

    /// <summary>
    /// Only one step of history is kept: BackToLoginPage and Escape on the friend profile page read
    /// previousPage to decide where to return.
    /// </summary>
    public Page currentPage;
    public Page previousPage;
    /// <summary>
    /// Guest sets Default, ResetVariables sets None; the other modes are not assigned in the code
    /// shown here.
    /// </summary>
    public GameplayMode gameplayMode;
    //Version
    string version;
    //User
    GameObject pocketLeagueBackgroundObject;
    GameObject eventSystem;
    GameObject pocketLeagueButtonObject;
    GameObject popUpObject;
    GameObject popUpYesButtonObject;
    GameObject popUpNoButtonObject;
    GameObject popUpOkayButtonObject;
    GameObject popUpDialogTextObject;
    GameObject loadingPageObject;
    GameObject loadingPageHeaderTextObject;
    GameObject loadingPageInfoTextObject;
    GameObject loadingPageLoadingBarObject;
    GameObject loadingWheelPageObject;
    GameObject loadingWheelObject; 
    GameObject loadingWheelBackgroundObject;
    GameObject gameOverObject;
    GameObject gameOverButtonObject;
    /// <summary>
    /// Slider component cached from the loading bar object in SetupLoadingPage.
    /// </summary>
    Slider loadingPageLoadingBar;
    //Login
    bool rememberUsername;
    bool doneLoginRequest;
    bool doneButtonAvailabilityRequest;
    bool doneProfileRequest;
    bool doneNotificationRequest;
    /// <summary>
    /// Set true by every call to Error and cleared in Initialize.
    /// </summary>
    bool errorLoading;
    //Loading Wheel
    float infoPageLoadingWheelXPos;
    float infoPageLoadingWheelYPos;
    float playPageLoadingWheelXPos;
    float playPageLoadingWheelYPos;
    float rankPageLoadingWheelXPos;
    float rankPageLoadingWheelYPos;
    float friendPageLoadingWheelXPos;
    float friendPageLoadingWheelYPos;
    float friendProfilePageLoadingWheelXPos;
    float friendProfilePageLoadingWheelYPos;


    //Play
    //Login
    string username;
    string password;
    string platform;
    /// <summary>
    /// Held as the text "True" or "False" rather than a bool; GetIsMember compares it to "True"
    /// exactly.
    /// </summary>
    string isMember;
    /// <summary>
    /// Starts as "POCKET"; Vip appends "-M", giving "POCKET-M", and ResetVariables restores
    /// "POCKET".
    /// </summary>
    public string world;
    string error;
    //Register
    string nickname;
    string mobile;
    string email;
    string birthDate;
    string country;
    bool acceptTerm;
    /// <summary>
    /// Initialize starts the date at day 1, month 1, year 1900.
    /// </summary>
    int day;
    int month;
    int year;
    bool toggleIsOff;
    //Play
    int playButtonAvailabilityCheck;
    string score;
    string playTime;
    string gameID;
    string quickMatchBet;
    float playTimer;
    bool isPlaying;
    bool succesfullySubmitScore;
    //GroupChallenge
    int groupChallengeCount;
    int maxGroupChallengePages;
    int numberOfGroupChallengePerPage;
    int currentGroupChallengePage;
    /// <summary>
    /// Created empty in Initialize, as are the other row-number lists.
    /// </summary>
    List<int> groupChallengeRowNumber;
    int groupChallengeChosenRow;
    //Tournament
    int opponentCount;
    int maxOpponentPages;
    int numberOfOpponentPerPage;
    int currentOpponentPage;
    //Notification
    string notificationID;
    string notificationType;
    int notificationCount;
    int maxNotificationPages;
    int numberOfNotificationPerPage;
    int currentNotificationPage;
    List<int> notificationRowNumber;
    //News
    int newsCount;
    int maxNewsPages;
    int numberOfNewsPerPage;
    int currentNewsPage;
    //History
    int historyCount;
    int maxHistoryPages;
    int numberOfHistoryPerPage;
    int currentHistoryPage;
    List<int> historyRowNumber;
    //Friend
    int friendCount;
    int maxFriendPages;
    int numberOfFriendPerPage;
    int currentFriendPage;
    List<int> friendRowNumber;
    string userID;
    string friendRequestAlertMessage;
    int foundFriendIndex;
    //SearchUser in FriendPage
    string searchUserName;
    int searchUserCount;
    int maxSearchUserPages;
    int numberOfSearchUserPerPage;
    int currentSearchUserPage;
    List<int> searchUserRowNumber;
    //PersonalRank
    int personalRankCount;
    int maxPersonalRankPages;
    int numberOfPersonalRankPerPage;
    int currentPersonalRankPage;
    //FriendRank
    int friendRankCount;
    int maxFriendRankPages;
    int numberOfFriendRankPerPage;
    int currentFriendRankPage;
    //TopRank
    int topRankCount;
    int maxTopRankPages;
    int numberOfTopRankPerPage;
    int currentTopRankPage;

    //Callbacks
    public Action OnClickGuestButton;
    public Action OnStartGame;
    public Action OnCompleteSubmitScore;
    public Action OnCompleteLogout;
    public Action OnCompleteGame;

    /// <summary>
    /// The first instance survives scene loads. A later duplicate is destroyed at once, so its
    /// Start and Initialize never run and no handlers are subscribed twice.
    /// </summary>
    void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject);
            Debug.Log("Destroy Immediate");
        }else{
            Instance = this;

            DontDestroyOnLoad(gameObject);
            Debug.Log("Dont Destroy");
        }
    }

	// Use this for initialization
	void Start () {
        // Unity runs Awake on the objects loaded with this one before any Start, which the
        // Instance lookups inside Initialize depend on.
        Initialize();
    }
	
	// Update is called once per frame
	void Update () {
	
        // Escape acts as a back button chosen by the current page; pages not named below fall
        // through to the profile page.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(currentPage == Page.LoginUser || currentPage == Page.LoginVip)
            {
                CancelLogin();
            }
            else if(currentPage == Page.Guest)
            {
                BackToMainMenu();
            }
            else if(currentPage == Page.Loading || 
				currentPage == Page.QuickMatchGame ||
                currentPage == Page.QuickMatchStartingGame || 
                currentPage == Page.GroupChallengeGame ||
                currentPage == Page.GroupChallengeStartingGame ||
                currentPage == Page.PracticeGame ||
                currentPage == Page.PracticeStartingGame ||
                currentPage == Page.ReturningToPocketLeague|| 
                currentPage == Page.TournamentGame||
				currentPage == Page.TournamentStartingGame)
            {
                // On loading and in-game pages Escape only logs, so it cannot interrupt a load or
                // a round.
                Debug.Log("Loading");
            }
            else if(currentPage == Page.Register)
            {
                User();
            }
            else if(currentPage == Page.NotificationData)
            {
                BackToNotificationPage();
            }
            else if(currentPage == Page.History)
            {
                BackToHistoryPage();
            }
            else if(currentPage == Page.FriendProfile)
            {
                // The profile can be reached from a notification or from the friend list, and
                // previousPage picks which one to go back to.
                if(previousPage == Page.NotificationData)
                {
                    BackToNotificationPage();
                }else{
                    BackToFriendPage();
                }
            }
            else if(currentPage == Page.Main)
            {
                // Opens a native Android alert; the pressed button's label arrives later through
                // alertButtonClickedEvent, which Initialize points at QuitGame.
                EtceteraAndroid.showAlert("Quit","Do you want to quit?","Yes","No");
            }
            else{
                // Covers None, Profile, Info and Friend, which all lead back to the profile page.
                BackToProfilePage();
            }
        }
	}

    /// <summary>
    /// Receives the label of the pressed alert button; only "Yes", the label given in Update,
    /// quits, and any other answer is ignored.
    /// </summary>
    public void QuitGame(string _Text)
    {
           if (_Text == "Yes"){ 
                Application.Quit();
            }
    }

    /// <summary>
    /// Order matters here: fields get defaults first, then each Setup call finds its objects.
    /// Unity's Find and FindGameObjectWithTag only return active objects, so objects are found
    /// before the Setup steps and the last toggle hide them.
    /// </summary>
    void Initialize()
    {
        version = "0.1.0";
        // The RuntimePlatform enum name as text, for example "Android".
        platform = Application.platform.ToString();
        world = "POCKET";

        currentPage = Page.None;
        previousPage = Page.None;
        gameplayMode = GameplayMode.None;

        userID = string.Empty;
        gameID = string.Empty;
        playButtonAvailabilityCheck = 1;
        toggleIsOff = false;

        day = month = 1;
        year = 1900;

        rememberUsername = false;
        doneLoginRequest = false;
        doneButtonAvailabilityRequest = false;
        doneProfileRequest=false;
        doneNotificationRequest = false;

        errorLoading = false;

        // Wheel positions per page, in world units, as plain constants.
        infoPageLoadingWheelXPos = 1.5f;
        infoPageLoadingWheelYPos = -0.5f;
        playPageLoadingWheelXPos = 1.5f;
        playPageLoadingWheelYPos = -0.5f;
        rankPageLoadingWheelXPos = 2f;
        rankPageLoadingWheelYPos = -0.8f;
        friendPageLoadingWheelXPos = 0f;
        friendPageLoadingWheelYPos = 0f;
        friendProfilePageLoadingWheelXPos = 0f;
        friendProfilePageLoadingWheelYPos = -0.5f;

        // Page sizes: three rows for group challenges, opponents, notifications and history, one
        // for news, six for friends and searched users, four for each ranking.
        numberOfGroupChallengePerPage = 3;
        currentGroupChallengePage = 0;
        groupChallengeRowNumber = new List<int>();

        numberOfOpponentPerPage = 3;
        currentOpponentPage = 0;

        numberOfNotificationPerPage = 3;
        currentNotificationPage = 0;
        notificationRowNumber = new List<int>();

        numberOfNewsPerPage = 1;
        currentNewsPage = 0;

        numberOfHistoryPerPage = 3;
        currentHistoryPage = 0;
        historyRowNumber = new List<int>();

        numberOfFriendPerPage = 6;
        currentFriendPage = 0;
        friendRowNumber = new List<int>();

        numberOfPersonalRankPerPage = 4;
        currentPersonalRankPage = 0;

        numberOfFriendRankPerPage = 4;
        currentFriendRankPage = 0;

        numberOfTopRankPerPage = 4;
        currentTopRankPage = 0;

        numberOfSearchUserPerPage = 6;
        currentSearchUserPage = 0;
        searchUserRowNumber = new List<int>();
        searchUserName = string.Empty;

        // Looked up by object name, not tag, so both must be active in the scene at this point.
        pocketLeagueBackgroundObject = GameObject.Find("PocketLeagueBackground");
        eventSystem = GameObject.Find("PocketLeagueEventSystem");

        SetupAdvert();
        SetupPocketLeagueButton();
        SetupLoginPage();
        SetupRegisterPage();
        SetupPopUpDialog();
        SetupLoadingPage();
        SetupEngineCallbacks();
        SetupGameOverButton();
        // Starts in the main menu state: league background hidden, league buttons shown.
        // currentPage stays None until a button is pressed.
        TogglePocketLeague(false, true);

        // Routes the native quit alert's answer to QuitGame.
        EtceteraAndroidManager.alertButtonClickedEvent += QuitGame;

    }

    /// <summary>
    /// Each += adds another subscription, so this must run only once per instance. Several jobs
    /// share a handler: four game starts go to SucessfullyStartGame, four score submits go to
    /// CompleteSubmitScore, friend list and user search go to SetupFriendPage, four friend actions
    /// go to CompleteFriendRequest, and three rank pages go to SetupRankDataPage.
    /// </summary>
    void SetupEngineCallbacks()
    {
        //Login
        Debug.Log("Setting up Login Callbacks");
        PLEngine.Instance.OnLoginJobComplete += CompleteLoginRequest;
        PLEngine.Instance.OnButtonAvailabilityJobComplete += CompleteButtonAvailabilityRequest;
        PLEngine.Instance.OnProfileJobComplete += CompleteProfileRequest;
        PLEngine.Instance.OnLoginError += Error;
        PLEngine.Instance.OnButtonAvailabilityError += Error;
        PLEngine.Instance.OnProfileError += Error;

        //Play
        //QuickMatch
        Debug.Log("Setting up Play Callbacks");
        Debug.Log("Setting up QuickMatch Callbacks");
        PLEngine.Instance.OnRetrieveQuickMatchDetailsJobComplete += SetupQuickMatchPage;
        PLEngine.Instance.OnRetrieveQuickMatchDetailsError += Error;
        PLEngine.Instance.OnSearchQuickMatchJobComplete += SucessfullyStartGame;
        PLEngine.Instance.OnSearchQuickMatchError += Error;
        PLEngine.Instance.OnSubmitQuickMatchScoreJobComplete += CompleteSubmitScore;
        PLEngine.Instance.OnSubmitQuickMatchScoreError += Error;
        //GroupChallenge
        Debug.Log("Setting up GroupChallenge Callbacks");
        PLEngine.Instance.OnRetrieveGroupChallengeListJobComplete += SetupGroupChallengePage;
        PLEngine.Instance.OnRetrieveGroupChallengeListError += Error;
        PLEngine.Instance.OnPlayGroupChallengeGameJobComplete += SucessfullyStartGame;
        PLEngine.Instance.OnPlayGroupChallengeGameError += Error;
        PLEngine.Instance.OnSubmitGroupChallengeScoreJobComplete += CompleteSubmitScore;
        PLEngine.Instance.OnSubmitGroupChallengeScoreError += Error;
        //Tournament
        Debug.Log("Setting up Tournament Callbacks");
        PLEngine.Instance.OnRetrieveTournamentStatusJobComplete += SetupTournamentPage;
        PLEngine.Instance.OnRetrieveTournamentStatusError += Error;
        PLEngine.Instance.OnPlayTournamentGameJobComplete += SucessfullyStartGame;
        PLEngine.Instance.OnPlayTournamentGameError += Error;
        PLEngine.Instance.OnSubmitTournamentScoreJobComplete += CompleteSubmitScore;
        PLEngine.Instance.OnSubmitTournamentScoreError += Error;
        //Practice
        Debug.Log("Setting up Practice Callbacks");
        PLEngine.Instance.OnRetrievePracticeDetailsJobComplete += SetupPracticePage;
        PLEngine.Instance.OnRetrievePracticeDetailsError += Error;
        PLEngine.Instance.OnPlayPracticeGameJobComplete += SucessfullyStartGame;
        PLEngine.Instance.OnPlayPracticeGameError += Error;
        PLEngine.Instance.OnSubmitPlayPracticeTimeJobComplete += CompleteSubmitScore;
        PLEngine.Instance.OnSubmitPlayPracticeTimeError += Error;
        //ReturnToPocketLeague
        Debug.Log("Setting up StockCount Callbacks");
        PLEngine.Instance.OnRetrieveStockCountJobComplete += ReturnToPocketLeague;
        PLEngine.Instance.OnRetrieveStockCountError += Error;

        //MailBox
        //Notification
        Debug.Log("Setting up Notification Callbacks");
        // This is the login-time handler; ResetNotificationHandler swaps SetupNotificationPage
        // back to it.
        PLEngine.Instance.OnRetrieveNotificationJobComplete += CompleteNotificationRequest;
        PLEngine.Instance.OnRetrieveNotificationError += Error;
        //Notification Data
        Debug.Log("Setting up Notification Data Callbacks");
        PLEngine.Instance.OnRetrieveNotificationDataJobComplete += SetupNotificationDataPage;
        PLEngine.Instance.OnRetrieveNotificationDataError += Error;
        //News
        Debug.Log("Setting up News Callbacks");
        PLEngine.Instance.OnRetrieveNewsJobComplete += SetupNewsPage;
        PLEngine.Instance.OnRetrieveNewsError += Error;
        //History
        Debug.Log("Setting up History Callbacks");
        PLEngine.Instance.OnRetrieveHistoryJobComplete += SetupHistoryPage;
        PLEngine.Instance.OnRetrieveHistoryError += Error;

        //Friends
        //FriendList
        Debug.Log("Setting up Friend Callbacks");
        PLEngine.Instance.OnRetrieveFriendListJobComplete += SetupFriendPage;
        PLEngine.Instance.OnRetrieveFriendListError += Error;
        //SearchUser
        Debug.Log("Setting up SearchUser Callbacks");
        PLEngine.Instance.OnSearchUserJobComplete += SetupFriendPage;
        PLEngine.Instance.OnSearchUserError += Error;
        //AddFriend
        Debug.Log("Setting up AddFriend Callbacks");
        PLEngine.Instance.OnAddFriendJobComplete += CompleteFriendRequest;
        PLEngine.Instance.OnAddFriendError += Error;
        //DeleteFriend
        Debug.Log("Setting up DeleteFriend Callbacks");
        PLEngine.Instance.OnDeleteFriendJobComplete += CompleteFriendRequest;
        PLEngine.Instance.OnDeleteFriendError += Error;
        //AcceptFriend
        Debug.Log("Setting up AcceptFriend Callbacks");
        PLEngine.Instance.OnAcceptFriendJobComplete += CompleteFriendRequest;
        PLEngine.Instance.OnAcceptFriendError += Error;
        //RejectFriend
        Debug.Log("Setting up RejectFriend Callbacks");
        PLEngine.Instance.OnRejectFriendJobComplete += CompleteFriendRequest;
        PLEngine.Instance.OnRejectFriendError += Error;

        //Ranking
        //Ranking Data
        Debug.Log("Setting up Ranking Callbacks");
        PLEngine.Instance.OnRetrievePersonalRankPageJobComplete += SetupRankDataPage;
        PLEngine.Instance.OnRetrievePersonalRankPageError += Error;
        PLEngine.Instance.OnRetrieveFriendRankPageJobComplete += SetupRankDataPage;
        PLEngine.Instance.OnRetrieveFriendRankPageError += Error;
        PLEngine.Instance.OnRetrieveTopRankPageJobComplete += SetupRankDataPage;
        PLEngine.Instance.OnRetrieveTopRankPageError += Error;

        Debug.Log("Setting up Register Callbacks");
        PLEngine.Instance.OnRegisterJobComplete += CompleteRegister;
        PLEngine.Instance.OnRegisterError += Error;
    }

    /// <summary>
    /// Finds the advert object, gives it to PLAdvertManager, requests an advert, and makes the
    /// advert's button open its link through LoadAdvertLink.
    /// </summary>
    void SetupAdvert()
    {
        GameObject advertObject = GameObject.Find("PocketLeagueAdvert");
        PLAdvertManager.Instance.SetAdsObject(advertObject);
        PLAdvertManager.Instance.RetrieveAdvert();
        IOManager.Instance.SetCustomCallBack(advertObject.GetComponent<Button>(), PLAdvertManager.Instance.LoadAdvertLink);
    }

    /// <summary>
    /// Finds the main menu's league buttons by tag and points the guest, user and VIP buttons at
    /// Guest, User and Vip.
    /// </summary>
    void SetupPocketLeagueButton()
    {
        pocketLeagueButtonObject = GameObject.FindGameObjectWithTag("PocketLeague_Button");
        GameObject guestButtonObject = GameObject.FindGameObjectWithTag("PocketLeague_GuestButton");
        GameObject userButtonObject = GameObject.FindGameObjectWithTag("PocketLeague_UserButton");
        GameObject vipButtonObject = GameObject.FindGameObjectWithTag("PocketLeague_VipButton");
        Button guestButton = guestButtonObject.GetComponent<Button>();
        Button userButton = userButtonObject.GetComponent<Button>();
        Button vipButton = vipButtonObject.GetComponent<Button>();

        IOManager.Instance.SetCustomCallBack(guestButton, Guest);
        IOManager.Instance.SetCustomCallBack(userButton, User);
        IOManager.Instance.SetCustomCallBack(vipButton, Vip);
    }

    /// <summary>
    /// Plays without logging in: both the league background and its buttons are hidden and control
    /// passes to the game through OnClickGuestButton. Escape from here runs BackToMainMenu.
    /// </summary>
    void Guest()
    {

        SetCurrentPage(Page.Guest);
        Debug.Log("Guest Button Clicked");
        isMember = "False";
        gameplayMode = GameplayMode.Default;
        TogglePocketLeague(false, false);
        ToggleLoadingPage(false);

        if(OnClickGuestButton != null)
            OnClickGuestButton();
    }
    /// <summary>
    /// isMember must be set before GetRememberUsername, because that method picks the user or VIP
    /// keys and controls from GetIsMember.
    /// </summary>
    void User()
    {
        Debug.Log("User Button Clicked");
        SetCurrentPage(Page.LoginUser);
        isMember = "False";
        TogglePocketLeague(true, false);
        ToggleLoadingPage(false);
        ChangeScene("LoginAsUserPage");
        GetRememberUsername();
    }
    void Vip()
    {
        Debug.Log("Vip Button Clicked");
        SetCurrentPage(Page.LoginVip);
        isMember = "True";
        // Appends to the current value each time, so ResetVariables or BackToLoginPage must be the
        // route back rather than another call here.
        world = world + "-M";
        TogglePocketLeague(true, false);
        ToggleLoadingPage(false);
        ChangeScene("LoginAsVipPage");
        GetRememberUsername();
    }

    /// <summary>
    /// Copies the given flag; CheckRememberUsername later reads it to save or delete the stored
    /// username.
    /// </summary>
    void RememberUsername(bool _remember)
    {
        if(_remember == true)
        {
            rememberUsername = true;
        }else{
            rememberUsername = false;
        }
    }

    /// <summary>
    /// Needs username already filled in, since that is the value saved. When remembering, the saved
    /// REMEMBERME value is the toggle's state as text, such as "True"; when not, the keys for the
    /// current account type are deleted.
    /// </summary>
    void CheckRememberUsername()
    {
        Debug.Log("Checking RememberUsername");
        if(rememberUsername == true)
        {
            if(GetIsMember() == true)
            {
                PlayerPrefs.SetString("VIP_USERNAME", username);
                PlayerPrefs.SetString("VIP_REMEMBERME", PageManager.Instance.GetToggleGameObject("Vip_RememberMe_Toggle").toggleRef.isOn.ToString());
            }else{
                PlayerPrefs.SetString("USER_USERNAME", username);
                PlayerPrefs.SetString("USER_REMEMBERME", PageManager.Instance.GetToggleGameObject("User_RememberMe_Toggle").toggleRef.isOn.ToString());
            }
        }
        else{
            if(GetIsMember() == true)
            {
                //Remove PlayerPrefs
                if(PlayerPrefs.HasKey("VIP_USERNAME"))
                {
                    PlayerPrefs.DeleteKey("VIP_USERNAME");
                }
                if(PlayerPrefs.HasKey("VIP_REMEMBERME"))
                {
                    PlayerPrefs.DeleteKey("VIP_REMEMBERME");
                }
            }else{
                //Remove PlayerPrefs
                if(PlayerPrefs.HasKey("USER_USERNAME"))
                {
                    PlayerPrefs.DeleteKey("USER_USERNAME");
                }
                if(PlayerPrefs.HasKey("USER_REMEMBERME"))
                {
                    PlayerPrefs.DeleteKey("USER_REMEMBERME");
                }
            }
        }
        Debug.Log("Save");
        // Writes the PlayerPrefs changes to disk.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Only fills fields when keys exist. With no saved keys, the input field and toggle keep
    /// whatever they already show. The remember flag then follows this page's toggle, since both
    /// login pages' toggles set it.
    /// </summary>
    void GetRememberUsername()
    {
        Debug.Log("Getting Remember Username");
        if(GetIsMember() == true)
        {
            if(PlayerPrefs.HasKey("VIP_USERNAME"))
            {
                Debug.Log("Found username");
                PageManager.Instance.GetInputfieldGameObject("Vip_Username_InputField").inputFieldRef.text = PlayerPrefs.GetString("VIP_USERNAME");
                Debug.Log(PlayerPrefs.GetString("VIP_USERNAME"));
            }
            if(PlayerPrefs.HasKey("VIP_REMEMBERME"))
            {
                Debug.Log("Found RememberMe");
                PageManager.Instance.GetToggleGameObject("Vip_RememberMe_Toggle").toggleRef.isOn = true;
            }
            // Read after the toggle may have been switched on above, so the flag matches what the
            // page shows.
            rememberUsername = PageManager.Instance.GetToggleGameObject("Vip_RememberMe_Toggle").toggleRef.isOn;
        }else{
            if(PlayerPrefs.HasKey("USER_USERNAME"))
            {
                PageManager.Instance.GetInputfieldGameObject("User_Username_InputField").inputFieldRef.text = PlayerPrefs.GetString("USER_USERNAME");
            }
            if(PlayerPrefs.HasKey("USER_REMEMBERME"))
            {
                PageManager.Instance.GetToggleGameObject("User_RememberMe_Toggle").toggleRef.isOn = true;
            }
            rememberUsername = PageManager.Instance.GetToggleGameObject("User_RememberMe_Toggle").toggleRef.isOn;
        }
    }

    /// <summary>
    /// Finds every part of the pop-up while it is active, then hides it until a dialog is needed.
    /// </summary>
    void SetupPopUpDialog()
    {
        popUpObject = GameObject.FindGameObjectWithTag("PocketLeague_PopUp_Dialog");
        popUpYesButtonObject = GameObject.FindGameObjectWithTag("PocketLeague_PopUp_Yes_Button");
        popUpNoButtonObject = GameObject.FindGameObjectWithTag("PocketLeague_PopUp_No_Button");
        popUpOkayButtonObject = GameObject.FindGameObjectWithTag("PocketLeague_PopUp_Okay_Button");
        popUpDialogTextObject = GameObject.FindGameObjectWithTag("PocketLeague_PopUp_Dialog_Text");
        TogglePopUpDialog(false);
    }

    /// <summary>
    /// Only the dialog root is checked for null; the button and text objects are used directly by
    /// the show and hide methods.
    /// </summary>
    void TogglePopUpDialog(bool _show)
    {
        if(popUpObject != null)
        {
            if(_show == true)
            {
                popUpObject.SetActive(true);
            }else{
                popUpObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows just the Okay button. The listener is added, not replacing earlier ones, so each
    /// callback passed here must lead to HideDialog; BackToLoginPage and BackToProfilePage both
    /// start with it.
    /// </summary>
    void ShowAlertDialog(string _dialogText, Action _okayCallBack)
    {
        TogglePopUpDialog(true);
        popUpOkayButtonObject.SetActive(true);
        popUpYesButtonObject.SetActive(false);
        popUpNoButtonObject.SetActive(false);
         
        Button okayButton = popUpOkayButtonObject.GetComponent<Button>();
        popUpDialogTextObject.GetComponent<Text>().text = _dialogText;

        okayButton.onClick.AddListener(()=>{
            _okayCallBack();
        });
    }

    /// <summary>
    /// Shows the Yes and No buttons only. The local named okayButton is the Yes button; as with the
    /// alert, listeners are added, and HideDialog removes them.
    /// </summary>
    void ShowConfirmationDialog(string _dialogText, Action _yesCallBack, Action _noCallBack)
    {
        TogglePopUpDialog(true);
        popUpOkayButtonObject.SetActive(false);
        popUpYesButtonObject.SetActive(true);
        popUpNoButtonObject.SetActive(true);

        Button okayButton = popUpYesButtonObject.GetComponent<Button>();
        Button noButton = popUpNoButtonObject.GetComponent<Button>();
        popUpDialogTextObject.GetComponent<Text>().text = _dialogText;

        okayButton.onClick.AddListener(()=>{
            _yesCallBack();
        });

        noButton.onClick.AddListener(()=>{
            _noCallBack();
        });
    }

    /// <summary>
    /// Turns all three buttons back on, drops every listener, empties the text and hides the
    /// dialog; the next Show call sets which buttons appear.
    /// </summary>
    void HideDialog()
    {
        popUpOkayButtonObject.SetActive(true);
        popUpYesButtonObject.SetActive(true);
        popUpNoButtonObject.SetActive(true);

        Button okayButton = popUpOkayButtonObject.GetComponent<Button>();
        Button yesButton = popUpYesButtonObject.GetComponent<Button>();
        Button noButton = popUpNoButtonObject.GetComponent<Button>();

        okayButton.onClick.RemoveAllListeners();
        noButton.onClick.RemoveAllListeners();
        yesButton.onClick.RemoveAllListeners();

        popUpDialogTextObject.GetComponent<Text>().text = string.Empty;
        TogglePopUpDialog(false);
    }

    /// <summary>
    /// Finds the loading wheel and loading page parts by tag and caches the bar's Slider, then
    /// hides both and resets the page.
    /// </summary>
    void SetupLoadingPage()
    {
        loadingWheelPageObject = GameObject.FindGameObjectWithTag("PocketLeague_LoadingWheelPage");
        loadingWheelObject = GameObject.FindGameObjectWithTag("PocketLeague_LoadingWheel");
        loadingWheelBackgroundObject = GameObject.FindGameObjectWithTag("PocketLeague_LoadingWheelBackground");
        loadingPageObject = GameObject.FindGameObjectWithTag("PocketLeague_LoadingPage");
        loadingPageHeaderTextObject = GameObject.FindGameObjectWithTag("PocketLeague_LoadingPage_Header_Text");
        loadingPageInfoTextObject = GameObject.FindGameObjectWithTag("PocketLeague_LoadingPage_Info_Text");
        loadingPageLoadingBarObject = GameObject.FindGameObjectWithTag("PocketLeague_LoadingPage_LoadingBar");
        loadingPageLoadingBar = loadingPageLoadingBarObject.GetComponent<Slider>();
        ToggleLoadingWheel(false, false, 0f, 0f);
        ToggleLoadingPage(false);
        ResetLoadingPage();
    }

    /// <summary>
    /// Example: from LoginVip to Loading gives previous LoginVip and current Loading; calling it
    /// again with previousPage swaps them back, as BackToLoginPage does.
    /// </summary>
    void SetCurrentPage(Page _page)
    {
        previousPage = currentPage;
        currentPage = _page;
    }

    /// <summary>
    /// Hides the page shown before and shows the named one, with the menu that holds it.
    /// </summary>
    void ChangeScene(string _pageName)
    {
        PageManager.Instance.HidePage();
        PageManager.Instance.ShowPage(_pageName);
    }

    /// <summary>
    /// The league's pages and the main menu's league buttons are switched separately.
    /// </summary>
    void TogglePocketLeague(bool _showLeague, bool _showButtons)
    {
        pocketLeagueBackgroundObject.SetActive(_showLeague);
        TogglePocketLeagueButton(_showButtons);
    }

    public void TogglePocketLeagueButton(bool _show)
    {
        pocketLeagueButtonObject.SetActive(_show);
    }

    /// <summary>
    /// Deactivating the event system object stops all UI input until it is turned back on.
    /// </summary>
    void ToggleEventSystem(bool _enable)
    {
        eventSystem.SetActive(_enable);
    }

    /// <summary>
    /// Any value other than exactly "True", including null, counts as not a member.
    /// </summary>
    bool GetIsMember()
    {
        return isMember == "True";
    }

    /// <summary>
    /// Forgets the last login. world goes back to "POCKET", since Vip() extends it.
    /// </summary>
    void ResetVariables()
    {
        username = string.Empty;
        password = string.Empty;
        isMember = "False";
        world = "POCKET";
        gameplayMode = GameplayMode.None;
        gameID = string.Empty;
        playButtonAvailabilityCheck = 1;
        toggleIsOff = false;

        // Also returns the notification completion to its login-time handler.
        ResetNotificationHandler();
    }

    /// <summary>
    /// The next login waits for its notification request again, so the completion goes back to
    /// the done flag that LoadingPage moved to SetupNotificationPage.
    /// </summary>
    void ResetNotificationHandler()
    {
        PLEngine.Instance.OnRetrieveNotificationJobComplete -= SetupNotificationPage;
        PLEngine.Instance.OnRetrieveNotificationJobComplete -= CompleteNotificationRequest;
        PLEngine.Instance.OnRetrieveNotificationJobComplete += CompleteNotificationRequest;
    }

    /// <summary>
    /// The game-over button is found while active, wired to return to the league, then hidden
    /// until a league round ends.
    /// </summary>
    void SetupGameOverButton()
    {
        // Found by tag while still active, then hidden by the ToggleGameOverButton call below.
        gameOverObject = GameObject.FindGameObjectWithTag("PocketLeague_GameOver");
        gameOverButtonObject = GameObject.FindGameObjectWithTag("PocketLeague_GameOver_Button");
        // The button starts GetStockCount, whose completion event ReturnToPocketLeague is
        // subscribed to in SetupEngineCallbacks.
        IOManager.Instance.SetCustomCallBack(gameOverButtonObject.GetComponent<Button>(), GetStockCount);
        ToggleGameOverButton(false, 0, 0);
    }

    /// <summary>
    /// The button is moved to the given position only when it is shown. The z value is kept.
    /// </summary>
    public void ToggleGameOverButton(bool _show, float _x, float _y)
    {
        gameOverObject.SetActive(_show);
        if(_show == true)
        {
            // Example: showing at (2, -1) with the button at z 5 places it at (2, -1, 5).
            gameOverButtonObject.transform.position = new Vector3(_x, _y, gameOverButtonObject.transform.position.z);
        }
    }

    /// <summary>
    /// Every engine error ends here. errorLoading stops the loading stages. A failed registration
    /// turns input back on, which a retry switched off, and offers a retry; a failed login goes
    /// back to its login page, and anything else goes back to the profile page.
    /// </summary>
    void Error(string _message)
    {
        Debug.Log("Error: " + _message);
        // Kept in a field so the dialog text below can use it.
        error = _message;
        errorLoading = true;
        ToggleLoadingWheel(false);
        ToggleLoadingPage(false);

        if(currentPage == Page.Register)
        {
            ToggleEventSystem(true);
            // A message "Timeout" becomes "Timeout. Try again?"; Yes calls RetrySubmittion and No
            // calls BackToRegisterPage.
            ShowConfirmationDialog(error + ". Try again?", RetrySubmittion, BackToRegisterPage);
        }
        else if(currentPage == Page.Loading)
        {
            // Loading only follows a login attempt, so the alert's Okay leads back to the login
            // page.
            ShowAlertDialog(error, BackToLoginPage);
        }
        else
        {
            ShowAlertDialog(error, BackToProfilePage);
        }
    }

    /// <summary>
    /// previousPage is the login page that started the loading. Vip() is not called again, because
    /// it would extend world once more.
    /// </summary>
    void BackToLoginPage()
    {
        // Dialog listeners are cleared before navigating, so the same Okay button does not keep
        // this callback.
        HideDialog();
        ResetNotificationHandler();
        SetCurrentPage(previousPage);
        // Any previous page other than LoginVip, including an unexpected one, opens the user login
        // page.
        if(currentPage == Page.LoginVip)
        {
            ChangeScene("LoginAsVipPage");
        }else{
            ChangeScene("LoginAsUserPage");
        }
    }

    /// <summary>
    /// Clears the login state, hides the league, shows its buttons again, records Main, then tells
    /// the game the player has logged out.
    /// </summary>
    void BackToMainMenu()
    {
        HideDialog();
        ResetVariables();
        TogglePocketLeague(false, true);
        SetCurrentPage(Page.Main);

        if(OnCompleteLogout != null)
            OnCompleteLogout();
    }

    /// <summary>
    /// Also used by Escape on most pages and by error dialogs outside registration and loading.
    /// </summary>
    void BackToProfilePage()
    {
        HideDialog();
        SetCurrentPage(Page.Profile);
        ChangeScene("ProfilePage");
    }

}
