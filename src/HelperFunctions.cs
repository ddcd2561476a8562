/*
 * Finds a child object anywhere under a given object by its name.
 */
using UnityEngine;

public class HelperFunctions
{
	/// <summary>
	/// The first object named withName among the children of fromGameObject at any depth, inactive
	/// ones included, searched depth first; a direct child path is also accepted.
	/// </summary>
	public static GameObject GetChildGameObject(GameObject fromGameObject, string withName)
	{
		if (fromGameObject == null)
		{
			return null;
		}

		Transform found = FindInChildren(fromGameObject.transform, withName);
		if (found == null)
		{
			// A path ("A/B") or an object whose children are made on demand.
			found = fromGameObject.transform.Find(withName);
		}
		return found != null ? found.gameObject : null;
	}

	private static Transform FindInChildren(Transform parent, string withName)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == withName)
			{
				return child;
			}
			Transform deeper = FindInChildren(child, withName);
			if (deeper != null)
			{
				return deeper;
			}
		}
		return null;
	}
}
