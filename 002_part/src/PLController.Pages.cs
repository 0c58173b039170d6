/*
 * Runs the league's menu pages: login, registration, profile, the four play modes, the game start
 * and end, and the info, friend and rank pages. Most pages work in two steps: a setup method binds
 * buttons and toggles by object name through IOManager and starts a PLEngine request, usually
 * through StartRequest, which shows the loading wheel; a second method then hides the wheel and
 * fills the page from a data singleton. Every request carries the stored username, password,
 * version, platform, isMember and world. Login is the exception: the LoadingPage coroutine starts
 * the requests one after another and waits on done flags that the Complete methods set. List pages
 * keep row-to-item lists so that row buttons can find their item later.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public partial class PLController : MonoBehaviour {

	#region loading page

	/// <summary>
	/// Login runs in four stages: login, button availability, notifications, then profile. In each
	/// stage the bar eases toward a checkpoint (0.2, 0.5, 0.7, 1), then the coroutine polls that
	/// stage's done flag, and only then starts the next request. At any point errorLoading ends
	/// every remaining loop and skips each later step, so the loading page is not hidden and the
	/// profile page is not set up.
	/// </summary>
	private IEnumerator LoadingPage() {
		SetCurrentPage (Page.Loading);

		ResetLoadingPage ();
		ToggleLoadingPage (true);

		PageManager.Instance.HidePage ();

		if (!errorLoading) {
			Debug.Log ("Logining in..");
			this.loadingPageInfoTextObject.GetComponent<Text> ().text = "Connecting to server";
		}

		// Each step moves the bar 10% of the way still left, so it never reaches the target on its
		// own. For example, from 0 the steps go to 0.02, then 0.038, then 0.0542. The snap above
		// 0.199 ends the loop once the gap is below 0.001, which takes about 51 steps (0.2 ×
		// 0.9^51 ≈ 0.00093).
		while (this.loadingPageLoadingBar.value != 0.2f) {
			if (errorLoading) {
				break;
			}

			this.loadingPageLoadingBar.value = Mathf.Lerp (this.loadingPageLoadingBar.value, 0.2f, 0.1f);

			if (this.loadingPageLoadingBar.value > 0.199f) {
				this.loadingPageLoadingBar.value = 0.2f;
			}

			yield return this.StartCoroutine(WaitForRealSeconds(0.001f));
		}

		// Polls every 0.1 seconds of real time until CompleteLoginRequest sets the flag.
		while (!doneLoginRequest) {
			if (errorLoading) {
				break;
			}

			yield return this.StartCoroutine(WaitForRealSeconds(0.1f));
		}

		// Availability data is asked for only once login has finished, since every request sends
		// the same credentials.
		if (!errorLoading) {
			GetButtonAvailabilityInfoDuringLogin ();
			Debug.Log ("Getting Button Availability Info..");
			this.loadingPageInfoTextObject.GetComponent<Text> ().text = "Retrieving Data";
		}

		// Same easing, from 0.2 up to 0.5; the 0.499 snap ends the loop once the gap falls below
		// 0.001.
		while (this.loadingPageLoadingBar.value != 0.5f) {
			if (errorLoading) {
				break;
			} 

			this.loadingPageLoadingBar.value = Mathf.Lerp (this.loadingPageLoadingBar.value, 0.5f, 0.1f);

			if (this.loadingPageLoadingBar.value > 0.499f) {
				this.loadingPageLoadingBar.value = 0.5f;
			}

			yield return this.StartCoroutine(WaitForRealSeconds(0.001f));
		}

		// Waits for CompleteButtonAvailabilityRequest; SetupProfilePage later reads
		// ButtonAvailablityData through SetButtonAvailability.
		while (!doneButtonAvailabilityRequest) {
			if (errorLoading) {
				break;
			} 

			yield return this.StartCoroutine(WaitForRealSeconds(0.1f));
		}

		if (!errorLoading) {
			// Notifications are fetched during login so the profile page can choose between its
			// plain and active notification buttons.
			GetNotificationInfoDuringLogin ();
			Debug.Log ("Getting Notification Info...");
			this.loadingPageInfoTextObject.GetComponent<Text> ().text = "Retrieving Data";
		}

		while (this.loadingPageLoadingBar.value != 0.7f) {

			if (errorLoading) {
				break;
			}

			this.loadingPageLoadingBar.value = Mathf.Lerp (this.loadingPageLoadingBar.value, 0.7f, 0.1f);

			if (this.loadingPageLoadingBar.value > 0.699f) {
				this.loadingPageLoadingBar.value = 0.7f;
			}

			yield return this.StartCoroutine(WaitForRealSeconds(0.001f));
		}

		// Waits for CompleteNotificationRequest; the handler swap below happens only after this
		// wait.
		while (!doneNotificationRequest) {

			if (errorLoading) {
				break;
			}
			yield return this.StartCoroutine(WaitForRealSeconds(0.1f));
		}

		if (!errorLoading) {
			GetProfileInfoDuringLogin ();
			Debug.Log ("Getting Profile Info...");
			this.loadingPageInfoTextObject.GetComponent<Text> ().text = "Retrieving Profile";
			// From here on, a finished notification request no longer sets the loading flag; it
			// shows the notification page instead, which is what the info page needs after login.
			PLEngine.Instance.OnRetrieveNotificationJobComplete -= CompleteNotificationRequest;
			PLEngine.Instance.OnRetrieveNotificationJobComplete += SetupNotificationPage;
		}
	
		// The bar can reach 1 before the profile data arrives; the wait below still holds the page
		// until doneProfileRequest.
		while (this.loadingPageLoadingBar.value != 1f) {
			if (errorLoading) {
				break;
			}

			this.loadingPageLoadingBar.value = Mathf.Lerp (this.loadingPageLoadingBar.value, 1f, 0.1f);

			if (this.loadingPageLoadingBar.value > 0.999f) {
				this.loadingPageLoadingBar.value = 1f;
			}

			yield return this.StartCoroutine(WaitForRealSeconds(0.001f));
		}

		while (!doneProfileRequest) {
			if (errorLoading) {
				break;
			}

			yield return this.StartCoroutine(WaitForRealSeconds(0.1f));
		}

		// The loading page is closed only on success, and SetupProfilePage then reads the player,
		// stock and notification data gathered in the stages above.
		if (!errorLoading) {
			Debug.Log ("Complete Loading. Changing Scene");
			this.loadingPageInfoTextObject.GetComponent<Text> ().text = "Logining in";
			ToggleLoadingPage (false);

			SetupProfilePage ();
		}
	}

	/// <summary>
	/// Waits on unscaled time, so the loading stages also run while the game is paused or over
	/// (time scale 0).
	/// </summary>
	private IEnumerator WaitForRealSeconds(float _seconds) {
		float end = Time.realtimeSinceStartup + _seconds;
		// A wait shorter than a frame, like the 0.001 seconds used by the bar steps, still yields
		// at least once unless the deadline has already passed by the time of this check.
		while (Time.realtimeSinceStartup < end) {
			yield return null;
		}
	}

	/// <summary>
	/// Shows the loading wheel at the page's position and starts the request. The handler of the
	/// request's result hides the wheel again.
	/// </summary>
	private void StartRequest(IEnumerator _request, float _x, float _y) {
		ToggleLoadingWheel (true, false, _x, _y);
		// The wheel is turned on before the request starts, so that a handler that runs early
		// still finds it shown and hides it.
		this.StartCoroutine (_request);
	}

	private void ToggleLoadingPage(bool _show) {
		// A missing loading page object makes this do nothing.
		if (this.loadingPageObject != null) {
			if (_show == true) {
				this.loadingPageObject.SetActive (true);
			} else {
				this.loadingPageObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Must run before any login request starts. A flag still true from an earlier login would let
	/// LoadingPage skip that stage's wait, and a leftover errorLoading would stop it at once.
	/// </summary>
	private void ResetLoadingPage() {
		// reset loading page
		this.loadingPageHeaderTextObject.GetComponent<Text>().text = "Loading...";
		this.loadingPageInfoTextObject.GetComponent<Text>().text = "Logining In";
		this.loadingPageLoadingBar.value = 0;

		// reset variables
		this.doneLoginRequest = false;
		this.doneButtonAvailabilityRequest = false;
		this.doneProfileRequest = false;
		this.doneNotificationRequest = false;
		this.errorLoading = false;
	}

	/// <summary>
	/// Showing moves the wheel to (_x, _y) and keeps its z; hiding puts it back at x 0, y 0. The
	/// background is set on every call, and because _showBackground defaults to false, any call
	/// that leaves it out hides the background.
	/// </summary>
	private void ToggleLoadingWheel(bool _show, bool _showBackground = false, float _x = 0, float _y = 0) {
		if (this.loadingWheelPageObject != null) {
			if (_show) {
				this.loadingWheelPageObject.SetActive (true);
				if (this.loadingWheelObject != null) {
					// StartRequest passes the page's own wheel position here; calls without a
					// position put the wheel at 0, 0.
					this.loadingWheelObject.transform.position = new Vector3(_x, _y, this.loadingWheelObject.transform.position.z);
				}
			} else {
				this.loadingWheelPageObject.SetActive (false);
				this.loadingWheelObject.transform.position = new Vector3(0, 0, this.loadingWheelObject.transform.position.z);
			}
		}

		if (this.loadingWheelBackgroundObject != null) {
			if (_showBackground) {
				this.loadingWheelBackgroundObject.SetActive (true);
			} else {
				this.loadingWheelBackgroundObject.SetActive (false);
			}
		}
	}

	#endregion
	#region login

	/// <summary>
	/// The user and VIP login pages share the login, cancel and remember-me handlers. LoginUser
	/// tells them apart by currentPage, so SetCurrentPage must have set LoginUser or LoginVip
	/// before the login button is pressed.
	/// </summary>
	private void SetupLoginPage() {
		Debug.Log ("Setting up login page");

		Debug.Log ("Setting up login page buttons");
		IOManager.Instance.SetButtonCallBack ("User_Login_Button", this.LoginUser);
		IOManager.Instance.SetButtonCallBack ("User_Cancel_Button", this.CancelLogin);
		IOManager.Instance.SetButtonCallBack ("User_Register_Button", this.RegisterPage);
		IOManager.Instance.SetToggleCallBack ("User_RememberMe_Toggle", this.RememberUsername);

		IOManager.Instance.SetButtonCallBack ("Vip_Login_Button", this.LoginUser);
		IOManager.Instance.SetButtonCallBack ("Vip_Cancel_Button", this.CancelLogin);
		IOManager.Instance.SetToggleCallBack ("Vip_RememberMe_Toggle", this.RememberUsername);
	}

	/// <summary>
	/// Reads the credentials from the fields of whichever login page is current. If currentPage is
	/// neither login page, username and password keep their earlier values.
	/// </summary>
	private void LoginUser() {
		ResetLoginMissingText ();

		// check which login page
		if (currentPage == Page.LoginUser) {
			this.username =  IOManager.Instance.GetInputFieldDataString ("User_Username_InputField");
			this.password = IOManager.Instance.GetInputFieldDataString ("User_Password_InputField");
		} else if (currentPage == Page.LoginVip) {
			this.username = IOManager.Instance.GetInputFieldDataString ("Vip_Username_InputField");
			this.password = IOManager.Instance.GetInputFieldDataString ("Vip_Password_InputField");
		}

		// validate empty input field
		if (string.IsNullOrEmpty (this.username) || (string.IsNullOrEmpty (this.password))) {
			Debug.Log ("Error (empty text field)");

			if (string.IsNullOrEmpty (this.username)) {
				if (currentPage == Page.LoginUser) {
					PageManager.Instance.GetTextGameObject ("User_Username_Missing_Text").textGO.SetActive (true);
				} else if (currentPage == Page.LoginVip) {
					PageManager.Instance.GetTextGameObject ("Vip_Username_Missing_Text").textGO.SetActive (true);
				}
			}

			if (string.IsNullOrEmpty (this.password)) {
				if (currentPage == Page.LoginUser) {
					PageManager.Instance.GetTextGameObject ("User_Password_Missing_Text").textGO.SetActive (true);
				} else if (currentPage == Page.LoginVip) {
					PageManager.Instance.GetTextGameObject ("Vip_Password_Missing_Text").textGO.SetActive (true);
				}
			}
		} else {
			// LoadingPage is started before LoginRequest. StartCoroutine runs a coroutine up to
			// its first yield at once, so ResetLoadingPage clears doneLoginRequest before the
			// login request can set it.
			CheckRememberUsername ();
			this.StartCoroutine (LoadingPage ());
			this.StartCoroutine (PLEngine.Instance.LoginRequest (username, password, version, platform, isMember, world));
		}
	}

	/// <summary>
	/// Only the missing texts of the current login page are hidden; the other page's texts stay as
	/// they were.
	/// </summary>
	private void ResetLoginMissingText() {
		if (currentPage == Page.LoginUser) {
			PageManager.Instance.GetTextGameObject ("User_Username_Missing_Text").textGO.SetActive (false);
		} else if (currentPage == Page.LoginVip) {
			PageManager.Instance.GetTextGameObject ("Vip_Username_Missing_Text").textGO.SetActive (false);
		}
		if (currentPage == Page.LoginUser) {
			PageManager.Instance.GetTextGameObject ("User_Password_Missing_Text").textGO.SetActive (false);
		} else if (currentPage == Page.LoginVip) {
			PageManager.Instance.GetTextGameObject ("Vip_Password_Missing_Text").textGO.SetActive (false);
		}
	}

	/// <summary>
	/// Clears the stored session values through ResetVariables, hides the league, and leaves no
	/// page current.
	/// </summary>
	private void CancelLogin() {
		ResetVariables ();
		TogglePocketLeague (false, true);
		SetCurrentPage (Page.None);
	}

	/// <summary>
	/// The three stage requests below are started by LoadingPage. Each sends the credentials stored
	/// by LoginUser.
	/// </summary>
	private void GetProfileInfoDuringLogin() {
		this.StartCoroutine (PLEngine.Instance.ProfileRequest (username, password, version, platform, isMember, world));
	}

	private void GetButtonAvailabilityInfoDuringLogin() {
		this.StartCoroutine (PLEngine.Instance.ButtonAvailabilityRequest (username, password, version, platform, isMember, world));
	}

	private void GetNotificationInfoDuringLogin() {
		this.StartCoroutine (PLEngine.Instance.RetrieveNotificationRequest (username, password, version, platform, isMember, world));
	}

	/// <summary>
	/// The four Complete methods only set the flags that LoadingPage polls; the stage order is kept
	/// by LoadingPage itself.
	/// </summary>
	private void CompleteLoginRequest() {
		this.doneLoginRequest = true;
	}

	private void CompleteButtonAvailabilityRequest() {
		this.doneButtonAvailabilityRequest = true;
	}

	private void CompleteProfileRequest() {
		this.doneProfileRequest= true;
	}

	private void CompleteNotificationRequest() {
		this.doneNotificationRequest= true;
	}
	#endregion
	#region register

	/// <summary>
	/// The day, month and year fields are checked each time they change, so the birth date read by
	/// RegisterUser is already clamped.
	/// </summary>
	private void SetupRegisterPage() {
		Debug.Log ("Setting up register page");

		Debug.Log ("Setting up login page buttons");
		IOManager.Instance.SetButtonCallBack ("RegisterPage_Confirm_Button", this.RegisterUser);
		IOManager.Instance.SetButtonCallBack ("RegisterPage_Cancel_Button", this.User);
		IOManager.Instance.SetToggleCallBack ("RegisterPage_Term_Toggle", this.AcceptTerm);
		IOManager.Instance.SetButtonCallBack ("RegisterPage_Term_Button", this.ShowPrivacyPolicy);
		IOManager.Instance.SetInputFieldCallBack ("RegisterPage_Day_TextField", this.CheckDay);
		IOManager.Instance.SetInputFieldCallBack ("RegisterPage_Month_TextField", this.CheckMonth);
		IOManager.Instance.SetInputFieldCallBack ("RegisterPage_Year_TextField", this.CheckYear);
	}

	/// <summary>
	/// int.TryParse writes 0 when the text does not parse, so bad text takes the out-of-range
	/// branch. Any day outside 1 to the month's length is replaced by the month's last day; for
	/// example, "31" with month 2 and year 2024 becomes 29. DateTime.DaysInMonth needs month 1 to
	/// 12 and year 1 to 9999, so this relies on month and year already holding such values.
	/// </summary>
	private void CheckDay(string _text) {
		int.TryParse (_text, out day);
		if (day > DateTime.DaysInMonth (year, month) || day <= 0) {
			day = DateTime.DaysInMonth (year, month);
			PageManager.Instance.GetInputfieldGameObject ("RegisterPage_Day_TextField").SetInputFieldString (day.ToString ());
		}
	}

	/// <summary>
	/// Text outside 1 to 12, or text that does not parse, becomes 12. The day is then checked again
	/// against the new month, so day 31 followed by month "4" becomes day 30.
	/// </summary>
	private void CheckMonth(string _text) {
		int.TryParse (_text, out month);
		if (month > 12 || month <= 0) {
			month = 12;
			PageManager.Instance.GetInputfieldGameObject ("RegisterPage_Month_TextField").SetInputFieldString (month.ToString ());
		}
		CheckDay (day.ToString ());
	}

	/// <summary>
	/// Years are kept between 1900 and three years before the current year; any other value becomes
	/// the upper bound. The day is checked again afterwards, so 29 February turns into 28 when the
	/// new year is not a leap year.
	/// </summary>
	private void CheckYear(string _text) {
		int.TryParse (_text, out year);
		if (year > DateTime.Now.Year - 3 || year < 1900) {
			year = DateTime.Now.Year - 3;
			PageManager.Instance.GetInputfieldGameObject ("RegisterPage_Year_TextField").SetInputFieldString (year.ToString ());
		}
		CheckDay (day.ToString ());
	}

	/// <summary>
	/// Collects every field at the moment of submission. The terms toggle is read here, not in
	/// AcceptTerm.
	/// </summary>
	private void RegisterUser() {
		ResetRegisterMissingText ();

		this.username = IOManager.Instance.GetInputFieldDataString ("RegisterPage_Username_TextField");
		this.password = IOManager.Instance.GetInputFieldDataString ("RegisterPage_Password_TextField");
		this.nickname = IOManager.Instance.GetInputFieldDataString ("RegisterPage_Nickname_TextField");
		this.mobile = IOManager.Instance.GetInputFieldDataString ("RegisterPage_Mobile_TextField");
		this.email = IOManager.Instance.GetInputFieldDataString ("RegisterPage_Email_TextField");
		// The birth date is sent as day-month-year without padding; for example, day 5, month 3,
		// year 2001 gives "5-3-2001". It is built from integers, so it is never empty.
		this.birthDate = day.ToString () + "-" + month.ToString () + "-" + year.ToString ();
		this.acceptTerm = PageManager.Instance.GetToggleGameObject ("RegisterPage_Term_Toggle").toggleRef.isOn;

		string countryInput = PageManager.Instance.GetDropDownGameObject ("RegisterPage_Country_DropDown").GetText ();
		// Country is only replaced when the dropdown text is a key of countryDictionary; otherwise
		// it keeps its earlier value.
		if (PageManager.Instance.countryDictionary.ContainsKey (countryInput)) {
			country = PageManager.Instance.countryDictionary [countryInput];
		}

		// validate empty input field
		if (string.IsNullOrEmpty (username) || string.IsNullOrEmpty (password) || 
			string.IsNullOrEmpty(nickname) || string.IsNullOrEmpty(mobile) ||
			string.IsNullOrEmpty(email) || string.IsNullOrEmpty(birthDate) ||
			string.IsNullOrEmpty(country) || acceptTerm == false) {
			Debug.Log ("Error (empty text field)");

			if (string.IsNullOrEmpty (username)) {
				PageManager.Instance.GetTextGameObject ("RegisterPage_Username_Missing_Text").textGO.SetActive (true);
			}
			if (string.IsNullOrEmpty (password)) {
				PageManager.Instance.GetTextGameObject ("RegisterPage_Password_Missing_Text").textGO.SetActive (true);
			}
			if (string.IsNullOrEmpty (nickname)) {
				PageManager.Instance.GetTextGameObject ("RegisterPage_Nickname_Missing_Text").textGO.SetActive (true);
			}
			if (string.IsNullOrEmpty (mobile)) {
				PageManager.Instance.GetTextGameObject ("RegisterPage_Mobile_Missing_Text").textGO.SetActive (true);
			}
			if (string.IsNullOrEmpty (email)) {
				PageManager.Instance.GetTextGameObject ("RegisterPage_Email_Missing_Text").textGO.SetActive (true);
			}
		} else {
			// The wheel is shown at its default position, with no background, while the register
			// request runs.
			ToggleLoadingWheel (true);
			Debug.Log (birthDate);
			this.StartCoroutine (PLEngine.Instance.RegisterUserRequest (username, password, version, platform, isMember, world, nickname, mobile, email, birthDate, country));
		}
	}

	/// <summary>
	/// This is the alert's button. It goes to the user login page and fills in the remembered name
	/// through GetRememberUsername.
	/// </summary>
	private void RegisterSuccess() {

		HideDialog ();

		SetCurrentPage (Page.LoginUser);
		ChangeScene ("LoginAsUserPage");
		GetRememberUsername ();
	}

	/// <summary>
	/// Ends a successful registration: the wheel goes away, input comes back, and the alert offers
	/// the way to login. isMember is set to "False", so later requests go out as a regular user.
	/// </summary>
	private void CompleteRegister() {
		ToggleLoadingWheel (false);
		ToggleEventSystem (true);
		Debug.Log ("User Button Clicked");

		ShowAlertDialog ("Register Successful", RegisterSuccess);
		TogglePopUpDialog (true);
		isMember = "False";

		ToggleLoadingPage (false);
	}

	// --- Fail
	private void RetrySubmittion() {
		// show loading wheel
		HideDialog();
		ToggleEventSystem (false);
		ToggleLoadingWheel(true);
		this.StartCoroutine (PLEngine.Instance.RegisterUserRequest (username, password, version, platform, isMember, world, nickname, mobile, email, birthDate, country));
	}

	private void BackToRegisterPage() {
		HideDialog ();
	}

	/// <summary>
	/// Hides all seven missing texts, including birth date and country, before RegisterUser shows
	/// the ones that apply.
	/// </summary>
	private void ResetRegisterMissingText() {
		PageManager.Instance.GetTextGameObject ("RegisterPage_Username_Missing_Text").textGO.SetActive (false);
		PageManager.Instance.GetTextGameObject ("RegisterPage_Password_Missing_Text").textGO.SetActive (false);
		PageManager.Instance.GetTextGameObject ("RegisterPage_Nickname_Missing_Text").textGO.SetActive (false);
		PageManager.Instance.GetTextGameObject ("RegisterPage_Mobile_Missing_Text").textGO.SetActive (false);
		PageManager.Instance.GetTextGameObject ("RegisterPage_Email_Missing_Text").textGO.SetActive (false);
		PageManager.Instance.GetTextGameObject ("RegisterPage_BirthDate_Missing_Text").textGO.SetActive (false);
		PageManager.Instance.GetTextGameObject ("RegisterPage_Country_Missing_Text").textGO.SetActive (false);
	}

	private void RegisterPage() {
		SetCurrentPage (Page.Register);
		ChangeScene ("RegisterPage");
	}

	/// <summary>
	/// Only logs the value; RegisterUser reads the toggle state itself.
	/// </summary>
	private void AcceptTerm(bool _remember) {
		Debug.Log (_remember);
	}

	/// <summary>
	/// Opens the terms page in an in-app web view.
	/// </summary>
	public void ShowPrivacyPolicy() { 
		Debug.Log ("Show Policy");
		string url = "http://www.game-portal.example/TermsOfUse.html";
		if (url != string.Empty) {
			EtceteraAndroid.showWebView (url);
		}
	}

	#endregion
	#region logout

	private void SetupLogoutPage() {
		// Yes logs the user out; no returns to the profile page.
		ShowConfirmationDialog ("Do you really want to log out?", LogoutUser, BackToProfilePage);
	}

	private void LogoutUser() {
		// The logout request is started, but BackToMainMenu runs at once, without waiting for its
		// result.
		StartCoroutine (PLEngine.Instance.LogoutRequest (username, password, version, platform, isMember, world));
		BackToMainMenu ();
	}

	#endregion
	#region Profile

	/// <summary>
	/// Builds the profile page after login and again when a game returns to the league.
	/// Availability is applied first; then come the ranks, name and picture, the stock set that
	/// matches membership, the stock amounts, the notification button, the callbacks, an
	/// interstitial ad, and the scene change last.
	/// </summary>
	private void SetupProfilePage() {
		// Clears the mode, so an EndGame call made from here submits nothing until a play button
		// sets the mode again.
		gameplayMode = GameplayMode.None;

		SetCurrentPage (Page.Profile);

		SetButtonAvailability ();
			
		Debug.Log ("Setting up Ranking Data");
		PageManager.Instance.GetTextGameObject ("Profile_Ranking_World_Text").SetText (PlayerData.Instance.Rank);
		PageManager.Instance.GetTextGameObject ("Profile_Ranking_Tournament_Text").SetText (PlayerData.Instance.TournamentRank);

		Debug.Log ("Setting up Player Profile");
		PageManager.Instance.GetTextGameObject ("Profile_User_Name_Text").SetText (PlayerData.Instance.Name);
		PageManager.Instance.ChangeUserImage ("Profile_User_ProfilePicture_Background_Image", PlayerData.Instance.ProfilePicURL);

		// Stocks
		Debug.Log ("Setting up stock data");
		// Members see the coin and gem set and the more button; everyone else sees the coin and
		// gold set. Each object of the other set is hidden, so switching membership leaves no
		// mixed set.
		if (GetIsMember()) {
			PageManager.Instance.GetImageGameObject("Profile_Stock_User_Background_Image").imageGO.SetActive (false);
			PageManager.Instance.GetImageGameObject("Profile_Stock_User_Coin_TextBackground_Image").imageGO.SetActive (false);
			PageManager.Instance.GetImageGameObject("Profile_Stock_User_Coin_Icon_Image").imageGO.SetActive (false);
			PageManager.Instance.GetImageGameObject("Profile_Stock_User_Coin_IconText_Image").imageGO.SetActive (false);
			PageManager.Instance.GetImageGameObject("Profile_Stock_User_Gold_TextBackground_Image").imageGO.SetActive (false);
			PageManager.Instance.GetImageGameObject("Profile_Stock_User_Gold_Icon_Image").imageGO.SetActive (false);
			PageManager.Instance.GetImageGameObject("Profile_Stock_User_Gold_IconText_Image").imageGO.SetActive (false);
			PageManager.Instance.GetTextGameObject ("Profile_Stock_User_Coin_Text").textGO.SetActive (false);
			PageManager.Instance.GetTextGameObject ("Profile_Stock_User_Gold_Text").textGO.SetActive (false);

			PageManager.Instance.GetImageGameObject("Profile_Stock_Vip_Background_Image").imageGO.SetActive (true);
			PageManager.Instance.GetImageGameObject("Profile_Stock_Vip_Coin_TextBackground_Image").imageGO.SetActive (true);
			PageManager.Instance.GetImageGameObject("Profile_Stock_Vip_Coin_Icon_Image").imageGO.SetActive (true);
			PageManager.Instance.GetImageGameObject("Profile_Stock_Vip_Coin_IconText_Image").imageGO.SetActive (true);
			PageManager.Instance.GetImageGameObject("Profile_Stock_Vip_Gem1_TextBackground_Image").imageGO.SetActive (true);
			PageManager.Instance.GetImageGameObject("Profile_Stock_Vip_Gem1_Icon_Image").imageGO.SetActive (true);
			PageManager.Instance.GetImageGameObject("Profile_Stock_Vip_Gem1_IconText_Image").imageGO.SetActive (true);
			PageManager.Instance.GetTextGameObject ("Profile_Stock_Vip_Coin_Text").textGO.SetActive (true);
			PageManager.Instance.GetTextGameObject ("Profile_Stock_Vip_Gem1_Text").textGO.SetActive (true);

			// show more button
			PageManager.Instance.GetButtonGameObject ("Profile_Stock_More_Button").buttonGO.SetActive (true);

		} else {
			PageManager.Instance.GetImageGameObject("Profile_Stock_User_Background_Image").imageGO.SetActive (true);
			PageManager.Instance.GetImageGameObject("Profile_Stock_User_Coin_TextBackground_Image").imageGO.SetActive (true);
			PageManager.Instance.GetImageGameObject("Profile_Stock_User_Coin_Icon_Image").imageGO.SetActive (true);
			PageManager.Instance.GetImageGameObject("Profile_Stock_User_Coin_IconText_Image").imageGO.SetActive (true);
			PageManager.Instance.GetImageGameObject("Profile_Stock_User_Gold_TextBackground_Image").imageGO.SetActive (true);
			PageManager.Instance.GetImageGameObject("Profile_Stock_User_Gold_Icon_Image").imageGO.SetActive (true);
			PageManager.Instance.GetImageGameObject("Profile_Stock_User_Gold_IconText_Image").imageGO.SetActive (true);
			PageManager.Instance.GetTextGameObject ("Profile_Stock_User_Coin_Text").textGO.SetActive (true);
			PageManager.Instance.GetTextGameObject ("Profile_Stock_User_Gold_Text").textGO.SetActive (true);

			PageManager.Instance.GetImageGameObject("Profile_Stock_Vip_Background_Image").imageGO.SetActive (false);
			PageManager.Instance.GetImageGameObject("Profile_Stock_Vip_Coin_TextBackground_Image").imageGO.SetActive (false);
			PageManager.Instance.GetImageGameObject("Profile_Stock_Vip_Coin_Icon_Image").imageGO.SetActive (false);
			PageManager.Instance.GetImageGameObject("Profile_Stock_Vip_Coin_IconText_Image").imageGO.SetActive (false);
			PageManager.Instance.GetImageGameObject("Profile_Stock_Vip_Gem1_TextBackground_Image").imageGO.SetActive (false);
			PageManager.Instance.GetImageGameObject("Profile_Stock_Vip_Gem1_Icon_Image").imageGO.SetActive (false);
			PageManager.Instance.GetImageGameObject("Profile_Stock_Vip_Gem1_IconText_Image").imageGO.SetActive (false);
			PageManager.Instance.GetTextGameObject ("Profile_Stock_Vip_Coin_Text").textGO.SetActive (false);
			PageManager.Instance.GetTextGameObject ("Profile_Stock_Vip_Gem1_Text").textGO.SetActive (false);

			// hide more button
			PageManager.Instance.GetButtonGameObject ("Profile_Stock_More_Button").buttonGO.SetActive (false);

		}

		// Coin goes to the member or the user text by membership. Gem1 always goes to the member
		// text and Gold always to the user text, even while they are hidden. Gem2 to Gem6 and any
		// unknown grade are skipped. A grade missing from the list leaves its text from the
		// previous visit.
		for (int i = 0; i < PlayerData.Instance.PlayerStock.Count; i++) {
			switch (PlayerData.Instance.PlayerStock [i].grade) {

			// Coin
			case "Coin":
				if (GetIsMember()) {
					PageManager.Instance.GetTextGameObject ("Profile_Stock_Vip_Coin_Text").SetText (PlayerData.Instance.PlayerStock [i].amount);
				} else {
					PageManager.Instance.GetTextGameObject ("Profile_Stock_User_Coin_Text").SetText (PlayerData.Instance.PlayerStock [i].amount);
				}
				break;

			// Gem 1
			case "Gem1":
				PageManager.Instance.GetTextGameObject ("Profile_Stock_Vip_Gem1_Text").SetText (PlayerData.Instance.PlayerStock [i].amount);
				break;

			// Gem 2
			case "Gem2":
				break;

			// Gem 3
			case "Gem3":
				break;

			// Gem 4
			case "Gem4":
				break;

			// Gem 5
			case "Gem5":
				break;

			// Gem 6
			case "Gem6":
				break;

			// Gold
			case "Gold":
				PageManager.Instance.GetTextGameObject ("Profile_Stock_User_Gold_Text").SetText (PlayerData.Instance.PlayerStock [i].amount);
				break;

			default:
				break;
			}
		}

		Debug.Log ("Setting up Profile Buttons");

		// change notification button if have notification
		if (InfoData.Instance.Notification.Count > 0) {
			PageManager.Instance.GetButtonGameObject ("Profile_Notification_Button").buttonGO.SetActive (false);
			PageManager.Instance.GetButtonGameObject ("Profile_NotificationActive_Button").buttonGO.SetActive (true);
		} else {
			PageManager.Instance.GetButtonGameObject ("Profile_Notification_Button").buttonGO.SetActive (true);
			PageManager.Instance.GetButtonGameObject ("Profile_NotificationActive_Button").buttonGO.SetActive (false);
		}

		IOManager.Instance.SetButtonCallBack ("Profile_Play_Button", this.SetupPlayPage);
		IOManager.Instance.SetButtonCallBack ("Profile_Logout_Button", this.SetupLogoutPage);
		IOManager.Instance.SetButtonCallBack ("Profile_Notification_Button", this.SetupInfoPage);
		IOManager.Instance.SetButtonCallBack ("Profile_NotificationActive_Button", this.SetupInfoPage);
		IOManager.Instance.SetButtonCallBack ("Profile_Friends_Button", this.GetFriendList);
		IOManager.Instance.SetButtonCallBack ("Profile_Ranking_Button", this.SetupRankPage);

		// The ad is asked for before the scene change, each time this page is built.
		PLAdvertManager.Instance.ShowAdmobInterstitialAd ();
		ChangeScene ("ProfilePage");
	}



	/// <summary>
	/// A value of "0" turns off its button or toggle; any other value, including null, leaves it as
	/// it was. Nothing is turned back on here, so a control turned off stays off until other code
	/// changes it.
	/// </summary>
	private void SetButtonAvailability() {
		// make button unclickable if button not available
		if (String.Equals (ButtonAvailablityData.Instance.Play, "0", StringComparison.OrdinalIgnoreCase)) {
			PageManager.Instance.GetButtonGameObject ("Profile_Play_Button").buttonRef.interactable = false;
		}
		// The next three checks choose the starting play toggle. While the modes in front are all
		// off, playButtonAvailabilityCheck moves on: quick match off gives 2 (group challenge),
		// group challenge off too gives 3 (tournament), tournament off too gives 4 (practice). The
		// first available mode sets toggleIsOff to false and ends the run. For example, quick
		// match "0" and group challenge "1" leave 2. With quick match available, the value is not
		// changed here.
		if (String.Equals (ButtonAvailablityData.Instance.PlayQuickMatch, "0", StringComparison.OrdinalIgnoreCase)) {
			PageManager.Instance.GetToggleGameObject ("PlayMenu_QuickMatch_Toggle").toggleRef.interactable = false;
			this.toggleIsOff = true;
			if (toggleIsOff) {
				this.playButtonAvailabilityCheck = 2;
			}
		} else {
			this.toggleIsOff = false;
		}
		if (String.Equals (ButtonAvailablityData.Instance.PlayGroupChallenge, "0", StringComparison.OrdinalIgnoreCase)) {
			PageManager.Instance.GetToggleGameObject ("PlayMenu_GroupChallenge_Toggle").toggleRef.interactable = false;
			if (toggleIsOff) {
				this.playButtonAvailabilityCheck = 3;
			}
		} else {
			this.toggleIsOff = false;	
		}
		if (String.Equals (ButtonAvailablityData.Instance.PlayTournament, "0", StringComparison.OrdinalIgnoreCase)) {
			PageManager.Instance.GetToggleGameObject ("PlayMenu_Tournament_Toggle").toggleRef.interactable = false;
			if (toggleIsOff) {
				this.playButtonAvailabilityCheck = 4;
			}
		}  else {
			this.toggleIsOff = false;
		}
		if (String.Equals (ButtonAvailablityData.Instance.PlayPractice, "0", StringComparison.OrdinalIgnoreCase)) {
			PageManager.Instance.GetToggleGameObject ("PlayMenu_Practice_Toggle").toggleRef.interactable = false;
		}
		if (String.Equals (ButtonAvailablityData.Instance.Friend, "0", StringComparison.OrdinalIgnoreCase)) {
			PageManager.Instance.GetButtonGameObject ("Profile_Friends_Button").buttonRef.interactable = false;
		}
		if (String.Equals (ButtonAvailablityData.Instance.RankPage, "0", StringComparison.OrdinalIgnoreCase)) {
			PageManager.Instance.GetButtonGameObject ("Profile_Ranking_Button").buttonRef.interactable = false;
		} 
		if (String.Equals (ButtonAvailablityData.Instance.ControlCenter, "0", StringComparison.OrdinalIgnoreCase)) {
			PageManager.Instance.GetButtonGameObject ("Profile_Notification_Button").buttonRef.interactable = false;
			PageManager.Instance.GetButtonGameObject ("Profile_NotificationActive_Button").buttonRef.interactable = false;
		}
		if (String.Equals (ButtonAvailablityData.Instance.Notification, "0", StringComparison.OrdinalIgnoreCase)) {
			PageManager.Instance.GetToggleGameObject ("Info_Notification_Toggle").toggleRef.interactable = false;
		}
		if (String.Equals (ButtonAvailablityData.Instance.News, "0", StringComparison.OrdinalIgnoreCase)) {
			PageManager.Instance.GetToggleGameObject ("Info_News_Toggle").toggleRef.interactable = false;
		}
		if (String.Equals (ButtonAvailablityData.Instance.History, "0", StringComparison.OrdinalIgnoreCase)) {
			PageManager.Instance.GetToggleGameObject ("Info_History_Toggle").toggleRef.interactable = false;
		}
	}

	/// <summary>
	/// Opens on the quick match scene, fills the stock display for the current membership, switches
	/// on the starting toggle chosen by SetButtonAvailability, binds the toggles, and then asks for
	/// quick match details.
	/// </summary>
	private void SetupPlayPage() {
		ChangeScene ("PlayMenu_QuickMatch");

		// show the stocks matching the membership
		if (GetIsMember()) {
			// show / hide icons
			PageManager.Instance.GetImageGameObject ("PlayMenu_Stock_Gold_IconText_Image").imageGO.SetActive (false);
			PageManager.Instance.GetImageGameObject ("PlayMenu_Stock_Gem1_IconText_Image").imageGO.SetActive (true);

			// replace stocks
			SetPlayerStock("Coin", "PlayMenu_Stock_Coin_Text");
			// For members the gold text shows the Gem1 amount, and the icons above it are swapped
			// to match.
			SetPlayerStock ("Gem1", "PlayMenu_Stock_Gold_Text");
		} else {
			// show / hide icons
			PageManager.Instance.GetImageGameObject ("PlayMenu_Stock_Gold_IconText_Image").imageGO.SetActive (true);
			PageManager.Instance.GetImageGameObject ("PlayMenu_Stock_Gem1_IconText_Image").imageGO.SetActive (false);

			// replace stocks
			SetPlayerStock("Coin", "PlayMenu_Stock_Coin_Text");
			SetPlayerStock ("Gold", "PlayMenu_Stock_Gold_Text");
		}

		// 1 to 4 pick the quick match, group challenge, tournament and practice toggles; any other
		// value switches nothing on.
		switch (this.playButtonAvailabilityCheck) {
		case 1:
			PageManager.Instance.GetToggleGameObject ("PlayMenu_QuickMatch_Toggle").toggleRef.isOn = true;
			break;
		case 2:
			PageManager.Instance.GetToggleGameObject ("PlayMenu_GroupChallenge_Toggle").toggleRef.isOn = true;
			break;
		case 3:
			PageManager.Instance.GetToggleGameObject ("PlayMenu_Tournament_Toggle").toggleRef.isOn = true;
			break;
		case 4:
			PageManager.Instance.GetToggleGameObject ("PlayMenu_Practice_Toggle").toggleRef.isOn = true;
			break;
		}

		IOManager.Instance.SetToggleCallBack ("PlayMenu_QuickMatch_Toggle", ChangePlayPage);
		IOManager.Instance.SetToggleCallBack ("PlayMenu_GroupChallenge_Toggle", ChangePlayPage);
		IOManager.Instance.SetToggleCallBack ("PlayMenu_Tournament_Toggle", ChangePlayPage);
		IOManager.Instance.SetToggleCallBack ("PlayMenu_Practice_Toggle", ChangePlayPage);

		IOManager.Instance.SetButtonCallBack ("PlayMenu_Back_Button", this.BackToProfilePage);

		// Quick match details are asked for whichever toggle the switch above turned on.
		GetQuickMatchDetails ();
	}

	/// <summary>
	/// Writes the amount of the player's stock of that grade into the text. A grade the player
	/// does not have leaves the text as it is.
	/// </summary>
	private void SetPlayerStock(string _grade, string _textName) {
		// If a grade appears more than once in the stock list, the last entry wins.
		for (int i = 0; i < PlayerData.Instance.PlayerStock.Count; i++) {
			if (PlayerData.Instance.PlayerStock [i].grade == _grade) {
				PageManager.Instance.GetTextGameObject (_textName).SetText (PlayerData.Instance.PlayerStock [i].amount);
			}
		}
	}

	/// <summary>
	/// Each play toggle calls this when it changes; only the call for the toggle switched on acts.
	/// The toggle that is on picks the mode page and asks for that mode's details.
	/// </summary>
	private void ChangePlayPage(bool _isOn) {
		if (!_isOn) {
			return;
		}
		// The checks go in a fixed order, so if several toggles were on, quick match would win.
		if (PageManager.Instance.GetToggleGameObject ("PlayMenu_QuickMatch_Toggle").toggleRef.isOn) {
			ChangeScene ("PlayMenu_QuickMatch");
			GetQuickMatchDetails ();
		} else if (PageManager.Instance.GetToggleGameObject ("PlayMenu_GroupChallenge_Toggle").toggleRef.isOn) {
			ChangeScene ("PlayMenu_GroupChallenge");
			StartRequest (PLEngine.Instance.RetrieveGroupChallengeList (username, password, version, platform, isMember, world), playPageLoadingWheelXPos, playPageLoadingWheelYPos);
		} else if (PageManager.Instance.GetToggleGameObject ("PlayMenu_Tournament_Toggle").toggleRef.isOn) {
			ChangeScene ("PlayMenu_Tournament");
			StartRequest (PLEngine.Instance.RetrieveTournamentStatus (username, password, version, platform, isMember, world), playPageLoadingWheelXPos, playPageLoadingWheelYPos);
		} else if (PageManager.Instance.GetToggleGameObject ("PlayMenu_Practice_Toggle").toggleRef.isOn) {
			ChangeScene ("PlayMenu_Practice");
			StartRequest (PLEngine.Instance.RetrievePracticeDetails (username, password, version, platform, isMember, world), playPageLoadingWheelXPos, playPageLoadingWheelYPos);
		}
	}

	/// <summary>
	/// The play control of every mode page. The mode is set here, when the round is asked for,
	/// because the game reads it at pause and at game over.
	/// </summary>
	private void StartGame(GameplayMode _mode, Page _startingPage, IEnumerator _request) {
		gameplayMode = _mode;
		// The starting page marks the wait for the round; SucessfullyStartGame moves on to the
		// mode's game page once the round comes back.
		SetCurrentPage (_startingPage);
		StartRequest (_request, playPageLoadingWheelXPos, playPageLoadingWheelYPos);
	}

	/// <summary>
	/// Fills the list rows of the current page: row i shows item _page * _perPage + i through
	/// _fillRow, which gets the row and the item. Rows past the end of the list are hidden. Returns
	/// the item shown on each row.
	/// </summary>
	private List<int> SetupListRows(string _rowName, int _count, int _page, int _perPage, Action<int, int> _fillRow) {
		// For example, 7 items, 5 rows per page and page 1 show items 5 and 6 on rows 0 and 1,
		// hide rows 2 to 4, and return [5, 6]. A page past the end hides every row and returns an
		// empty list. Row images are found by the name _rowName + row + "_Image".
		List<int> rowNumber = new List<int> ();
		for (int row = 0; row < _perPage; row++) {
			int index = _page * _perPage + row;
			PageManager.Instance.GetImageGameObject (_rowName + row + "_Image").imageGO.SetActive (index < _count);
			if (index < _count) {
				rowNumber.Add (index);
				_fillRow (row, index);
			}
		}
		return rowNumber;
	}

	#endregion
	#region quick match

	private void GetQuickMatchDetails() {
		StartRequest (PLEngine.Instance.RetrieveQuickMatchDetails (username, password, version, platform, isMember, world), playPageLoadingWheelXPos, playPageLoadingWheelYPos);
	}

	/// <summary>
	/// The bet is stored in a field, and the play lambda reads that field only when clicked, so it
	/// sends the bet from the latest details. The search request itself is created at click time.
	/// </summary>
	private void SetupQuickMatchPage() {
		ToggleLoadingWheel (false);
		this.quickMatchBet = GameData.Instance.QuickMatchBet;
		PageManager.Instance.GetTextGameObject ("PlayMenu_QuickMatch_Bet_Text").SetText (quickMatchBet);
		IOManager.Instance.SetButtonCallBack ("PlayMenu_QuickMatch_Play_Button", () => StartGame (GameplayMode.QuickMatch, Page.QuickMatchStartingGame,
			PLEngine.Instance.SearchQuickMatch (username, password, version, platform, isMember, world, quickMatchBet)));
	}

	#endregion
	#region group challenge

	/// <summary>
	/// A row's button chooses its challenge; the first row is chosen until another is.
	/// </summary>
	private void SetupGroupChallengePage() {
		ToggleLoadingWheel (false);
		// The chosen row goes back to 0 on each setup, so a choice from an earlier page or visit
		// is not carried over.
		this.groupChallengeCount = GameData.Instance.GroupChallenge.Count;
		this.groupChallengeChosenRow = 0;
		this.groupChallengeRowNumber = SetupListRows ("PlayMenu_GroupChallenge_Row", groupChallengeCount, currentGroupChallengePage, numberOfGroupChallengePerPage, (_row, _index) => {
			PageManager.Instance.GetTextGameObject ("PlayMenu_GroupChallenge_Row" + _row + "_Name_Text").SetText (GameData.Instance.GroupChallenge [_index].Name);
			PageManager.Instance.GetTextGameObject ("PlayMenu_GroupChallenge_Row" + _row + "_Fee_Text").SetText (GameData.Instance.GroupChallenge [_index].Fee);
			// _row is the lambda's own parameter, so each row button keeps its own row number.
			IOManager.Instance.SetButtonCallBack ("PlayMenu_GroupChallenge_Row" + _row + "_Button", () => this.groupChallengeChosenRow = _row);
		});
		// The chosen row is turned into a list index through groupChallengeRowNumber; for example,
		// on page 1 with 5 rows per page, row 2 is challenge 7.
		IOManager.Instance.SetButtonCallBack ("PlayMenu_GroupChallenge_Play_Button", () => StartGame (GameplayMode.GroupChallenge, Page.GroupChallengeStartingGame,
			PLEngine.Instance.PlayGroupChallengeGame (username, password, version, platform, isMember, world, GameData.Instance.GroupChallenge [groupChallengeRowNumber [groupChallengeChosenRow]].ID)));
	}

	#endregion
	#region tournament

	private void SetupTournamentPage() {
		ToggleLoadingWheel (false);
		PageManager.Instance.GetTextGameObject ("PlayMenu_Tournament_Status_Text").SetText (GameData.Instance.TournamentStatus);
		PageManager.Instance.GetTextGameObject ("PlayMenu_Tournament_Fee_Text").SetText (GameData.Instance.TournamentFee);
		// Opponent rows have no buttons, so the row-to-item list is not kept.
		this.opponentCount = GameData.Instance.Opponent.Count;
		SetupListRows ("PlayMenu_Tournament_Opponent_Row", opponentCount, currentOpponentPage, numberOfOpponentPerPage, (_row, _index) => {
			PageManager.Instance.GetTextGameObject ("PlayMenu_Tournament_Opponent_Row" + _row + "_Name_Text").SetText (GameData.Instance.Opponent [_index].Name);
			PageManager.Instance.GetTextGameObject ("PlayMenu_Tournament_Opponent_Row" + _row + "_Score_Text").SetText (GameData.Instance.Opponent [_index].Score);
		});
		IOManager.Instance.SetButtonCallBack ("PlayMenu_Tournament_Play_Button", () => StartGame (GameplayMode.Tournament, Page.TournamentStartingGame,
			PLEngine.Instance.PlayTournamentGame (username, password, version, platform, isMember, world)));
	}

	#endregion
	#region practice

	private void SetupPracticePage() {
		ToggleLoadingWheel (false);
		PageManager.Instance.GetTextGameObject ("PlayMenu_Practice_Fee_Text").SetText (GameData.Instance.PracticeFee);
		PageManager.Instance.GetTextGameObject ("PlayMenu_Practice_BestTime_Text").SetText (GameData.Instance.PracticeBestTime);
		IOManager.Instance.SetButtonCallBack ("PlayMenu_Practice_Play_Button", () => StartGame (GameplayMode.Practice, Page.PracticeStartingGame,
			PLEngine.Instance.PlayPracticeGame (username, password, version, platform, isMember, world)));
	}

	#endregion
	#region game

	/// <summary>
	/// Every mode's start ends here: the mode's game page, the league hidden, and the play timer on
	/// unscaled time, before the game takes over through OnStartGame.
	/// </summary>
	private void SucessfullyStartGame() {
		// The game page follows gameplayMode as set by StartGame; a mode of None leaves the page
		// unchanged. The game ID is copied from GameData so EndGame can submit it later.
		ToggleLoadingWheel (false);
		switch (gameplayMode) {
		case GameplayMode.QuickMatch:
			SetCurrentPage (Page.QuickMatchGame);
			break;
		case GameplayMode.GroupChallenge:
			SetCurrentPage (Page.GroupChallengeGame);
			break;
		case GameplayMode.Tournament:
			SetCurrentPage (Page.TournamentGame);
			break;
		case GameplayMode.Practice:
			SetCurrentPage (Page.PracticeGame);
			break;
		}
		this.gameID = GameData.Instance.GameID;
		TogglePocketLeague (false, false);
		this.isPlaying = true;
		this.succesfullySubmitScore = false;
		// Real time since startup is used, so a time scale of 0 during pause does not stop the
		// play timer.
		this.playTimer = Time.realtimeSinceStartup;

		if (OnStartGame != null) {
			OnStartGame ();
		}
	}

	/// <summary>
	/// The game calls this at game over with the floored score. Quick match, group challenge and
	/// tournament submit the score; practice submits the whole seconds played. A round outside the
	/// league submits nothing.
	/// </summary>
	public void EndGame(float _score) {
		// isPlaying is cleared before anything is submitted. Elapsed seconds are floored; for
		// example, a start at 100.2 and an end at 163.9 give "63".
		this.isPlaying = false;
		this.score = _score.ToString ();
		this.playTime = Mathf.Floor (Time.realtimeSinceStartup - playTimer).ToString ();

		// Only one request goes out, chosen by the mode StartGame set; the mode None sends none.
		switch (gameplayMode) {
		case GameplayMode.QuickMatch:
			this.StartCoroutine (PLEngine.Instance.SubmitQuickMatchScore (username, password, version, platform, isMember, world, gameID, score));
			break;
		case GameplayMode.GroupChallenge:
			this.StartCoroutine (PLEngine.Instance.SubmitGroupChallengeScore (username, password, version, platform, isMember, world, gameID, score));
			break;
		case GameplayMode.Tournament:
			this.StartCoroutine (PLEngine.Instance.SubmitTournamentScore (username, password, version, platform, isMember, world, gameID, score));
			break;
		case GameplayMode.Practice:
			this.StartCoroutine (PLEngine.Instance.SubmitPlayPracticeTime (username, password, version, platform, isMember, world, gameID, playTime));
			break;
		}
	}

	/// <summary>
	/// The flag is set before OnCompleteSubmitScore runs, so listeners already see the score as
	/// submitted.
	/// </summary>
	private void CompleteSubmitScore() {
		this.succesfullySubmitScore = true;

		if (OnCompleteSubmitScore != null) {
			OnCompleteSubmitScore ();
		}
	}

	/// <summary>
	/// The game-over button: the stock count that comes back brings the player into the league.
	/// </summary>
	private void GetStockCount() {
		// The current page is set before the request, so the stock count handler finds the page as
		// ReturningToPocketLeague.
		SetCurrentPage (Page.ReturningToPocketLeague);
		ToggleLoadingWheel (true);
		this.StartCoroutine (PLEngine.Instance.RetrieveStockCount (username, password, version, platform, isMember, world));
	}

	/// <summary>
	/// The game-over button is hidden and the league shown again before SetupProfilePage rebuilds
	/// the profile with the new stock; OnCompleteGame runs last.
	/// </summary>
	private void ReturnToPocketLeague() {
		ToggleGameOverButton (false, 0, 0);
		ToggleLoadingWheel (false);
		TogglePocketLeague (true, false);
		SetupProfilePage ();

		if (OnCompleteGame != null) {
			OnCompleteGame ();
		}
	}

	#endregion
	#region info

	/// <summary>
	/// Opens the info page on its notification list. After login, the notification result goes to
	/// SetupNotificationPage.
	/// </summary>
	private void SetupInfoPage() {
		SetCurrentPage (Page.Info);
		IOManager.Instance.SetToggleCallBack ("Info_Notification_Toggle", ChangeInfoPage);
		IOManager.Instance.SetToggleCallBack ("Info_News_Toggle", ChangeInfoPage);
		IOManager.Instance.SetToggleCallBack ("Info_History_Toggle", ChangeInfoPage);
		IOManager.Instance.SetButtonCallBack ("Info_Back_Button", this.BackToProfilePage);

		Toggle notificationToggle = PageManager.Instance.GetToggleGameObject ("Info_Notification_Toggle").toggleRef;
		// Setting isOn to the value it already has does not raise the toggle's change event, so
		// when the toggle is already on, the list is asked for directly.
		if (notificationToggle.isOn) {
			ChangeInfoPage (true);
		} else {
			notificationToggle.isOn = true;
		}
	}

	/// <summary>
	/// Same rule as ChangePlayPage: the toggle that is on asks for its list, and the list's handler
	/// shows it.
	/// </summary>
	private void ChangeInfoPage(bool _isOn) {
		if (!_isOn) {
			return;
		}
		if (PageManager.Instance.GetToggleGameObject ("Info_Notification_Toggle").toggleRef.isOn) {
			// After login, the handler swapped in LoadingPage sends this result to
			// SetupNotificationPage.
			StartRequest (PLEngine.Instance.RetrieveNotificationRequest (username, password, version, platform, isMember, world), infoPageLoadingWheelXPos, infoPageLoadingWheelYPos);
		} else if (PageManager.Instance.GetToggleGameObject ("Info_News_Toggle").toggleRef.isOn) {
			StartRequest (PLEngine.Instance.RetrieveNews (username, password, version, platform, isMember, world), infoPageLoadingWheelXPos, infoPageLoadingWheelYPos);
		} else if (PageManager.Instance.GetToggleGameObject ("Info_History_Toggle").toggleRef.isOn) {
			StartRequest (PLEngine.Instance.RetrieveHistory (username, password, version, platform, isMember, world), infoPageLoadingWheelXPos, infoPageLoadingWheelYPos);
		}
	}

	private void SetupNotificationPage() {
		ToggleLoadingWheel (false);
		ChangeScene ("InfoMenu_Notification");
		// notificationRowNumber is kept so that GetNotificationData can turn a row back into a
		// notification.
		this.notificationCount = InfoData.Instance.Notification.Count;
		this.notificationRowNumber = SetupListRows ("Info_Notification_Row", notificationCount, currentNotificationPage, numberOfNotificationPerPage, (_row, _index) => {
			PageManager.Instance.GetTextGameObject ("Info_Notification_Row" + _row + "_Message_Text").SetText (InfoData.Instance.Notification [_index].Message);
			IOManager.Instance.SetButtonCallBack ("Info_Notification_Row" + _row + "_Button", () => GetNotificationData (_row));
		});
	}

	private void GetNotificationData(int _row) {
		// ID and type are stored in fields because the detail page and its accept and reject
		// buttons read them after this request.
		this.notificationID = InfoData.Instance.Notification [notificationRowNumber [_row]].ID;
		this.notificationType = InfoData.Instance.Notification [notificationRowNumber [_row]].Type;
		StartRequest (PLEngine.Instance.RetrieveNotificationData (username, password, version, platform, isMember, world, notificationID), infoPageLoadingWheelXPos, infoPageLoadingWheelYPos);
	}

	/// <summary>
	/// A friend request can be accepted or rejected here; other notifications only show their text.
	/// </summary>
	private void SetupNotificationDataPage() {
		ToggleLoadingWheel (false);
		SetCurrentPage (Page.NotificationData);
		ChangeScene ("NotificationDataPage");
		PageManager.Instance.GetTextGameObject ("NotificationData_Sender_Text").SetText (InfoData.Instance.NotificationDetail.Sender);
		PageManager.Instance.GetTextGameObject ("NotificationData_Message_Text").SetText (InfoData.Instance.NotificationDetail.Message);

		// The type must match "FriendRequest" exactly; any other type hides both buttons.
		bool friendRequest = notificationType == "FriendRequest";
		PageManager.Instance.GetButtonGameObject ("NotificationData_Accept_Button").buttonGO.SetActive (friendRequest);
		PageManager.Instance.GetButtonGameObject ("NotificationData_Reject_Button").buttonGO.SetActive (friendRequest);
		IOManager.Instance.SetButtonCallBack ("NotificationData_Accept_Button", () => {
			// The alert text is set before the request because CompleteFriendRequest shows
			// whatever text was set last.
			this.friendRequestAlertMessage = "Friend request accepted";
			StartRequest (PLEngine.Instance.AcceptFriend (username, password, version, platform, isMember, world, notificationID), infoPageLoadingWheelXPos, infoPageLoadingWheelYPos);
		});
		IOManager.Instance.SetButtonCallBack ("NotificationData_Reject_Button", () => {
			this.friendRequestAlertMessage = "Friend request rejected";
			StartRequest (PLEngine.Instance.RejectFriend (username, password, version, platform, isMember, world, notificationID), infoPageLoadingWheelXPos, infoPageLoadingWheelYPos);
		});
		IOManager.Instance.SetButtonCallBack ("NotificationData_Back_Button", this.BackToNotificationPage);
	}

	private void BackToNotificationPage() {
		// Shows the list as last filled; no new request is made.
		SetCurrentPage (Page.Info);
		ChangeScene ("InfoMenu_Notification");
	}

	private void SetupNewsPage() {
		ToggleLoadingWheel (false);
		ChangeScene ("InfoMenu_News");
		this.newsCount = InfoData.Instance.News.Count;
		// News rows have no buttons, so the row-to-item list is not kept.
		SetupListRows ("Info_News_Row", newsCount, currentNewsPage, numberOfNewsPerPage, (_row, _index) => {
			PageManager.Instance.GetTextGameObject ("Info_News_Row" + _row + "_Title_Text").SetText (InfoData.Instance.News [_index].Title);
			PageManager.Instance.GetTextGameObject ("Info_News_Row" + _row + "_Content_Text").SetText (InfoData.Instance.News [_index].Content);
		});
	}

	private void SetupHistoryPage() {
		ToggleLoadingWheel (false);
		ChangeScene ("InfoMenu_History");
		this.historyCount = InfoData.Instance.History.Count;
		this.historyRowNumber = SetupListRows ("Info_History_Row", historyCount, currentHistoryPage, numberOfHistoryPerPage, (_row, _index) => {
			PageManager.Instance.GetTextGameObject ("Info_History_Row" + _row + "_Mode_Text").SetText (InfoData.Instance.History [_index].Mode);
			PageManager.Instance.GetTextGameObject ("Info_History_Row" + _row + "_Score_Text").SetText (InfoData.Instance.History [_index].Score);
			// A history row opens its detail page from the list already loaded; no request is
			// made.
			IOManager.Instance.SetButtonCallBack ("Info_History_Row" + _row + "_Button", () => SetupHistoryDataPage (_row));
		});
	}

	private void SetupHistoryDataPage(int _row) {
		// The row is turned back into a history item through historyRowNumber, as it was filled in
		// SetupHistoryPage.
		HistoryItem history = InfoData.Instance.History [historyRowNumber [_row]];
		SetCurrentPage (Page.History);
		ChangeScene ("HistoryDataPage");
		PageManager.Instance.GetTextGameObject ("HistoryData_Mode_Text").SetText (history.Mode);
		PageManager.Instance.GetTextGameObject ("HistoryData_Score_Text").SetText (history.Score);
		PageManager.Instance.GetTextGameObject ("HistoryData_Date_Text").SetText (history.Date);
		IOManager.Instance.SetButtonCallBack ("HistoryData_Back_Button", this.BackToHistoryPage);
	}

	private void BackToHistoryPage() {
		SetCurrentPage (Page.Info);
		ChangeScene ("InfoMenu_History");
	}

	#endregion
	#region friend

	private void GetFriendList() {
		SetCurrentPage (Page.Friend);
		// The search name is cleared on every new list, including after an add, a delete or a
		// request reply, so the found-user rows start out hidden.
		this.searchUserName = string.Empty;
		StartRequest (PLEngine.Instance.RetrieveFriendList (username, password, version, platform, isMember, world), friendPageLoadingWheelXPos, friendPageLoadingWheelYPos);
	}

	/// <summary>
	/// Shows the friend list and, once a name was searched, the users found for it. A friend's row
	/// opens the friend's profile; a found user's row sends that user a friend request.
	/// </summary>
	private void SetupFriendPage() {
		ToggleLoadingWheel (false);
		ChangeScene ("FriendPage");
		this.friendCount = FriendData.Instance.Friend.Count;
		this.friendRowNumber = SetupListRows ("Friend_Row", friendCount, currentFriendPage, numberOfFriendPerPage, (_row, _index) => {
			PageManager.Instance.GetTextGameObject ("Friend_Row" + _row + "_Name_Text").SetText (FriendData.Instance.Friend [_index].Name);
			IOManager.Instance.SetButtonCallBack ("Friend_Row" + _row + "_Button", () => SetupFriendProfilePage (_row));
		});
		// With no searched name the count is 0, which hides every found-user row; an empty search
		// text also hides them.
		this.searchUserCount = string.IsNullOrEmpty (searchUserName) ? 0 : FriendData.Instance.SearchUser.Count;
		this.searchUserRowNumber = SetupListRows ("Friend_SearchUser_Row", searchUserCount, currentSearchUserPage, numberOfSearchUserPerPage, (_row, _index) => {
			PageManager.Instance.GetTextGameObject ("Friend_SearchUser_Row" + _row + "_Name_Text").SetText (FriendData.Instance.SearchUser [_index].Name);
			IOManager.Instance.SetButtonCallBack ("Friend_SearchUser_Row" + _row + "_Button", () => AddFriend (_row));
		});
		IOManager.Instance.SetButtonCallBack ("Friend_Search_Button", this.SearchUser);
		IOManager.Instance.SetButtonCallBack ("Friend_Back_Button", this.BackToProfilePage);
	}

	private void SearchUser() {
		// The name is stored first because SetupFriendPage checks it to decide whether to show the
		// found users.
		this.searchUserName = IOManager.Instance.GetInputFieldDataString ("Friend_Search_InputField");
		StartRequest (PLEngine.Instance.SearchUser (username, password, version, platform, isMember, world, searchUserName), friendPageLoadingWheelXPos, friendPageLoadingWheelYPos);
	}

	private void AddFriend(int _row) {
		// The row is turned into a found-user index through searchUserRowNumber; the target's ID
		// and the alert text are stored before the request.
		this.foundFriendIndex = searchUserRowNumber [_row];
		this.userID = FriendData.Instance.SearchUser [foundFriendIndex].ID;
		this.friendRequestAlertMessage = "Friend request sent to " + FriendData.Instance.SearchUser [foundFriendIndex].Name;
		StartRequest (PLEngine.Instance.AddFriend (username, password, version, platform, isMember, world, userID), friendPageLoadingWheelXPos, friendPageLoadingWheelYPos);
	}

	private void SetupFriendProfilePage(int _row) {
		UserItem friend = FriendData.Instance.Friend [friendRowNumber [_row]];
		// userID is stored in a field, and the delete lambda reads it when clicked.
		this.userID = friend.ID;
		SetCurrentPage (Page.FriendProfile);
		ChangeScene ("FriendProfilePage");
		PageManager.Instance.GetTextGameObject ("FriendProfile_Name_Text").SetText (friend.Name);
		PageManager.Instance.GetTextGameObject ("FriendProfile_Rank_Text").SetText (friend.Rank);
		PageManager.Instance.ChangeUserImage ("FriendProfile_ProfilePicture_Image", friend.ProfilePicURL);
		IOManager.Instance.SetButtonCallBack ("FriendProfile_Delete_Button", () => {
			this.friendRequestAlertMessage = "Friend deleted";
			StartRequest (PLEngine.Instance.DeleteFriend (username, password, version, platform, isMember, world, userID), friendProfilePageLoadingWheelXPos, friendProfilePageLoadingWheelYPos);
		});
		IOManager.Instance.SetButtonCallBack ("FriendProfile_Back_Button", this.BackToFriendPage);
	}

	/// <summary>
	/// Adding, deleting, accepting and rejecting all end here: the alert says what was done, and
	/// its button shows the friend list again.
	/// </summary>
	private void CompleteFriendRequest() {
		ToggleLoadingWheel (false);
		// The alert shows the message stored by the last add, delete, accept or reject, and its
		// button reloads the friend list.
		ShowAlertDialog (friendRequestAlertMessage, this.BackToFriendPage);
	}

	private void BackToFriendPage() {
		// The alert and the friend profile's back button both come here: the dialog is hidden and
		// the list is fetched again.
		HideDialog ();
		GetFriendList ();
	}

	#endregion
	#region rank

	private void SetupRankPage() {
		ChangeScene ("RankPage");
		IOManager.Instance.SetToggleCallBack ("Rank_Personal_Toggle", ChangeRankPage);
		IOManager.Instance.SetToggleCallBack ("Rank_Friend_Toggle", ChangeRankPage);
		IOManager.Instance.SetToggleCallBack ("Rank_Top_Toggle", ChangeRankPage);
		IOManager.Instance.SetButtonCallBack ("Rank_Back_Button", this.BackToProfilePage);

		// Same toggle rule as the info page: an already-on toggle raises no change event, so the
		// personal ranks are asked for directly.
		Toggle personalToggle = PageManager.Instance.GetToggleGameObject ("Rank_Personal_Toggle").toggleRef;
		if (personalToggle.isOn) {
			ChangeRankPage (true);
		} else {
			personalToggle.isOn = true;
		}
	}

	private void ChangeRankPage(bool _isOn) {
		if (!_isOn) {
			return;
		}
		// The toggle that is on picks the request. All three rank results come back to the same
		// rows through SetupRankDataPage.
		if (PageManager.Instance.GetToggleGameObject ("Rank_Personal_Toggle").toggleRef.isOn) {
			StartRequest (PLEngine.Instance.RetrievePersonalRankPage (username, password, version, platform, isMember, world), rankPageLoadingWheelXPos, rankPageLoadingWheelYPos);
		} else if (PageManager.Instance.GetToggleGameObject ("Rank_Friend_Toggle").toggleRef.isOn) {
			StartRequest (PLEngine.Instance.RetrieveFriendRankPage (username, password, version, platform, isMember, world), rankPageLoadingWheelXPos, rankPageLoadingWheelYPos);
		} else if (PageManager.Instance.GetToggleGameObject ("Rank_Top_Toggle").toggleRef.isOn) {
			StartRequest (PLEngine.Instance.RetrieveTopRankPage (username, password, version, platform, isMember, world), rankPageLoadingWheelXPos, rankPageLoadingWheelYPos);
		}
	}

	/// <summary>
	/// The personal, friend and top rank pages share these rows; the toggle that is on tells whose
	/// page and count they are.
	/// </summary>
	private void SetupRankDataPage() {
		// The three rank tabs share one set of rows and RankData's list, but each keeps its own
		// count and page. If neither the personal nor the friend toggle is on, the rows are filled
		// as the top ranks.
		ToggleLoadingWheel (false);
		int count = RankData.Instance.Rank.Count;
		Action<int, int> fillRow = (_row, _index) => {
			PageManager.Instance.GetTextGameObject ("Rank_Row" + _row + "_Position_Text").SetText (RankData.Instance.Rank [_index].Position);
			PageManager.Instance.GetTextGameObject ("Rank_Row" + _row + "_Name_Text").SetText (RankData.Instance.Rank [_index].Name);
			PageManager.Instance.GetTextGameObject ("Rank_Row" + _row + "_Score_Text").SetText (RankData.Instance.Rank [_index].Score);
		};
		if (PageManager.Instance.GetToggleGameObject ("Rank_Personal_Toggle").toggleRef.isOn) {
			this.personalRankCount = count;
			SetupListRows ("Rank_Row", personalRankCount, currentPersonalRankPage, numberOfPersonalRankPerPage, fillRow);
		} else if (PageManager.Instance.GetToggleGameObject ("Rank_Friend_Toggle").toggleRef.isOn) {
			this.friendRankCount = count;
			SetupListRows ("Rank_Row", friendRankCount, currentFriendRankPage, numberOfFriendRankPerPage, fillRow);
		} else {
			this.topRankCount = count;
			SetupListRows ("Rank_Row", topRankCount, currentTopRankPage, numberOfTopRankPerPage, fillRow);
		}
	}

	#endregion
}
