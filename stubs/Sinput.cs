// Stand-in for the Sinput input library: the buttons Up, Down, Left, Right, Jump, Submit and Cancel
// are read from the keyboard stand-in (UnityEngine.Input) under those names.
using System.Collections.Generic;
using UnityEngine;

public static class Sinput
{
	// Frames a held button waits before it repeats, then between repeats.
	const int repeatDelay = 24;
	const int repeatEvery = 6;

	// The press (its frame) of each button that ResetInputs told to stop counting.
	static readonly Dictionary<string, int> ignored = new Dictionary<string, int>();

	public static bool GetButton(string button)
	{
		return Input.held.TryGetValue(button, out int pressed) && !(ignored.TryGetValue(button, out int frame) && frame == pressed);
	}

	public static bool GetButtonDown(string button) => GetButton(button) && Input.GetKeyDown(button);

	/// <summary>
	/// True on the press, then every few frames while the button stays held.
	/// </summary>
	public static bool GetButtonDownRepeating(string button)
	{
		if (!GetButton(button))
		{
			return false;
		}
		int held = Time.frameCount - Input.held[button];
		return held == 0 || (held >= repeatDelay && (held - repeatDelay) % repeatEvery == 0);
	}

	/// <summary>
	/// Buttons held now stop counting until they are released and pressed again.
	/// </summary>
	public static void ResetInputs()
	{
		foreach (var key in Input.held)
		{
			ignored[key.Key] = key.Value;
		}
	}
}
