/*
 * Plays league rounds from the profile's play menu after registering and logging in through
 * Session. The checks cover the stocks and each mode's details, the fee each mode takes, the
 * league result screen, the history row, and the refusal of a bet larger than the stock. A league
 * round should hide the guest pause menu's restart and menu buttons, and a later guest round
 * should bring them back.
 */
using UnityEngine;
using Xunit;
using static Session;

/// <summary>League rounds: the play page and a round in each mode, through the host.</summary>
public class RoundTests
{
	/// <summary>
	/// A new account has 100 coin and 10 gold, and the quick match bet is 50. Each mode toggle
	/// hides the previous panel but keeps its toggle. Expected values: one group challenge row with
	/// fee 20, tournament fee 30, practice fee 10 with best time 0.
	/// </summary>
	[Fact]
	public void PlayPageShowsTheStocksAndEachModesDetails()
	{
		Session league = new Session();
		league.RegisterAndLogin("ann", "Ann");
		league.Do("click Profile_Play_Button", "wait 0.1");
		Assert.Equal("100", Text("PlayMenu_Stock_Coin_Text"));
		Assert.Equal("10", Text("PlayMenu_Stock_Gold_Text"));
		Assert.Equal("50", Text("PlayMenu_QuickMatch_Bet_Text"));

		league.Do("click PlayMenu_GroupChallenge_Toggle", "wait 0.1");
		Assert.True(!Shown("PlayMenu_QuickMatch") && Shown("PlayMenu_QuickMatch_Toggle"));
		Assert.Equal("Weekend Challenge", Text("PlayMenu_GroupChallenge_Row0_Name_Text"));
		Assert.Equal("20", Text("PlayMenu_GroupChallenge_Row0_Fee_Text"));
		Assert.False(Shown("PlayMenu_GroupChallenge_Row1_Image"));

		league.Do("click PlayMenu_Tournament_Toggle", "wait 0.1");
		Assert.Equal("Pocket Cup: open", Text("PlayMenu_Tournament_Status_Text"));
		Assert.Equal("30", Text("PlayMenu_Tournament_Fee_Text"));

		league.Do("click PlayMenu_Practice_Toggle", "wait 0.1");
		Assert.True(Shown("PlayMenu_Practice") && !Shown("PlayMenu_Tournament"));
		Assert.Equal("10", Text("PlayMenu_Practice_Fee_Text"));
		Assert.Equal("0", Text("PlayMenu_Practice_BestTime_Text"));
	}

	/// <summary>
	/// Each row pairs a mode with its fee, which the profile's coin must show deducted from 100
	/// after the round. The page is named after the mode plus "Game", for example QuickMatchGame.
	/// </summary>
	[Theory]
	[InlineData("QuickMatch", 50)]
	[InlineData("GroupChallenge", 20)]
	[InlineData("Tournament", 30)]
	[InlineData("Practice", 10)]
	public void EachModeTakesItsFeeAndSubmitsWhatItCounts(string mode, int fee)
	{
		Session league = new Session();
		league.RegisterAndLogin("ann", "Ann");
		league.Do("click Profile_Play_Button", "wait 0.1", "click PlayMenu_" + mode + "_Toggle", "wait 0.1", "click PlayMenu_" + mode + "_Play_Button", "wait 0.1");
		Assert.True(Shown("/Game") && !Shown("PocketLeagueBackground"));
		Assert.Equal(mode + "Game", PLController.Instance.currentPage.ToString());
		league.Do("click BtnOK", "click BtnPause");
		Assert.False(Shown("UIMenuPause/BtnRestart") || Shown("UIMenuPause/BtnMenu"));
		league.Do("click BtnResume", "wait 1.8");
		Hit("Letter");
		league.Do("wait 0.1");
		Hit("Bomb");
		league.Do("wait 1.1");
		// The league result font should show the score floored to a whole number, for example 35.7
		// as "35".
		string score = Mathf.Floor(GloVar.currentScore).ToString();
		Assert.True(Shown("PLUIMenuResult") && Shown("GameOverButton") && !Shown("UIMenuResult"));
		Assert.Equal(score, Get<exSpriteFont>("PLUIMenuResult/FontScore").text);

		league.Do("click GameOverButton", "wait 0.1");
		Assert.True(Shown("ProfilePage") && !Shown("GameOver"));
		Assert.Equal((100 - fee).ToString(), Text("Profile_Stock_User_Coin_Text"));

		league.Do("click Profile_Notification_Button", "wait 0.1", "click Info_History_Toggle", "wait 0.1");
		Assert.Equal(mode, Text("Info_History_Row0_Mode_Text"));
		// Practice counts the whole seconds played, about four; the others the floored score, at least 35.
		if (mode == "Practice")
			Assert.InRange(int.Parse(Text("Info_History_Row0_Score_Text")), 2, 6);
		else
			Assert.Equal(score, Text("Info_History_Row0_Score_Text"));
	}

	/// <summary>
	/// Two quick matches at 50 each take the coin from 100 to 0. A third must then be refused with
	/// the error dialog, and Okay returns to the profile.
	/// </summary>
	[Fact]
	public void ABetLargerThanTheStockShowsTheErrorDialog()
	{
		Session league = new Session();
		league.RegisterAndLogin("ann", "Ann");
		league.PlayRound("QuickMatch");
		league.Do("click GameOverButton", "wait 0.1");
		league.PlayRound("QuickMatch");
		league.Do("click GameOverButton", "wait 0.1");
		Assert.Equal("0", Text("Profile_Stock_User_Coin_Text"));

		league.Do("click Profile_Play_Button", "wait 0.1", "click PlayMenu_QuickMatch_Play_Button", "wait 0.1");
		Assert.Equal("Not enough Coin: 50 needed", Text("DialogText"));
		Assert.False(Shown("/Game/UI") && GloVar.isPlaying);
		league.Do("click Okay");
		Assert.True(Shown("ProfilePage") && !Shown("PopUpDialog"));
	}

	/// <summary>
	/// After a league round and a logout, a guest round's pause menu should offer restart and menu
	/// again.
	/// </summary>
	[Fact]
	public void AGuestRoundAfterALeagueRoundHasTheFullPauseMenu()
	{
		Session league = new Session();
		league.RegisterAndLogin("ann", "Ann");
		league.Do("click Profile_Play_Button", "wait 0.1", "click PlayMenu_QuickMatch_Play_Button", "wait 0.1", "click BtnOK", "click BtnPause", "click BtnResume");
		Hit("Bomb");
		league.Do("wait 1.1", "click GameOverButton", "wait 0.1");
		league.Logout();
		league.Do("click GuestButton", "click BtnPause");
		Assert.True(Shown("UIMenuPause/BtnRestart") && Shown("UIMenuPause/BtnMenu"));
	}
}
