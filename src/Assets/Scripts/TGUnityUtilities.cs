using UnityEngine;

public static class TGUnityUtilities
{
	// A random number from min to max, both included
	public static int RandomNumber(int min, int max)
	{
		return Random.Range(min, max + 1);
	}
}
