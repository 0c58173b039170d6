// The host's part of the Unity player, which Unity itself would do: load the scene from the scene
// list, run the player loop, turn typed commands into touches, clicks and key presses, and print
// what is on screen. It holds no game logic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Host
{
	/// <summary>
	/// Set when the game quits or by the quit command; Program reads no more commands once it is
	/// true.
	/// </summary>
	public bool quit;

	public Host()
	{
		Application.quitting += () => quit = true;
		// Engine.Load is handed the scene builder, and scene.txt is looked for next to the
		// executable; one frame is then run before any command is read.
		Engine.Load(() => Build(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "scene.txt"))));
		Engine.Frame();
	}

	/// <summary>
	/// One non-empty line of scene.txt split into words, the first being the name or keyword, with
	/// the more deeply indented lines below it as its children.
	/// </summary>
	class Line
	{
		public string[] words;
		public List<Line> children = new List<Line>();
	}

	static void Build(string[] lines)
	{
		// Holds the lines that can still take children, each with its indent; the root at -1 is
		// never removed, so every line finds a parent.
		List<(int indent, Line line)> open = new List<(int, Line)> { (-1, new Line()) };
		// Only lines with '#' in their first column are skipped; a '#' further in is the
		// copy-number placeholder that Create fills.
		foreach (string text in lines.Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))) {
			int indent = text.Length - text.TrimStart().Length;
			Line line = new Line { words = text.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries) };
			// Drops the open lines indented as far or further, so the last one left is the parent.
			// Example: Game at 0, Input at 2, Menu at 2: when Menu comes, Input is dropped and
			// Menu goes under Game.
			open.RemoveAll(o => o.indent >= indent);
			open.Last().line.children.Add(line);
			open.Add((indent, line));
		}
		foreach (Line line in open[0].line.children) {
			// A top-level sound line adds its clips under Sounds/, where AudioManager.Load looks
			// them up; every other top-level line becomes a root object.
			if (line.words[0] == "sound")
				foreach (string clip in line.words.Skip(1)) Resources.Add("Sounds/" + clip, new AudioClip { name = clip });
			else
				Create(line, null, "");
		}
	}

	/// <summary>
	/// A word xN makes N copies numbered 0 to N-1, each putting its number in place of '#' in the
	/// name and handing it down, so with "Slot# x3" and a child "Label#", Slot0 holds Label0;
	/// without xN the parent's number is used.
	/// </summary>
	static void Create(Line line, Transform parent, string index)
	{
		string repeat = line.words.FirstOrDefault(w => w.Length > 1 && w[0] == 'x' && char.IsDigit(w[1]));
		for (int i = 0; i < (repeat == null ? 1 : int.Parse(repeat.Substring(1))); i++) {
			string copy = repeat == null ? index : i.ToString();
			string name = line.words[0].Replace("#", copy);
			// A name may be written as a path; the object gets only its last part.
			GameObject go = new GameObject(name.Split('/').Last());
			go.transform.parent = parent;
			foreach (string word in line.words.Skip(1)) {
				// Each further word sets a tag, adds a box collider (size=2x3 splits into 2 and
				// 3), deactivates the object, or adds the component it names; on and group need a
				// Toggle added by an earlier word, and grouped toggles share one ToggleGroup on
				// the parent.
				if (word.StartsWith("tag=")) go.tag = word.Substring(4);
				else if (word.StartsWith("size=")) go.AddComponent<BoxCollider>().size = new Vector2(float.Parse(word.Split('=', 'x')[1]), float.Parse(word.Split('=', 'x')[2]));
				else if (word == "off") go.SetActive(false);
				else if (word == "on") go.GetComponent<Toggle>().isOn = true;
				else if (word == "group") go.GetComponent<Toggle>().group = parent.GetComponent<ToggleGroup>() ?? parent.gameObject.AddComponent<ToggleGroup>();
				else if (word != repeat) go.AddComponent(ComponentType(word));
			}
			foreach (Line child in line.children) Create(child, go.transform, copy);
			// A name starting with @ is also stored as a resource under the rest of the name,
			// after its children exist, so the stored object holds its whole subtree.
			if (name.StartsWith("@")) Resources.Add(name.Substring(1), go);
		}
	}

	/// <summary>
	/// Looks in the assemblies holding GameObject, PLController and MainUI, by full name or with
	/// UnityEngine. put before it, so AudioSource and UI.Text both resolve; a word matching no type
	/// throws.
	/// </summary>
	static Type ComponentType(string name)
	{
		return new[] { typeof(GameObject), typeof(PLController), typeof(MainUI) }.SelectMany(a => a.Assembly.GetTypes())
			.First(t => t.FullName == name || t.FullName == "UnityEngine." + name);
	}

	/// <summary>Runs one typed command; only show prints anything, apart from a mistake.</summary>
	public string Run(string command)
	{
		// The command, the name or argument, and the text for type and choose.
		string[] words = command.Trim().Split(' ', 3);
		// Split(' ', 3) keeps the rest of the command whole, so typed text and option names may
		// hold spaces while object names may not.
		string argument = words.Length > 1 ? words[1] : "";
		string text = words.Length > 2 ? words[2] : "";
		switch (words[0]) {
		case "show":
			return Show();
		case "wait":
			// Runs frames of Engine.FrameTime until the seconds are reached; the small tolerance
			// keeps a float sum that lands just short of the target from costing one frame more.
			for (float t = 0; t < float.Parse(argument) - 1e-4f; t += Engine.FrameTime) Engine.Frame();
			return "";
		case "hold":
			// hold and release reach the /Game/Input object directly, without the event system and
			// interactable checks that click makes.
			GameObject.Find("/Game/Input").SendMessage("OnMouseDown");
			return "";
		case "release":
			GameObject.Find("/Game/Input").SendMessage("OnMouseUp");
			return "";
		case "back":
			// One frame is run right after the press, before the command returns.
			Engine.PressKey(KeyCode.Escape);
			Engine.Frame();
			return "";
		case "answer":
			// AlertButtonClicked clears the alert and passes the label to whatever listens.
			if (EtceteraAndroid.alert == null) return "no alert is open\n";
			EtceteraAndroidManager.AlertButtonClicked(argument);
			return "";
		case "click":
		case "type":
		case "choose":
			// GameObject.Find finds only active objects, and the argument may be a path.
			GameObject target = GameObject.Find(argument);
			if (!target) return "nothing active is called " + argument + "\n";
			Selectable control = target.GetComponent<Selectable>();
			// UI controls take input through the league's event system, which the league can switch off.
			if (control && !GameObject.Find("PocketLeagueEventSystem")) return "the event system is off\n";
			if (control && !control.interactable) return argument + " is disabled\n";
			if (words[0] == "type") {
				InputField field = target.GetComponent<InputField>();
				// onEndEdit is raised here, as the player ending an edit would raise it, so
				// callbacks set with IOManager.SetInputFieldCallBack run.
				field.text = text;
				field.onEndEdit.Invoke(text);
			} else if (words[0] == "choose") {
				Dropdown dropdown = target.GetComponent<Dropdown>();
				// The option text must match exactly; the first match is chosen.
				int option = dropdown.options.FindIndex(o => o.text == text);
				if (option < 0) return argument + " has no option " + text + "\n";
				dropdown.value = option;
			} else if (control is UnityEngine.UI.Button button) {
				button.onClick.Invoke();
			} else if (control is Toggle toggle) {
				// A toggle of a group stays on when clicked again, as Unity's do.
				if (!(toggle.isOn && toggle.group)) toggle.isOn = !toggle.isOn;
			} else {
				// Objects without a UI control get the mouse messages of a collider click, which
				// is what runs the handlers of the game's own Button.
				target.SendMessage("OnMouseDown");
				target.SendMessage("OnMouseUp");
			}
			return "";
		case "quit":
			quit = true;
			return "";
		default:
			// Any unknown word, help included, prints this list.
			return "commands: show, wait SECONDS, click NAME, hold, release, type NAME TEXT, choose NAME OPTION, back, answer LABEL, quit\n";
		}
	}

	/// <summary>The active objects as a tree, with what each shows; equal siblings are counted.</summary>
	public string Show()
	{
		StringBuilder screen = new StringBuilder();
		screen.AppendLine("time " + Time.time.ToString("0.00") + " s, time scale " + Time.timeScale);
		// Inactive roots, and below them inactive children, are left out, so hidden pages do not
		// print.
		foreach (GameObject root in SceneManager.roots.Where(g => g.activeSelf)) Show(screen, root, 0, 1);
		if (EtceteraAndroid.alert != null) screen.AppendLine("native alert: " + EtceteraAndroid.alert);
		if (EtceteraAndroid.webViewUrl != null) screen.AppendLine("web view: " + EtceteraAndroid.webViewUrl);
		if (AdManager.prompt != null) screen.AppendLine("prompt: " + AdManager.prompt);
		// Reading PLAdvertManager.Instance makes the stub on first use, so this line works even if
		// nothing asked for adverts.
		screen.AppendLine("advert: " + PLAdvertManager.Instance.linksOpened + " link(s) opened, " + PLAdvertManager.Instance.interstitialsRequested + " interstitial(s) asked for");
		return screen.ToString();
	}

	static void Show(StringBuilder screen, GameObject o, int depth, int count)
	{
		// Two spaces of indent per level, then the name and, for a counted group, xN.
		StringBuilder line = new StringBuilder(new string(' ', depth * 2) + o.name + (count > 1 ? " x" + count : ""));
		foreach (Component c in o.GetComponents())
			line.Append(c switch {
				Text t => " \"" + t.text + "\"",
				exSpriteFont f => " \"" + f.text + "\"",
				InputField f => " [" + f.text + "]",
				Toggle t => t.isOn ? " (on)" : " (off)",
				Slider s => " = " + s.value.ToString("0.00"),
				Dropdown d => " <" + (d.value < d.options.Count ? d.options[d.value].text : "") + ">",
				Image _ when PageManager.Instance.GetImageGameObject(o.name).imageURL != null => " picture " + PageManager.Instance.GetImageGameObject(o.name).imageURL,
				exSpriteAnimation a when a.playing != null => " playing " + a.playing,
				exSprite s when !s.enabled => " (sprite hidden)",
				PlayerController p => " y=" + p.transform.position.y,
				AudioSource a when a.isPlaying => " playing " + a.clip.name + " at volume " + a.volume,
				_ => "",
			} + (c is Selectable sel && !sel.interactable ? " (disabled)" : ""));
		screen.AppendLine(line.ToString());
		List<GameObject> children = Enumerable.Range(0, o.transform.childCount).Select(i => o.transform.GetChild(i).gameObject).Where(g => g.activeSelf).ToList();
		// Siblings with the same name print once, with only the first one's subtree; the count
		// appears only when that first one has a GameElement, so three active Coin objects with it
		// print as Coin x3, and without it the others are not printed at all.
		foreach (IGrouping<string, GameObject> same in children.GroupBy(g => g.name))
			Show(screen, same.First(), depth + 1, same.First().GetComponent<GameElement>() ? same.Count() : 1);
	}
}
