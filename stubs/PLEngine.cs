// Stand-in for the league service client (PLEngine). There is no server: the accounts, their
// stocks, games, history, friends and notifications live in memory. Each request waits a frame,
// checks what the server would (password, login, membership, taken username, stock) and then
// fills the data classes and raises its JobComplete event, or raises its Error event.
// Membership is never sold here: an account is a paid member only through MakeMember, which no
// part of the program calls. The service content below is seeded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PLEngine : MonoBehaviour
{
	public static PLEngine Instance;

	class Account
	{
		public string Username, Password, Nickname, Mobile, Email, BirthDate, Country;
		public bool Member, LoggedIn;
		public Dictionary<string, int> Stock = new Dictionary<string, int> { { "Coin", 100 }, { "Gold", 10 }, { "Gem1", 5 } };
		public int BestScore, BestTournamentScore, BestPracticeTime;
		public List<HistoryItem> History = new List<HistoryItem>();
		public List<Account> Friends = new List<Account>();
		public List<NotificationItem> Notifications = new List<NotificationItem>();
	}

	// Seeded service content.
	string quickMatchBet = "50";
	List<GroupChallengeItem> groupChallenges = new List<GroupChallengeItem> { new GroupChallengeItem { ID = "1", Name = "Weekend Challenge", Fee = "20" } };
	string tournamentStatus = "Pocket Cup: open";
	string tournamentFee = "30";
	string practiceFee = "10";
	List<NewsItem> news = new List<NewsItem> { new NewsItem { Title = "Welcome", Content = "The new league season has started." } };

	/// <summary>What ButtonAvailabilityRequest answers; every control is available unless a test switches one off.</summary>
	public ButtonAvailablityData availability = new ButtonAvailablityData();

	List<Account> accounts = new List<Account>();
	Dictionary<string, (Account account, string mode)> games = new Dictionary<string, (Account, string)>();
	int nextID = 1;

	public event Action OnLoginJobComplete, OnButtonAvailabilityJobComplete, OnProfileJobComplete, OnRegisterJobComplete;
	public event Action<string> OnLoginError, OnButtonAvailabilityError, OnProfileError, OnRegisterError;
	public event Action OnRetrieveQuickMatchDetailsJobComplete, OnSearchQuickMatchJobComplete, OnSubmitQuickMatchScoreJobComplete;
	public event Action<string> OnRetrieveQuickMatchDetailsError, OnSearchQuickMatchError, OnSubmitQuickMatchScoreError;
	public event Action OnRetrieveGroupChallengeListJobComplete, OnPlayGroupChallengeGameJobComplete, OnSubmitGroupChallengeScoreJobComplete;
	public event Action<string> OnRetrieveGroupChallengeListError, OnPlayGroupChallengeGameError, OnSubmitGroupChallengeScoreError;
	public event Action OnRetrieveTournamentStatusJobComplete, OnPlayTournamentGameJobComplete, OnSubmitTournamentScoreJobComplete;
	public event Action<string> OnRetrieveTournamentStatusError, OnPlayTournamentGameError, OnSubmitTournamentScoreError;
	public event Action OnRetrievePracticeDetailsJobComplete, OnPlayPracticeGameJobComplete, OnSubmitPlayPracticeTimeJobComplete;
	public event Action<string> OnRetrievePracticeDetailsError, OnPlayPracticeGameError, OnSubmitPlayPracticeTimeError;
	public event Action OnRetrieveStockCountJobComplete;
	public event Action<string> OnRetrieveStockCountError;
	public event Action OnRetrieveNotificationJobComplete, OnRetrieveNotificationDataJobComplete, OnRetrieveNewsJobComplete, OnRetrieveHistoryJobComplete;
	public event Action<string> OnRetrieveNotificationError, OnRetrieveNotificationDataError, OnRetrieveNewsError, OnRetrieveHistoryError;
	public event Action OnRetrieveFriendListJobComplete, OnSearchUserJobComplete, OnAddFriendJobComplete, OnDeleteFriendJobComplete, OnAcceptFriendJobComplete, OnRejectFriendJobComplete;
	public event Action<string> OnRetrieveFriendListError, OnSearchUserError, OnAddFriendError, OnDeleteFriendError, OnAcceptFriendError, OnRejectFriendError;
	public event Action OnRetrievePersonalRankPageJobComplete, OnRetrieveFriendRankPageJobComplete, OnRetrieveTopRankPageJobComplete;
	public event Action<string> OnRetrievePersonalRankPageError, OnRetrieveFriendRankPageError, OnRetrieveTopRankPageError;

	void Awake()
	{
		Instance = this;
		PlayerData.Instance = new PlayerData();
		ButtonAvailablityData.Instance = new ButtonAvailablityData();
		InfoData.Instance = new InfoData();
		GameData.Instance = new GameData();
		FriendData.Instance = new FriendData();
		RankData.Instance = new RankData();
	}

	/// <summary>Makes the account a paid member, as a purchase would. Only tests call it.</summary>
	public void MakeMember(string username) { Get(username).Member = true; }

	Account Get(string username) { return accounts.FirstOrDefault(a => a.Username == username); }

	/// <summary>The logged-in account a request is made for; otherwise the error is raised and null returned.</summary>
	Account Caller(string username, string password, Action<string> error, bool loginNeeded = true)
	{
		Account account = Get(username);
		string message = account == null ? "User not found" : account.Password != password ? "Wrong password"
			: loginNeeded && !account.LoggedIn ? "Not logged in" : null;
		if (message == null) return account;
		error?.Invoke(message);
		return null;
	}

	// Login, profile and registration

	public IEnumerator LoginRequest(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		Account account = Caller(username, password, OnLoginError, false);
		if (account == null) yield break;
		if (isMember == "True" && !account.Member) {
			OnLoginError?.Invoke("This account is not a paid member");
			yield break;
		}
		account.LoggedIn = true;
		OnLoginJobComplete?.Invoke();
	}

	public IEnumerator ButtonAvailabilityRequest(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		if (Caller(username, password, OnButtonAvailabilityError) == null) yield break;
		ButtonAvailablityData.Instance = availability;
		OnButtonAvailabilityJobComplete?.Invoke();
	}

	public IEnumerator ProfileRequest(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		Account account = Caller(username, password, OnProfileError);
		if (account == null) yield break;
		PlayerData.Instance.Name = account.Nickname;
		PlayerData.Instance.ProfilePicURL = PictureURL(account);
		FillRanks(account);
		FillStock(account);
		OnProfileJobComplete?.Invoke();
	}

	public IEnumerator RegisterUserRequest(string username, string password, string version, string platform, string isMember, string world,
		string nickname, string mobile, string email, string birthDate, string country)
	{
		yield return null;
		if (Get(username) != null) {
			OnRegisterError?.Invoke("Username already taken");
			yield break;
		}
		accounts.Add(new Account { Username = username, Password = password, Nickname = nickname, Mobile = mobile, Email = email, BirthDate = birthDate, Country = country });
		OnRegisterJobComplete?.Invoke();
	}

	public IEnumerator LogoutRequest(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		Account account = Caller(username, password, null);
		if (account != null) account.LoggedIn = false;
	}

	public IEnumerator RetrieveStockCount(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		Account account = Caller(username, password, OnRetrieveStockCountError);
		if (account == null) yield break;
		FillStock(account);
		OnRetrieveStockCountJobComplete?.Invoke();
	}

	void FillStock(Account account)
	{
		PlayerData.Instance.PlayerStock = account.Stock.Select(s => new StockItem { grade = s.Key, amount = s.Value.ToString() }).ToList();
	}

	string PictureURL(Account account) { return "https://pictures.pocket-league.example/" + account.Username + ".png"; }

	/// <summary>The world rank: one more than the accounts with a better best league score.</summary>
	string WorldRank(Account account) { return (1 + accounts.Count(a => a.BestScore > account.BestScore)).ToString(); }

	void FillRanks(Account account)
	{
		PlayerData.Instance.Rank = WorldRank(account);
		PlayerData.Instance.TournamentRank = (1 + accounts.Count(a => a.BestTournamentScore > account.BestTournamentScore)).ToString();
	}

	// Games: starting takes the bet or fee in Coin and answers a game ID; a submitted score goes to
	// the history, the best scores and so the ranks.

	bool StartGame(Account account, string fee, string mode, Action<string> error)
	{
		if (account == null) return false;
		if (account.Stock["Coin"] < int.Parse(fee)) {
			error?.Invoke("Not enough Coin: " + fee + " needed");
			return false;
		}
		account.Stock["Coin"] -= int.Parse(fee);
		GameData.Instance.GameID = (nextID++).ToString();
		games[GameData.Instance.GameID] = (account, mode);
		return true;
	}

	bool Submit(Account account, string gameID, string score, Action<string> error)
	{
		if (account == null) return false;
		if (!games.TryGetValue(gameID, out var game) || game.account != account) {
			error?.Invoke("Unknown game");
			return false;
		}
		games.Remove(gameID);
		int points = (int) float.Parse(score);
		account.History.Insert(0, new HistoryItem { GameID = gameID, Mode = game.mode, Score = score, Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm") });
		if (game.mode == "Practice")
			account.BestPracticeTime = Math.Max(account.BestPracticeTime, points);
		else
			account.BestScore = Math.Max(account.BestScore, points);
		if (game.mode == "Tournament") account.BestTournamentScore = Math.Max(account.BestTournamentScore, points);
		FillRanks(account);
		return true;
	}

	public IEnumerator RetrieveQuickMatchDetails(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		if (Caller(username, password, OnRetrieveQuickMatchDetailsError) == null) yield break;
		GameData.Instance.QuickMatchBet = quickMatchBet;
		OnRetrieveQuickMatchDetailsJobComplete?.Invoke();
	}

	public IEnumerator SearchQuickMatch(string username, string password, string version, string platform, string isMember, string world, string bet)
	{
		yield return null;
		if (StartGame(Caller(username, password, OnSearchQuickMatchError), bet, "QuickMatch", OnSearchQuickMatchError))
			OnSearchQuickMatchJobComplete?.Invoke();
	}

	public IEnumerator SubmitQuickMatchScore(string username, string password, string version, string platform, string isMember, string world, string gameID, string score)
	{
		yield return null;
		if (Submit(Caller(username, password, OnSubmitQuickMatchScoreError), gameID, score, OnSubmitQuickMatchScoreError))
			OnSubmitQuickMatchScoreJobComplete?.Invoke();
	}

	public IEnumerator RetrieveGroupChallengeList(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		if (Caller(username, password, OnRetrieveGroupChallengeListError) == null) yield break;
		GameData.Instance.GroupChallenge = groupChallenges.ToList();
		OnRetrieveGroupChallengeListJobComplete?.Invoke();
	}

	public IEnumerator PlayGroupChallengeGame(string username, string password, string version, string platform, string isMember, string world, string groupChallengeID)
	{
		yield return null;
		GroupChallengeItem challenge = groupChallenges.FirstOrDefault(c => c.ID == groupChallengeID);
		if (challenge == null)
			OnPlayGroupChallengeGameError?.Invoke("Unknown group challenge");
		else if (StartGame(Caller(username, password, OnPlayGroupChallengeGameError), challenge.Fee, "GroupChallenge", OnPlayGroupChallengeGameError))
			OnPlayGroupChallengeGameJobComplete?.Invoke();
	}

	public IEnumerator SubmitGroupChallengeScore(string username, string password, string version, string platform, string isMember, string world, string gameID, string score)
	{
		yield return null;
		if (Submit(Caller(username, password, OnSubmitGroupChallengeScoreError), gameID, score, OnSubmitGroupChallengeScoreError))
			OnSubmitGroupChallengeScoreJobComplete?.Invoke();
	}

	/// <summary>The opponents are the other accounts that have played the tournament, best first.</summary>
	public IEnumerator RetrieveTournamentStatus(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		Account account = Caller(username, password, OnRetrieveTournamentStatusError);
		if (account == null) yield break;
		GameData.Instance.TournamentStatus = tournamentStatus;
		GameData.Instance.TournamentFee = tournamentFee;
		GameData.Instance.Opponent = Ranking(accounts.Where(a => a != account && a.BestTournamentScore > 0), a => a.BestTournamentScore);
		OnRetrieveTournamentStatusJobComplete?.Invoke();
	}

	public IEnumerator PlayTournamentGame(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		if (StartGame(Caller(username, password, OnPlayTournamentGameError), tournamentFee, "Tournament", OnPlayTournamentGameError))
			OnPlayTournamentGameJobComplete?.Invoke();
	}

	public IEnumerator SubmitTournamentScore(string username, string password, string version, string platform, string isMember, string world, string gameID, string score)
	{
		yield return null;
		if (Submit(Caller(username, password, OnSubmitTournamentScoreError), gameID, score, OnSubmitTournamentScoreError))
			OnSubmitTournamentScoreJobComplete?.Invoke();
	}

	public IEnumerator RetrievePracticeDetails(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		Account account = Caller(username, password, OnRetrievePracticeDetailsError);
		if (account == null) yield break;
		GameData.Instance.PracticeFee = practiceFee;
		GameData.Instance.PracticeBestTime = account.BestPracticeTime.ToString();
		OnRetrievePracticeDetailsJobComplete?.Invoke();
	}

	public IEnumerator PlayPracticeGame(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		if (StartGame(Caller(username, password, OnPlayPracticeGameError), practiceFee, "Practice", OnPlayPracticeGameError))
			OnPlayPracticeGameJobComplete?.Invoke();
	}

	public IEnumerator SubmitPlayPracticeTime(string username, string password, string version, string platform, string isMember, string world, string gameID, string playTime)
	{
		yield return null;
		if (Submit(Caller(username, password, OnSubmitPlayPracticeTimeError), gameID, playTime, OnSubmitPlayPracticeTimeError))
			OnSubmitPlayPracticeTimeJobComplete?.Invoke();
	}

	// Notifications, news and history

	public IEnumerator RetrieveNotificationRequest(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		Account account = Caller(username, password, OnRetrieveNotificationError);
		if (account == null) yield break;
		InfoData.Instance.Notification = account.Notifications.ToList();
		OnRetrieveNotificationJobComplete?.Invoke();
	}

	public IEnumerator RetrieveNotificationData(string username, string password, string version, string platform, string isMember, string world, string notificationID)
	{
		yield return null;
		Account account = Caller(username, password, OnRetrieveNotificationDataError);
		if (account == null) yield break;
		InfoData.Instance.NotificationDetail = account.Notifications.FirstOrDefault(n => n.ID == notificationID);
		if (InfoData.Instance.NotificationDetail == null)
			OnRetrieveNotificationDataError?.Invoke("Notification not found");
		else
			OnRetrieveNotificationDataJobComplete?.Invoke();
	}

	public IEnumerator RetrieveNews(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		if (Caller(username, password, OnRetrieveNewsError) == null) yield break;
		InfoData.Instance.News = news.ToList();
		OnRetrieveNewsJobComplete?.Invoke();
	}

	public IEnumerator RetrieveHistory(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		Account account = Caller(username, password, OnRetrieveHistoryError);
		if (account == null) yield break;
		InfoData.Instance.History = account.History.ToList();
		OnRetrieveHistoryJobComplete?.Invoke();
	}

	// Friends

	UserItem User(Account account)
	{
		return new UserItem { ID = account.Username, Name = account.Nickname, Rank = WorldRank(account), ProfilePicURL = PictureURL(account) };
	}

	public IEnumerator RetrieveFriendList(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		Account account = Caller(username, password, OnRetrieveFriendListError);
		if (account == null) yield break;
		FriendData.Instance.Friend = account.Friends.Select(User).ToList();
		OnRetrieveFriendListJobComplete?.Invoke();
	}

	/// <summary>Other accounts whose username or nickname contains the name, case ignored.</summary>
	public IEnumerator SearchUser(string username, string password, string version, string platform, string isMember, string world, string searchUserName)
	{
		yield return null;
		Account account = Caller(username, password, OnSearchUserError);
		if (account == null) yield break;
		FriendData.Instance.SearchUser = accounts.Where(a => a != account && (a.Username + "\n" + a.Nickname).Contains(searchUserName, StringComparison.OrdinalIgnoreCase)).Select(User).ToList();
		OnSearchUserJobComplete?.Invoke();
	}

	/// <summary>Sends the user a friend request, as a notification.</summary>
	public IEnumerator AddFriend(string username, string password, string version, string platform, string isMember, string world, string userID)
	{
		yield return null;
		Account account = Caller(username, password, OnAddFriendError);
		Account friend = Get(userID);
		if (account == null) yield break;
		string message = friend == null ? "User not found" : friend == account ? "You cannot befriend yourself"
			: account.Friends.Contains(friend) ? "Already friends"
			: friend.Notifications.Any(n => n.Type == "FriendRequest" && n.Sender == username) ? "Friend request already sent" : null;
		if (message != null) {
			OnAddFriendError?.Invoke(message);
			yield break;
		}
		friend.Notifications.Add(new NotificationItem { ID = (nextID++).ToString(), Type = "FriendRequest", Sender = username, Message = account.Nickname + " wants to be your friend" });
		OnAddFriendJobComplete?.Invoke();
	}

	/// <summary>Removes the friend request; accepting it also makes the two accounts friends.</summary>
	IEnumerator AnswerFriendRequest(string username, string password, string notificationID, bool accept, Action complete, Action<string> error)
	{
		yield return null;
		Account account = Caller(username, password, error);
		if (account == null) yield break;
		NotificationItem request = account.Notifications.FirstOrDefault(n => n.ID == notificationID && n.Type == "FriendRequest");
		if (request == null) {
			error?.Invoke("Friend request not found");
			yield break;
		}
		account.Notifications.Remove(request);
		Account friend = Get(request.Sender);
		if (accept && friend != null && !account.Friends.Contains(friend)) {
			account.Friends.Add(friend);
			friend.Friends.Add(account);
		}
		complete?.Invoke();
	}

	public IEnumerator AcceptFriend(string username, string password, string version, string platform, string isMember, string world, string notificationID)
	{
		return AnswerFriendRequest(username, password, notificationID, true, () => OnAcceptFriendJobComplete?.Invoke(), m => OnAcceptFriendError?.Invoke(m));
	}

	public IEnumerator RejectFriend(string username, string password, string version, string platform, string isMember, string world, string notificationID)
	{
		return AnswerFriendRequest(username, password, notificationID, false, () => OnRejectFriendJobComplete?.Invoke(), m => OnRejectFriendError?.Invoke(m));
	}

	public IEnumerator DeleteFriend(string username, string password, string version, string platform, string isMember, string world, string userID)
	{
		yield return null;
		Account account = Caller(username, password, OnDeleteFriendError);
		Account friend = Get(userID);
		if (account == null) yield break;
		if (friend == null || !account.Friends.Contains(friend)) {
			OnDeleteFriendError?.Invoke("Not a friend");
			yield break;
		}
		account.Friends.Remove(friend);
		friend.Friends.Remove(account);
		OnDeleteFriendJobComplete?.Invoke();
	}

	// Ranking, by best league score

	List<ScoreItem> Ranking(IEnumerable<Account> players, Func<Account, int> score)
	{
		return players.OrderByDescending(score).ThenBy(a => a.Username)
			.Select((a, i) => new ScoreItem { Position = (i + 1).ToString(), Name = a.Nickname, Score = score(a).ToString() }).ToList();
	}

	/// <summary>The world ranking from the place just above the player's.</summary>
	public IEnumerator RetrievePersonalRankPage(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		Account account = Caller(username, password, OnRetrievePersonalRankPageError);
		if (account == null) yield break;
		int place = accounts.OrderByDescending(a => a.BestScore).ThenBy(a => a.Username).ToList().IndexOf(account);
		RankData.Instance.Rank = Ranking(accounts, a => a.BestScore).Skip(Math.Max(place - 1, 0)).ToList();
		OnRetrievePersonalRankPageJobComplete?.Invoke();
	}

	/// <summary>The player and the player's friends.</summary>
	public IEnumerator RetrieveFriendRankPage(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		Account account = Caller(username, password, OnRetrieveFriendRankPageError);
		if (account == null) yield break;
		RankData.Instance.Rank = Ranking(account.Friends.Append(account), a => a.BestScore);
		OnRetrieveFriendRankPageJobComplete?.Invoke();
	}

	public IEnumerator RetrieveTopRankPage(string username, string password, string version, string platform, string isMember, string world)
	{
		yield return null;
		if (Caller(username, password, OnRetrieveTopRankPageError) == null) yield break;
		RankData.Instance.Rank = Ranking(accounts, a => a.BestScore);
		OnRetrieveTopRankPageJobComplete?.Invoke();
	}
}
