// Stand-in for the A* Pathfinding Project plug-in (AstarPath with its AstarData and grid graph,
// Pathfinding.GridGraph, Seeker, AIPath, DynamicGridObstacle): the graph keeps its settings and
// blocks nothing, so every node is walkable at no penalty. src/ requests no path itself (its
// movers steer straight at AIPath's target), so there is no path search.
using System;
using UnityEngine;
using Pathfinding;

namespace Pathfinding
{
	public enum NumNeighbours { Four, Eight }

	public enum ColliderType { Sphere, Capsule, Ray }

	public class GraphNode
	{
		public uint Penalty;
	}

	public struct NNInfo
	{
		public GraphNode node;
	}

	public class GraphCollision
	{
		public bool collisionCheck;
		public ColliderType type;
		public float diameter;
		public LayerMask mask;
		public LayerMask heightMask;
		public float height;
		public float collisionOffset;
		public bool heightCheck;
		public float fromHeight;
	}

	public abstract class NavGraph
	{
		public AstarPath active;
	}

	public class GridGraph : NavGraph
	{
		public class TextureData
		{
			public enum ChannelUse { None, Penalty, Position, WalkablePenalty }

			public bool enabled;
			public Texture2D source;
			public ChannelUse[] channels = new ChannelUse[3];
			public float[] factors = new float[3];

			public void Initialize() { }
		}

		public float nodeSize = 1f;
		public int width;
		public int depth;
		public Vector3 center;
		public int erodeIterations;
		public float maxClimb;
		public NumNeighbours neighbours = NumNeighbours.Eight;
		public bool cutCorners;
		public uint initialPenalty;
		public GraphCollision collision = new GraphCollision();
		public TextureData textureData = new TextureData();

		public void UpdateSizeFromWidthDepth() { }
	}

	public class AstarData
	{
		public AstarPath active;
		public GridGraph gridGraph;
		public NavGraph[] graphs = new NavGraph[0];

		public NavGraph AddGraph(Type type)
		{
			NavGraph graph = (NavGraph)Activator.CreateInstance(type);
			graph.active = active;
			Array.Resize(ref graphs, graphs.Length + 1);
			graphs[graphs.Length - 1] = graph;
			return graph;
		}
	}
}

public class AstarPath : MonoBehaviour
{
	AstarData mData;

	public AstarData astarData
	{
		get
		{
			if (mData == null) mData = new AstarData { active = this };
			return mData;
		}
	}

	// Nothing blocks the graph: the nearest node is the point itself, free to walk.
	public NNInfo GetNearest(Vector3 position)
	{
		return new NNInfo { node = new GraphNode { Penalty = 0 } };
	}

	public void Scan() { }
}

public class Seeker : MonoBehaviour
{
}

public class AIPath : MonoBehaviour
{
	public Transform target;
	public float turningSpeed = 5f;

	// the path is the straight line (the graph has no obstacles): turns toward the target on the ground
	void Update()
	{
		if (target == null) return;
		Vector3 to = target.position - transform.position;
		to.y = 0f;
		if (to.sqrMagnitude < 1e-6f) return;
		transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(to), Mathf.Clamp01(turningSpeed * Time.deltaTime));
	}
}

public class DynamicGridObstacle : MonoBehaviour
{
	public float updateError = 1f;

	// The graph has no obstacles to update.
	public void DoUpdateGraphs() { }
}
