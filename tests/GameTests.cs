/*
 * Plays guest rounds of the bird game through Session, advancing the host with clicks, holds and
 * waits. The checks read object positions, the sprite animation and font stubs, the music
 * AudioSource, GloVar statics and PlayerPrefs. Hit and ClearWorld place or release pooled elements
 * directly, so contacts happen on cue rather than by random spawns. Some tests call GameManager
 * and MoveBackground methods directly, and one reads GameManager's private shield array by
 * reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Session;

/// <summary>The game's jobs, through the host, and the rules they rest on.</summary>
public class GameTests
{
	/// <summary>
	/// The music's AudioSource sits on the AudioManager object, and its volume reflects the sound
	/// setting.
	/// </summary>
	static AudioSource Music() { return Get<AudioSource>("AudioManager"); }

	/// <summary>
	/// A fresh start should show the main menu with the bgm clip playing at volume 1, the sound-on
	/// button and the three league buttons, but not the league background.
	/// </summary>
	[Fact]
	public void StartShowsTheMenuWithMusicSoundButtonsAndLeagueButtons()
	{
		new Session();
		Assert.True(Shown("/Main") && !Shown("/Game"));
		Assert.Equal("bgm", Music().clip.name);
		Assert.True(Music().isPlaying && Music().volume == 1);
		Assert.True(Shown("/Main/BtnSoundOn") && !Shown("/Main/BtnSoundOff"));
		Assert.True(Shown("GuestButton") && Shown("UserButton") && Shown("VipButton"));
		Assert.False(Shown("PocketLeagueBackground"));
	}

	/// <summary>
	/// A guest round runs in Default mode with score 0 and opens the tutorial with time stopped.
	/// After OK and 1.8 s, the bird's sprite is at local x -250 and holding for 0.3 s raises the
	/// player.
	/// </summary>
	[Fact]
	public void GuestRoundStartsOutsideTheLeagueWithTheTutorialAndTheBirdsEntry()
	{
		Session game = new Session();
		game.Do("click GuestButton");
		Assert.True(Shown("/Game") && !Shown("/Main") && !Shown("GuestButton"));
		Assert.Equal(PLController.GameplayMode.Default, PLController.Instance.gameplayMode);
		Assert.Equal("0", Get<exSpriteFont>("/Game/UI/FontScore").text);
		Assert.True(Shown("UIMenuTutorial"));
		Assert.Equal(0, Time.timeScale);

		game.Do("click BtnOK", "wait 1.8");
		// The last argument is the precision: equal to 3 decimal places.
		Assert.Equal(-250, Object("/Game/GamePlay/Player/Main").transform.localPosition.x, 3);
		float y = Y("/Game/GamePlay/Player");
		game.Do("hold", "wait 0.3");
		Assert.True(Y("/Game/GamePlay/Player") > y);
	}

	/// <summary>
	/// Holding for 0.8 s should clamp the player exactly at maxHeight with the fly animation. The
	/// world is cleared so nothing is hit during the 2 s sink, which ends exactly at minHeight with
	/// no animation playing.
	/// </summary>
	[Fact]
	public void HoldingClimbsToTheTopAndReleasingSinksToTheBottom()
	{
		Session game = new Session();
		game.PlayAsGuest();
		game.Do("hold", "wait 0.8");
		Assert.Equal(GloVar.maxHeight, Y("/Game/GamePlay/Player"));
		Assert.Equal("BirdFly", Get<exSpriteAnimation>("/Game/GamePlay/Player/Main").playing);
		ClearWorld();
		game.Do("release", "wait 2");
		Assert.Equal(GloVar.minHeight, Y("/Game/GamePlay/Player"));
		Assert.Null(Get<exSpriteAnimation>("/Game/GamePlay/Player/Main").playing);
	}

	/// <summary>
	/// After 1.2 s of play, the score has risen and the speed has grown but stays under 22. The
	/// nearer cloud has scrolled left, and at least one pooled letter is active.
	/// </summary>
	[Fact]
	public void TheWorldScoresDistanceSpeedsUpScrollsAndSpawnsFromThePools()
	{
		Session game = new Session();
		game.PlayAsGuest();
		GameManager manager = Get<GameManager>("MainCamera");
		float speed = manager.currentSpeed;
		game.Do("hold", "wait 0.6", "release", "wait 0.6");
		Assert.True(GloVar.currentScore > 0);
		Assert.True(manager.currentSpeed > speed && manager.currentSpeed < 22);
		Assert.True(Object("/Game/Background/cloud2").transform.localPosition.x < 0);
		Assert.Contains(Pool("Letter"), e => e._active);
	}

	/// <summary>
	/// An element 5 units right of -boundaryLine should be released within one 0.02 s wait. A
	/// balloon placed at x 1000, y 0 should move 2 units vertically in that time.
	/// </summary>
	[Fact]
	public void ElementsLeaveThroughTheLeftEdgeAndBalloonsBob()
	{
		Session game = new Session();
		game.PlayAsGuest();
		GameElement balloon = Pool("Balloon")[0];
		balloon._active = true;
		balloon._position = new Vector2(-GloVar.boundaryLine + 5, GloVar.maxHeight - 1);
		game.Do("wait 0.02");
		Assert.False(balloon._active);

		balloon._active = true;
		balloon._position = new Vector2(1000, 0);
		game.Do("wait 0.02");
		Assert.Equal(2, System.Math.Abs(balloon._position.y), 3);
		// Past the top, a rising balloon turns down and stops its animation; a sinking one goes on down.
		balloon._position = new Vector2(1000, GloVar.maxHeight + 1);
		game.Do("wait 0.1");
		Assert.True(balloon._position.y < GloVar.maxHeight && balloon._animation.playing == null);
	}

	/// <summary>
	/// A letter adds 35 to 36 once and then has its collider off, so the next 0.1 s adds only a
	/// little distance. A shield is used up and gives the shield animation. The lightning hit that
	/// follows keeps the round going and shows the explosion, and only the bomb ends the round.
	/// </summary>
	[Fact]
	public void LetterScoresOnceShieldTakesOneHitBombEndsTheRound()
	{
		Session game = new Session();
		game.PlayAsGuest();
		GameElement letter = Hit("Letter");
		float score = GloVar.currentScore;
		game.Do("wait 0.02");
		Assert.InRange(GloVar.currentScore - score, 35, 36);
		Assert.False(letter._collider.enabled);
		game.Do("wait 0.1");
		Assert.True(GloVar.currentScore - score < 37);

		GameElement shield = Hit("Shield");
		game.Do("wait 0.02");
		Assert.False(shield._active);
		Assert.Equal("BirdShield", Get<exSpriteAnimation>("/Game/GamePlay/Player/Main").playing);
		Hit("Lightning");
		game.Do("wait 0.02");
		Assert.True(GloVar.isPlaying);
		Assert.True(Get<exSprite>("Explosion").enabled);

		Hit("Bomb");
		game.Do("wait 0.02");
		Assert.False(GloVar.isPlaying);
	}

	/// <summary>
	/// The result menu appears between 0.5 and 1.1 s after the bomb, with score and highscore
	/// equal. On a restart, an immediate bomb scores less, so the highscore shown and stored under
	/// "Player HighScore" stays at the first round's score.
	/// </summary>
	[Fact]
	public void GameOverShowsTheResultAndKeepsOnlyAHigherScoreAcrossARestart()
	{
		Session game = new Session();
		game.PlayAsGuest();
		game.Do("wait 1");
		Hit("Bomb");
		game.Do("wait 0.5");
		Assert.False(Shown("UIMenuResult"));
		game.Do("wait 0.6");
		int score = (int) GloVar.currentScore;
		Assert.True(Shown("UIMenuResult") && !Shown("PLUIMenuResult"));
		Assert.Equal(score.ToString(), Get<exSpriteFont>("UIMenuResult/FontScore").text);
		Assert.Equal(score.ToString(), Get<exSpriteFont>("UIMenuResult/FontHighscore").text);

		Session restarted = new Session(game.prefsFile);
		restarted.PlayAsGuest();
		Assert.True(Shown("DisplayBird"));
		Hit("Bomb");
		restarted.Do("wait 1.1");
		Assert.Equal(score.ToString(), Get<exSpriteFont>("UIMenuResult/FontHighscore").text);
		Assert.Equal(score, PlayerPrefs.GetInt("Player HighScore"));
	}

	/// <summary>
	/// Pause stops time and, in a guest round, offers restart and menu. Restart zeroes the score
	/// and resumes play, and menu returns to the main page.
	/// </summary>
	[Fact]
	public void PauseResumeRestartAndBackToTheMenu()
	{
		Session game = new Session();
		game.PlayAsGuest();
		game.Do("click BtnPause");
		Assert.Equal(0, Time.timeScale);
		Assert.True(Shown("UIMenuPause/BtnRestart") && Shown("UIMenuPause/BtnMenu"));
		game.Do("click BtnResume");
		Assert.True(GloVar.isPlaying && !Shown("UIMenuPause"));

		game.Do("wait 1", "click BtnPause", "click UIMenuPause/BtnRestart");
		Assert.Equal(0, GloVar.currentScore);
		Assert.True(GloVar.isPlaying && !Shown("UIMenuPause"));

		game.Do("click BtnPause", "click UIMenuPause/BtnMenu");
		Assert.True(Shown("/Main") && !Shown("/Game") && Shown("GuestButton"));
	}

	/// <summary>
	/// Sound off sets the volume to 0 and survives a restart on the same prefs. The pause menu's
	/// sound-off button turns sound back on at 0.5 and stores 1 under "Sound".
	/// </summary>
	[Fact]
	public void SoundSwitchesFromBothMenusAndStaysAcrossARestart()
	{
		Session game = new Session();
		game.Do("click /Main/BtnSoundOn");
		Assert.Equal(0, Music().volume);
		Assert.True(Shown("/Main/BtnSoundOff"));

		Session restarted = new Session(game.prefsFile);
		Assert.True(Shown("/Main/BtnSoundOff") && !Shown("/Main/BtnSoundOn"));
		restarted.PlayAsGuest();
		Assert.Equal(0, Music().volume);
		restarted.Do("click BtnPause", "click UIMenuPause/BtnSoundOff");
		Assert.Equal(0.5f, Music().volume);
		Assert.Equal(1, PlayerPrefs.GetInt("Sound"));
	}

	/// <summary>
	/// OK on the first round's tutorial stores 1 under "IsTutorial", so a restart skips it.
	/// BtnTutorial reopens it with play stopped, and OK resumes at time scale 1.
	/// </summary>
	[Fact]
	public void TutorialOpensOnTheFirstRoundOnlyAndReopensFromItsButton()
	{
		Session game = new Session();
		game.Do("click GuestButton", "click BtnOK");
		Assert.Equal(1, PlayerPrefs.GetInt("IsTutorial"));

		Session restarted = new Session(game.prefsFile);
		restarted.Do("click GuestButton");
		Assert.False(Shown("UIMenuTutorial"));
		restarted.Do("click BtnTutorial");
		Assert.True(Shown("UIMenuTutorial") && !GloVar.isPlaying);
		restarted.Do("click BtnOK");
		Assert.True(GloVar.isPlaying && Time.timeScale == 1);
	}

	/// <summary>
	/// Back in a guest round returns to the menu without a prompt. On the menu, back asks once and
	/// sets Esc, so after the prompt is cleared a further back raises no new one.
	/// </summary>
	[Fact]
	public void BackKeyEndsAGuestRoundThenOnTheMenuAsksToExitOnce()
	{
		Session game = new Session();
		game.PlayAsGuest();
		game.Do("back");
		Assert.True(Shown("/Main") && !GloVar.isPlaying);
		Assert.Null(AdManager.prompt);
		game.Do("back");
		Assert.Equal("Exit Game: Confirm? [Yes/No]", AdManager.prompt);
		Assert.True(AdManager.Esc);
		AdManager.prompt = null;
		game.Do("back");
		Assert.Null(AdManager.prompt);
	}

	/// <summary>
	/// Each of the 300 rounds sets currentTime to the round number and empties the pools, so
	/// generateLevel is tried at every time from 0 to 299 starting from empty pools. Non-letter
	/// elements must land within the height band.
	/// </summary>
	[Fact]
	public void EveryLaneAndLetterPatternStaysNearTheBand()
	{
		new Session().Do("click GuestButton");
		GameManager manager = Get<GameManager>("MainCamera");
		for (int round = 0; round < 300; round++) {
			GloVar.currentTime = round;
			foreach (GameElement element in Pool("Letter").Concat(Pool("Balloon")).Concat(Pool("Lightning")).Concat(Pool("Shield")))
				element._active = false;
			manager.generateLevel();
			foreach (GameElement element in Pool("Balloon").Concat(Pool("Lightning")).Concat(Pool("Shield")).Where(e => e._active))
				Assert.InRange(element._position.y, GloVar.minHeight, GloVar.maxHeight);
			// The two-row pattern sits 30 above and below its lane position.
			foreach (GameElement letter in Pool("Letter").Where(e => e._active))
				Assert.InRange(letter._position.y, GloVar.minHeight - 30, GloVar.maxHeight + 30);
		}
	}

	/// <summary>
	/// The shield pool holds a single element, so the second call finds nothing free and the first
	/// shield keeps x 100.
	/// </summary>
	[Fact]
	public void AFullPoolSpawnsNothing()
	{
		new Session().Do("click GuestButton");
		GameManager manager = Get<GameManager>("MainCamera");
		GameElement[] shields = (GameElement[]) typeof(GameManager).GetField("shields", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
		manager.generateElement(shields, 100, 0);
		manager.generateElement(shields, 300, 0);
		Assert.Equal(100, shields.Single()._position.x);
	}

	/// <summary>
	/// adjustBg(3800) should leave cloud2 at -50 and the first mountain at -1140. adjustBg(-60)
	/// should wrap cloud2 to 10 - 3750, that is -3740.
	/// </summary>
	[Fact]
	public void BackgroundLayersWrapIntoTheirRange()
	{
		new Session().Do("click GuestButton");
		MoveBackground background = Get<MoveBackground>("/Game/Background");
		background.adjustBg(3800);
		Assert.Equal(-50, Object("/Game/Background/cloud2").transform.localPosition.x, 2);
		Assert.Equal(-1140, Object("/Game/Background/bgMountain1").transform.localPosition.x, 2);
		background.adjustBg(-60);
		Assert.Equal(10 - 3750, Object("/Game/Background/cloud2").transform.localPosition.x, 2);
	}
}
