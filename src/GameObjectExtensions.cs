using UnityEngine;

/// <summary>
/// An overload taking several tags; it compares with tag equality, so unknown tags just never
/// match.
/// </summary>
public static class GameObjectExtensions
{
	/// <summary>
	/// Compares given gameobject's tag with a given list of strings
	/// </summary>
	/// <returns><c>true</c>, if any compare return true, <c>false</c> otherwise.</returns>
	public static bool CompareTag(this GameObject GO, params string[] tags)
	{
		foreach (string tag in tags)
		{
			if (GO.tag == tag)
				return true;
		}

		return false;
	}
}
