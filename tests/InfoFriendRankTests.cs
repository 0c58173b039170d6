/*
 * Tests the social pages with several accounts in one Session. SwitchUser logs out and back in as
 * another account, SendFriendRequest searches by nickname and sends from the first result row, and
 * OpenFriendRequest builds the shared start in which the second account has the request open. The
 * checks read notification, friend, news, history and rank rows by their row-numbered object
 * names.
 */
using Xunit;
using static Session;

/// <summary>Notifications, news and history, friends and ranking, through the host.</summary>
public class InfoFriendRankTests
{
	/// <summary>
	/// Must start on the profile, because Logout clicks the profile's logout button. Login then
	/// runs from the user page opened here.
	/// </summary>
	static void SwitchUser(Session league, string username)
	{
		league.Logout();
		league.Do("click UserButton");
		league.Login(username);
	}

	/// <summary>
	/// Searches by nickname and picks the first result row. It closes the dialog and leaves the
	/// friend page, so the caller is back on the profile.
	/// </summary>
	static void SendFriendRequest(Session league, string name)
	{
		league.Do("click Profile_Friends_Button", "wait 0.1", "type Friend_Search_InputField " + name, "click Friend_Search_Button", "wait 0.1", "click Friend_SearchUser_Row0_Button", "wait 0.1");
		Assert.Equal("Friend request sent to " + name, Text("DialogText"));
		league.Do("click Okay", "wait 0.1", "click Friend_Back_Button");
	}

	/// <summary>Ann asks Bob to be friends; Bob logs in and opens the request.</summary>
	static Session OpenFriendRequest()
	{
		Session league = new Session();
		league.Register("bob", "Bob");
		league.Do("click Okay");
		league.RegisterAndLogin("ann", "Ann");
		SendFriendRequest(league, "Bob");
		SwitchUser(league, "bob");
		league.Do("click Profile_NotificationActive_Button", "wait 0.1", "click Info_Notification_Row0_Button", "wait 0.1");
		return league;
	}

	/// <summary>
	/// The request shows the sender's username and a message with the nickname, and back returns to
	/// the notification list. Accepting adds a friend row, the other account then sees that
	/// friend's profile, and deleting the friend leaves no row.
	/// </summary>
	[Fact]
	public void AnAcceptedFriendRequestMakesFriendsWhoCanSeeAndDeleteEachOther()
	{
		Session league = OpenFriendRequest();
		Assert.Equal(PLController.Page.NotificationData, PLController.Instance.currentPage);
		Assert.Equal("ann", Text("NotificationData_Sender_Text"));
		Assert.Equal("Ann wants to be your friend", Text("NotificationData_Message_Text"));
		league.Do("back");
		Assert.True(Shown("InfoMenu_Notification") && !Shown("NotificationDataPage"));
		league.Do("click Info_Notification_Row0_Button", "wait 0.1", "click NotificationData_Accept_Button", "wait 0.1");
		Assert.Equal("Friend request accepted", Text("DialogText"));
		league.Do("click Okay", "wait 0.1");
		Assert.Equal("Ann", Text("Friend_Row0_Name_Text"));

		league.Do("click Friend_Back_Button");
		SwitchUser(league, "ann");
		league.Do("click Profile_Friends_Button", "wait 0.1", "click Friend_Row0_Button");
		Assert.Equal("Bob", Text("FriendProfile_Name_Text"));
		Assert.Equal(PLController.Page.FriendProfile, PLController.Instance.currentPage);
		league.Do("back", "wait 0.1");
		Assert.True(Shown("FriendPage"));
		league.Do("click Friend_Row0_Button", "click FriendProfile_Delete_Button", "wait 0.1");
		Assert.Equal("Friend deleted", Text("DialogText"));
		league.Do("click Okay", "wait 0.1");
		Assert.False(Shown("Friend_Row0_Image"));
	}

	/// <summary>
	/// Rejecting the request leaves no friend row, and the notification list opened afterwards has
	/// no rows.
	/// </summary>
	[Fact]
	public void ARejectedFriendRequestLeavesNoFriendAndNoNotification()
	{
		Session league = OpenFriendRequest();
		league.Do("click NotificationData_Reject_Button", "wait 0.1");
		Assert.Equal("Friend request rejected", Text("DialogText"));
		league.Do("click Okay", "wait 0.1");
		Assert.False(Shown("Friend_Row0_Image"));
		// The profile's notification button keeps the state it had at login.
		league.Do("click Friend_Back_Button", "click Profile_NotificationActive_Button", "wait 0.1");
		Assert.False(Shown("Info_Notification_Row0_Image"));
	}

	/// <summary>
	/// Seven accounts are named Player0 to Player6. Searching "player" must list them in
	/// registration order up to at least row 5, and an unknown name must list none.
	/// </summary>
	[Fact]
	public void SearchShowsOnePageOfRowsAndNothingForAnUnknownName()
	{
		Session league = new Session();
		for (int i = 0; i < 7; i++) {
			league.Register("user" + i, "Player" + i);
			league.Do("click Okay");
		}
		league.RegisterAndLogin("ann", "Ann");
		league.Do("click Profile_Friends_Button", "wait 0.1", "type Friend_Search_InputField player", "click Friend_Search_Button", "wait 0.1");
		Assert.Equal("Player5", Text("Friend_SearchUser_Row5_Name_Text"));
		league.Do("type Friend_Search_InputField nobody", "click Friend_Search_Button", "wait 0.1");
		Assert.False(Shown("Friend_SearchUser_Row0_Image"));
	}

	/// <summary>
	/// A fresh account sees the Welcome news row. After a tournament round, the first history row
	/// opens the history page with its mode, and back goes first to the list and then to the
	/// profile.
	/// </summary>
	[Fact]
	public void NewsAndTheHistoryOfALeagueRoundWithItsEntry()
	{
		Session league = new Session();
		league.RegisterAndLogin("ann", "Ann");
		league.Do("click Profile_Notification_Button", "wait 0.1", "click Info_News_Toggle", "wait 0.1");
		Assert.Equal("Welcome", Text("Info_News_Row0_Title_Text"));
		league.Do("back");
		league.PlayRound("Tournament");
		league.Do("click GameOverButton", "wait 0.1", "click Profile_Notification_Button", "wait 0.1", "click Info_History_Toggle", "wait 0.1", "click Info_History_Row0_Button");
		Assert.Equal(PLController.Page.History, PLController.Instance.currentPage);
		Assert.Equal("Tournament", Text("HistoryData_Mode_Text"));
		league.Do("back");
		Assert.True(Shown("InfoMenu_History") && !Shown("HistoryDataPage"));
		league.Do("back");
		Assert.True(Shown("ProfilePage"));
	}

	/// <summary>
	/// The second account plays one round with one letter, which leaves the other at world rank 2.
	/// Its own round with two letters takes rank 1. The top list then shows both in score order,
	/// the friend list only the account itself, and the personal list position 1.
	/// </summary>
	[Fact]
	public void RankPagesOrderByBestScoreAndTheProfileRankFollows()
	{
		Session league = new Session();
		league.Register("bob", "Bob");
		league.Do("click Okay");
		league.RegisterAndLogin("cat", "Cat");
		SwitchUser(league, "bob");
		league.PlayRound("QuickMatch");
		league.Do("click GameOverButton", "wait 0.1");
		SwitchUser(league, "cat");
		Assert.Equal("2", Text("Profile_Ranking_World_Text"));
		league.Do("click Profile_Play_Button", "wait 0.1", "click PlayMenu_QuickMatch_Play_Button", "wait 0.1", "wait 1.8");
		Hit("Letter");
		league.Do("wait 0.1");
		Hit("Letter");
		league.Do("wait 0.1");
		Hit("Bomb");
		league.Do("wait 1.1", "click GameOverButton", "wait 0.1");
		Assert.Equal("1", Text("Profile_Ranking_World_Text"));

		league.Do("click Profile_Ranking_Button", "wait 0.1", "click Rank_Top_Toggle", "wait 0.1");
		Assert.Equal(new[] { "Cat", "Bob" }, new[] { Text("Rank_Row0_Name_Text"), Text("Rank_Row1_Name_Text") });
		Assert.False(Shown("Rank_Row2_Image"));
		league.Do("click Rank_Friend_Toggle", "wait 0.1");
		Assert.Equal("Cat", Text("Rank_Row0_Name_Text"));
		Assert.False(Shown("Rank_Row1_Image"));
		league.Do("click Rank_Personal_Toggle", "wait 0.1");
		Assert.Equal("1", Text("Rank_Row0_Position_Text"));
	}
}
