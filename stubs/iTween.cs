// Stand-in for the iTween tweening plug-in: MoveTo moves the target's local x over time, after a
// delay, with the easeInOutQuad or linear curve, then sends "oncomplete" to "oncompletetarget".
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Hashtable args;
	float elapsed;
	float fromX;
	bool begun;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		target.AddComponent<iTween>().args = args;
	}

	public static void Stop(GameObject target)
	{
		while (target.GetComponent<iTween>()) DestroyImmediate(target.GetComponent<iTween>());
	}

	float Arg(string key) { return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : 0; }

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < Arg("delay")) return;
		if (!begun) {
			begun = true;
			fromX = transform.localPosition.x;
		}
		float t = Arg("time") > 0 ? Mathf.Min((elapsed - Arg("delay")) / Arg("time"), 1) : 1;
		if ((string) args["easetype"] == "easeInOutQuad")
			t = t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
		Vector3 position = transform.localPosition;
		// Only local x moves, toward the hash's x; iTween also moves y and z, and works in world
		// space unless islocal is set.
		position.x = fromX + (Arg("x") - fromX) * t;
		transform.localPosition = position;
		if (elapsed - Arg("delay") < Arg("time")) return;
		DestroyImmediate(this);
		if (args["oncomplete"] is string message)
			((args["oncompletetarget"] as GameObject) ?? gameObject).SendMessage(message);
	}
}
