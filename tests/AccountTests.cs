/*
 * Drives the league account screens through a fresh Session per test: host commands go through Do,
 * and the checks read which objects are shown, their texts, PlayerPrefs keys and fields on the
 * controller, engine and advert singletons. A Session built on an earlier one's prefs file stands
 * for a relaunch on the same device. One theory hooks engine job-completed events to log the
 * account out on the service, so that a chosen loading stage fails. Another switches off
 * availability fields by reflection before login.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Session;

/// <summary>League accounts: start, login, register, privacy policy, profile, logout, back key and advert, through the host.</summary>
public class AccountTests
{
	/// <summary>
	/// Steps an engine request's enumerator to its end on the spot, ignoring whatever each step
	/// yields, so the request has finished before the caller goes on.
	/// </summary>
	static void Run(IEnumerator request) { while (request.MoveNext()) {} }

	/// <summary>
	/// Only the username is typed, so the confirm click should flag the other required fields and
	/// send nothing: no dialog and no loading wheel. A later login with that name then finds no
	/// such user.
	/// </summary>
	[Fact]
	public void RegisterFlagsMissingTextsAndSendsNothing()
	{
		Session league = new Session();
		league.Do("click UserButton", "click User_Register_Button", "type RegisterPage_Username_TextField ann", "click RegisterPage_Confirm_Button", "wait 0.1");
		Assert.False(Shown("RegisterPage_Username_Missing_Text"));
		Assert.True(Shown("RegisterPage_Password_Missing_Text") && Shown("RegisterPage_Nickname_Missing_Text") && Shown("RegisterPage_Email_Missing_Text"));
		Assert.False(Shown("PopUpDialog") || Shown("LoadingWheelPage"));
		league.Do("click RegisterPage_Cancel_Button");
		league.Login("ann");
		Assert.Equal("User not found", Text("DialogText"));
	}

	/// <summary>
	/// Each row is typed into the date fields and the values read back. 31 February 2001 becomes
	/// 28, and 29 February 2000 stays because 2000 is a leap year. Month 13 with day 0 becomes 12
	/// and 31. A null expected year means 1800 is replaced by the current year minus three, which
	/// is computed at run time so the row does not age.
	/// </summary>
	[Theory]
	[InlineData("2001", "2", "31", "2001", "2", "28")]
	[InlineData("2000", "2", "29", "2000", "2", "29")]
	[InlineData("1800", "13", "0", null, "12", "31")]
	public void RegisterDateFieldsClamp(string year, string month, string day, string clampedYear, string clampedMonth, string clampedDay)
	{
		Session league = new Session();
		league.Do("click UserButton", "click User_Register_Button", "type RegisterPage_Year_TextField " + year,
			"type RegisterPage_Month_TextField " + month, "type RegisterPage_Day_TextField " + day);
		Assert.Equal(clampedYear ?? (DateTime.Now.Year - 3).ToString(), Get<InputField>("RegisterPage_Year_TextField").text);
		Assert.Equal(clampedMonth, Get<InputField>("RegisterPage_Month_TextField").text);
		Assert.Equal(clampedDay, Get<InputField>("RegisterPage_Day_TextField").text);
	}

	/// <summary>
	/// A first registration with a country chosen succeeds, and its Okay leads to the user login
	/// page. Registering the same username again fails. Yes retries and meets the same refusal, and
	/// No goes back to the register page with the dialog closed.
	/// </summary>
	[Fact]
	public void RegisterSucceedsThenATakenNameOffersRetryOrBack()
	{
		Session league = new Session();
		league.Do("click UserButton", "click User_Register_Button", "choose RegisterPage_Country_DropDown Japan");
		league.Register("ann", "Ann");
		Assert.Equal("Register Successful", Text("DialogText"));
		league.Do("click Okay");
		Assert.True(Shown("LoginAsUserPage") && !Shown("PopUpDialog"));

		league.Register("ann", "Other");
		Assert.Equal("Username already taken. Try again?", Text("DialogText"));
		league.Do("click Yes", "wait 0.1");
		Assert.Equal("Username already taken. Try again?", Text("DialogText"));
		league.Do("click No");
		Assert.True(Shown("RegisterPage") && !Shown("PopUpDialog"));
	}

	/// <summary>
	/// A wrong password shows its dialog without reaching the loading page. The right one opens a
	/// profile built from the account: world rank 1 because it is the only account, a new user's
	/// 100 coin and 10 gold, VIP gems and More hidden, the inactive notification button, and
	/// exactly one interstitial requested.
	/// </summary>
	[Fact]
	public void WrongPasswordReturnsToLoginThenTheProfileShowsTheAccount()
	{
		Session league = new Session();
		league.Register("ann", "Ann");
		league.Do("click Okay");
		league.Login("ann", "wrong");
		Assert.Equal("Wrong password", Text("DialogText"));
		Assert.False(Shown("LoadingPage"));
		league.Do("click Okay");
		Assert.True(Shown("LoginAsUserPage"));

		league.Login("ann");
		Assert.Equal(PLController.Page.Profile, PLController.Instance.currentPage);
		Assert.Equal("Ann", Text("Profile_User_Name_Text"));
		Assert.Equal("1", Text("Profile_Ranking_World_Text"));
		Assert.Equal("100", Text("Profile_Stock_User_Coin_Text"));
		Assert.Equal("10", Text("Profile_Stock_User_Gold_Text"));
		Assert.False(Shown("Profile_Stock_Vip_Gem1_Text") || Shown("Profile_Stock_More_Button"));
		Assert.Equal("https://pictures.pocket-league.example/ann.png", PageManager.Instance.GetImageGameObject("Profile_User_ProfilePicture_Background_Image").imageURL);
		Assert.True(Shown("Profile_Notification_Button") && !Shown("Profile_NotificationActive_Button"));
		Assert.Equal(1, PLAdvertManager.Instance.interstitialsRequested);
	}

	/// <summary>
	/// Each stage's handler is attached to the job-completed event of the stage before it, so that
	/// stage's request meets a logged-out account. Every stage must end in the same dialog with
	/// neither the loading nor the profile page shown, and Okay must return to the login page.
	/// </summary>
	[Theory]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	public void AnErrorInALoadingStageReturnsToLoginAndTheNextLoginFinishes(int stage)
	{
		Session league = new Session();
		league.Register("ann", "Ann");
		league.Do("click Okay");
		// Logging the account out on the service after the stage before makes this stage's request fail.
		Action logout = () => Run(PLEngine.Instance.LogoutRequest("ann", "secret", "", "", "False", ""));
		if (stage == 2) PLEngine.Instance.OnLoginJobComplete += logout;
		if (stage == 3) PLEngine.Instance.OnButtonAvailabilityJobComplete += logout;
		if (stage == 4) PLEngine.Instance.OnRetrieveNotificationJobComplete += logout;
		league.Login("ann");
		Assert.Equal("Not logged in", Text("DialogText"));
		Assert.False(Shown("LoadingPage") || Shown("ProfilePage"));
		league.Do("click Okay");
		Assert.True(Shown("LoginAsUserPage"));
		// With the handlers removed, the second login passes every stage and reaches the profile.
		PLEngine.Instance.OnLoginJobComplete -= logout;
		PLEngine.Instance.OnButtonAvailabilityJobComplete -= logout;
		PLEngine.Instance.OnRetrieveNotificationJobComplete -= logout;
		league.Login("ann");
		Assert.True(Shown("ProfilePage"));
	}

	/// <summary>
	/// Remember me on the user page stores the username in PlayerPrefs. A restart on the same prefs
	/// file refills the username field and turns the toggle on. Switching the toggle off before a
	/// later login deletes both keys, so a third start shows an empty username.
	/// </summary>
	[Fact]
	public void RememberMeRefillsTheLoginAcrossARestartUntilSwitchedOff()
	{
		Session league = new Session();
		league.Register("ann", "Ann");
		league.Do("click Okay", "click User_RememberMe_Toggle");
		league.Login("ann");
		Assert.Equal("ann", PlayerPrefs.GetString("USER_USERNAME"));
		// The VIP page's toggle is off, so its login stores nothing, whatever the user page's says.
		league.Logout();
		league.Do("click VipButton", "type Vip_Username_InputField ann", "type Vip_Password_InputField secret", "click Vip_Login_Button");
		Assert.False(PlayerPrefs.HasKey("VIP_USERNAME") || PlayerPrefs.HasKey("VIP_REMEMBERME"));

		// Same prefs file, so this is a relaunch. The account is registered again because the
		// restart resets the engine's statics along with everything else.
		Session restarted = new Session(league.prefsFile);
		restarted.Do("click UserButton");
		Assert.Equal("ann", Get<InputField>("User_Username_InputField").text);
		Assert.True(Get<Toggle>("User_RememberMe_Toggle").isOn);
		restarted.Register("ann", "Ann");
		restarted.Do("click Okay", "click User_RememberMe_Toggle");
		restarted.Login("ann");
		Assert.False(PlayerPrefs.HasKey("USER_USERNAME") || PlayerPrefs.HasKey("USER_REMEMBERME"));

		new Session(league.prefsFile).Do("click UserButton");
		Assert.Equal("", Get<InputField>("User_Username_InputField").text);
	}

	/// <summary>
	/// A VIP login with an ordinary account is refused and stays on the VIP page, with the
	/// controller's world already set. After MakeMember the same click reaches a profile that shows
	/// gems and the More button instead of gold.
	/// </summary>
	[Fact]
	public void VipLoginIsRefusedUnlessTheAccountIsAPaidMember()
	{
		Session league = new Session();
		league.Register("ann", "Ann");
		league.Do("click Okay", "click User_Cancel_Button", "click VipButton", "type Vip_Username_InputField ann", "type Vip_Password_InputField secret", "click Vip_Login_Button", "wait 3");
		Assert.Equal("This account is not a paid member", Text("DialogText"));
		league.Do("click Okay");
		Assert.True(Shown("LoginAsVipPage"));
		Assert.Equal("POCKET-M", PLController.Instance.world);

		PLEngine.Instance.MakeMember("ann");
		league.Do("click Vip_Login_Button", "wait 10");
		Assert.Equal("5", Text("Profile_Stock_Vip_Gem1_Text"));
		Assert.True(Shown("Profile_Stock_More_Button") && !Shown("Profile_Stock_User_Gold_Text"));
	}

	/// <summary>
	/// No on the logout question keeps the profile open. Logout answers Yes, and after a short wait
	/// the main menu is back with the guest button, without the league background or a dialog, and
	/// a new login from the user page works again.
	/// </summary>
	[Fact]
	public void LogoutAsksThenGoesBackToTheMainMenuAndANewLoginWorks()
	{
		Session league = new Session();
		league.RegisterAndLogin("ann", "Ann");
		league.Do("click Profile_Logout_Button");
		Assert.Equal("Do you really want to log out?", Text("DialogText"));
		league.Do("click No");
		Assert.True(Shown("ProfilePage") && !Shown("PopUpDialog"));

		league.Logout();
		league.Do("wait 0.1");
		Assert.True(Shown("/Main") && Shown("GuestButton") && !Shown("PocketLeagueBackground") && !Shown("PopUpDialog"));
		Assert.Equal(PLController.Page.Main, PLController.Instance.currentPage);

		league.Do("click UserButton");
		league.Login("ann");
		Assert.Equal(PLController.Page.Profile, PLController.Instance.currentPage);
	}

	/// <summary>
	/// Back walks from register to user login to the main menu, and from the play menu to the
	/// profile. On the main page it raises the quit alert: No leaves the host running, and Yes sets
	/// its quit flag.
	/// </summary>
	[Fact]
	public void BackKeyFollowsThePagesAndQuitsFromTheMainPage()
	{
		Session league = new Session();
		league.Do("click UserButton", "click User_Register_Button", "back");
		Assert.True(Shown("LoginAsUserPage"));
		league.Do("back");
		Assert.True(Shown("GuestButton") && !Shown("PocketLeagueBackground"));

		league.RegisterAndLogin("ann", "Ann");
		league.Do("click Profile_Play_Button", "wait 0.1", "back");
		Assert.True(Shown("ProfilePage") && !Shown("PlayMenu"));
		league.Logout();
		league.Do("back");
		Assert.Equal("Quit: Do you want to quit? [Yes/No]", EtceteraAndroid.alert);
		league.Do("answer No");
		Assert.False(league.host.quit);
		league.Do("back", "answer Yes");
		Assert.True(league.host.quit);
	}

	/// <summary>
	/// The advert object is matched by its name. Clicking it counts one opened link, and the terms
	/// button on the register page loads the terms page into the web view stub.
	/// </summary>
	[Fact]
	public void PrivacyPolicyAndAdvertOpenTheirLinks()
	{
		Session league = new Session();
		Assert.Equal("PocketLeagueAdvert", PLAdvertManager.Instance.adsObject.name);
		league.Do("click PocketLeagueAdvert", "click UserButton", "click User_Register_Button", "click RegisterPage_Term_Button");
		Assert.Equal(1, PLAdvertManager.Instance.linksOpened);
		Assert.Equal("http://www.game-portal.example/TermsOfUse.html", EtceteraAndroid.webViewUrl);
	}

	/// <summary>
	/// Each word names a field of the engine's availability data that is set to "0" before login.
	/// The play menu should then open on the first mode still available, in the order quick match,
	/// group challenge, tournament, practice. The first switched-off mode's toggle must not be
	/// interactable, and Friend also disables the profile's friends button.
	/// </summary>
	[Theory]
	[InlineData("PlayQuickMatch", "PlayMenu_GroupChallenge_Toggle")]
	[InlineData("PlayQuickMatch PlayGroupChallenge", "PlayMenu_Tournament_Toggle")]
	[InlineData("PlayQuickMatch PlayGroupChallenge PlayTournament", "PlayMenu_Practice_Toggle")]
	[InlineData("PlayGroupChallenge Friend", "PlayMenu_QuickMatch_Toggle")]
	public void UnavailableControlsAreDisabledAndThePlayPageStartsOnTheFirstModeLeft(string switchedOff, string toggleOn)
	{
		Session league = new Session();
		league.Register("ann", "Ann");
		league.Do("click Okay");
		// SetValue works by field name, so each word must match a public field of
		// ButtonAvailablityData exactly.
		foreach (string control in switchedOff.Split(' '))
			typeof(ButtonAvailablityData).GetField(control).SetValue(PLEngine.Instance.availability, "0");
		league.Login("ann");
		Assert.Equal(switchedOff.Contains("Friend"), !Get<UnityEngine.UI.Button>("Profile_Friends_Button").interactable);
		league.Do("click Profile_Play_Button", "wait 0.1");
		Assert.True(Get<Toggle>(toggleOn).isOn);
		// Substring(4) drops the leading "Play". For example, PlayGroupChallenge gives
		// PlayMenu_GroupChallenge_Toggle.
		Assert.False(Get<Toggle>("PlayMenu_" + switchedOff.Split(' ')[0].Substring(4) + "_Toggle").interactable);
	}
}
