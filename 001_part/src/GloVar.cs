/*
 * Holds game-wide static state that the other scripts read and write: scene and play flags, score,
 * life, time and the playfield limits.
 */
using UnityEngine;

[System.Serializable]
public class GloVar : MonoBehaviour {

	[System.NonSerialized]
	public static string currentScene = "Main";
	[System.NonSerialized]
	public static int boundaryLine = 1500;
	[System.NonSerialized]
	public static int maxHeight = 260;
	[System.NonSerialized]
	public static int minHeight = -340;
	
	[System.NonSerialized]
	public static bool isPlaying = false;
	[System.NonSerialized]
	public static bool isBetweenResult = false;
	[System.NonSerialized]
	public static float currentScore;
	[System.NonSerialized]
	public static float currentLife; 
	[System.NonSerialized]
	public static int highScore;                     
	[System.NonSerialized]
	public static float currentTime;                             
	[System.NonSerialized]
	public static bool isSoundLoad;
	[System.NonSerialized]
	public static bool isSoundOn = true;
	[System.NonSerialized]
	public static bool isLoadAds;
	[System.NonSerialized]
	public static bool isTutorialOn = false;
	
	[System.NonSerialized]
	public static string GCLeaderboardID = "YOUR_LEADERBOARD_ID";
	
	public virtual void Main() {}	
	
} 
