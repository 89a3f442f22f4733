/*
 * Static helpers for Euclidean distance, a minutes:seconds clock and a string of hearts.
 */
using System;
using UnityEngine;

public static class HelpFuncs
{
	public static float getdist(float ax, float ay, float bx, float by)
	{
		float dx = ax - bx;
		float dy = ay - by;
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	public static string formattime(float t)
	{
		string result = String.Empty;
		int minutes = 0;
		// Seconds round up: 125.2 loses two 60s to 5.2, giving 2:06, and 59.5 rounds to 60, giving
		// 1:00.
		while (Mathf.CeilToInt(t) >= 60)
		{
			t -= 60f;
			minutes++;
		}
		int seconds = Mathf.CeilToInt(t);
		if (seconds < 10)
		{
			result = minutes.ToString() + ":0" + seconds.ToString();
		}
		else
		{
			result = minutes.ToString() + ":" + seconds.ToString();
		}
		return result;
	}

	public static string livesdisplay(int n)
	{
		string result = String.Empty;
		// A zero or negative n gives an empty string.
		for (int i = 0; i < n; i++)
		{
			result += "♥";
		}
		return result;
	}

	public static void palall(int v)
	{
	}

	public static void oprint(string s)
	{
	}

	public static void oprint2(string s)
	{
	}

	public static void sprint(string s)
	{
	}
}
