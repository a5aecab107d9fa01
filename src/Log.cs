/*
 * Forwards each message unchanged to Unity's Debug.Log console output.
 */
using UnityEngine;

public static class Log
{
	public static void Print(string message)
	{
		Debug.Log(message);
	}
}
