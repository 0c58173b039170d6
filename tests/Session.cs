using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The program started afresh in the example's host. The engine and the game keep their state in
/// statics, so a start first puts every static field back as a new process has it. A session
/// made with the prefs file of an earlier one is a restart of the program on the same device.
/// </summary>
public class Session
{
	static List<(FieldInfo field, object value)> initial;

	public readonly string prefsFile;
	public readonly Host host;

	public Session(string prefsFile = null)
	{
		if (initial == null) {
			initial = new List<(FieldInfo, object)>();
			foreach (Type type in new[] { typeof(GameObject), typeof(PLController), typeof(MainUI) }.SelectMany(t => t.Assembly.GetTypes()).Where(t => !t.Name.Contains('<'))) {
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
					initial.Add((field, field.FieldType.IsValueType || field.FieldType == typeof(string) ? field.GetValue(null) : null));
			}
		}
		foreach ((FieldInfo field, object value) in initial) field.SetValue(null, value);

		this.prefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", this.prefsFile);
		host = new Host();
	}

	/// <summary>Runs host commands; each must find its control.</summary>
	public void Do(params string[] commands)
	{
		foreach (string command in commands) Assert.Equal("", host.Run(command));
	}

	public static GameObject Object(string name) { return GameObject.Find(name); }
	public static bool Shown(string name) { return GameObject.Find(name) != null; }
	public static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
	public static string Text(string name) { return Get<Text>(name).text; }
	public static float Y(string name) { return GameObject.Find(name).transform.position.y; }

	/// <summary>Puts a pooled element of that kind on the bird, so the next physics step reports the contact.</summary>
	public static GameElement Hit(string kind)
	{
		GameElement element = Pool(kind).First(e => !e._active);
		element._active = true;
		element._position = new Vector2(GameObject.Find("/Game/GamePlay/Player/Main").transform.position.x, Y("/Game/GamePlay/Player/Main"));
		return element;
	}

	public static GameElement[] Pool(string kind)
	{
		Transform container = GameObject.Find("/Game/GamePlay").transform;
		return Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i).GetComponent<GameElement>()).Where(e => e && e.name == kind).ToArray();
	}

	/// <summary>Releases every element on screen, so no random spawn meets the bird during a check.</summary>
	public static void ClearWorld()
	{
		foreach (GameElement element in new[] { "Bomb", "Lightning", "Balloon", "Letter", "Shield" }.SelectMany(Pool)) element._active = false;
	}

	/// <summary>A guest round, past the first round's tutorial and the bird's entry.</summary>
	public void PlayAsGuest()
	{
		Do("click GuestButton");
		if (Shown("BtnOK")) Do("click BtnOK");
		Do("wait 1.8");
	}

	public void Register(string username, string nickname, string password = "secret")
	{
		if (Shown("UserButton")) Do("click UserButton");
		if (Shown("User_Register_Button")) Do("click User_Register_Button");
		Do("type RegisterPage_Username_TextField " + username, "type RegisterPage_Password_TextField " + password,
			"type RegisterPage_Nickname_TextField " + nickname, "type RegisterPage_Mobile_TextField 0812",
			"type RegisterPage_Email_TextField " + username + "@mail.example");
		if (!Get<Toggle>("RegisterPage_Term_Toggle").isOn) Do("click RegisterPage_Term_Toggle");
		Do("click RegisterPage_Confirm_Button", "wait 0.1");
	}

	/// <summary>Registers and closes the success dialog, which leaves the user login page open, then logs in.</summary>
	public void RegisterAndLogin(string username, string nickname)
	{
		Register(username, nickname);
		Do("click Okay");
		Login(username);
	}

	/// <summary>From the user login page; waits out the four loading stages.</summary>
	public void Login(string username, string password = "secret")
	{
		Do("type User_Username_InputField " + username, "type User_Password_InputField " + password, "click User_Login_Button", "wait 10");
	}

	/// <summary>From the profile: picks the mode, plays, scores a letter, hits a bomb and waits for the league result.</summary>
	public void PlayRound(string mode)
	{
		Do("click Profile_Play_Button", "wait 0.1", "click PlayMenu_" + mode + "_Toggle", "wait 0.1", "click PlayMenu_" + mode + "_Play_Button", "wait 0.1");
		if (Shown("BtnOK")) Do("click BtnOK");
		Do("wait 1.8");
		Hit("Letter");
		Do("wait 0.1");
		Hit("Bomb");
		Do("wait 1.1");
	}

	public void Logout()
	{
		Do("click Profile_Logout_Button", "click Yes");
	}
}
