// Stand-in for the league service's data classes (PlayerData, ButtonAvailablityData, InfoData,
// GameData, FriendData, RankData): what the service's answers fill in for PLController to read.
// PLEngine creates them afresh in Awake.
using System.Collections.Generic;

public class StockItem
{
	public string grade;
	public string amount;
}

public class PlayerData
{
	public static PlayerData Instance;
	public string Name;
	public string Rank;
	public string TournamentRank;
	public string ProfilePicURL;
	public List<StockItem> PlayerStock = new List<StockItem>();
}

/// <summary>"0" switches a control off; anything else leaves it on.</summary>
public class ButtonAvailablityData
{
	public static ButtonAvailablityData Instance;
	public string Play = "1", PlayQuickMatch = "1", PlayGroupChallenge = "1", PlayTournament = "1", PlayPractice = "1";
	public string Friend = "1", RankPage = "1", ControlCenter = "1", Notification = "1", News = "1", History = "1";
}

public class NotificationItem
{
	public string ID;
	/// <summary>"FriendRequest" for a friend request; its Sender is the username asking.</summary>
	public string Type;
	public string Sender;
	public string Message;
}

public class NewsItem
{
	public string Title;
	public string Content;
}

public class HistoryItem
{
	public string GameID;
	public string Mode;
	/// <summary>The score, or for practice the seconds played.</summary>
	public string Score;
	public string Date;
}

public class InfoData
{
	public static InfoData Instance;
	public List<NotificationItem> Notification = new List<NotificationItem>();
	public NotificationItem NotificationDetail;
	public List<NewsItem> News = new List<NewsItem>();
	public List<HistoryItem> History = new List<HistoryItem>();
}

public class GroupChallengeItem
{
	public string ID;
	public string Name;
	public string Fee;
}

public class ScoreItem
{
	public string Position;
	public string Name;
	public string Score;
}

public class GameData
{
	public static GameData Instance;
	public string QuickMatchBet;
	public List<GroupChallengeItem> GroupChallenge = new List<GroupChallengeItem>();
	public string TournamentStatus;
	public string TournamentFee;
	public List<ScoreItem> Opponent = new List<ScoreItem>();
	public string PracticeFee;
	public string PracticeBestTime;
	public string GameID;
}

public class UserItem
{
	/// <summary>The username.</summary>
	public string ID;
	public string Name;
	public string Rank;
	public string ProfilePicURL;
}

public class FriendData
{
	public static FriendData Instance;
	public List<UserItem> Friend = new List<UserItem>();
	public List<UserItem> SearchUser = new List<UserItem>();
}

public class RankData
{
	public static RankData Instance;
	public List<ScoreItem> Rank = new List<ScoreItem>();
}
