// Stand-in for iTween's path helper (iTweenPath): a named list of points; GetPath(name) gives the
// points of the enabled path of that name as an array for iTween's "path" argument.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	static readonly Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>(StringComparer.OrdinalIgnoreCase);

	public string pathName = "Path";
	public List<Vector3> nodes = new List<Vector3>();

	void OnEnable()
	{
		paths[pathName] = this;
	}

	void OnDisable()
	{
		iTweenPath current;
		if (paths.TryGetValue(pathName, out current) && current == this) paths.Remove(pathName);
	}

	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath path;
		if (requestedName != null && paths.TryGetValue(requestedName, out path) && path != null)
			return path.nodes.ToArray();
		return null;
	}
}
