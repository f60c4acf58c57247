/*
 * Builds and owns an A* grid graph used for path searches on a stage. SetupGridGraph creates a
 * child object with an AstarPath component and configures its grid. Scan computes the nodes and
 * marks the graph usable, and CleanupGridGraph destroys the child. IsAstarValid is true only
 * between Scan and cleanup.
 */
using UnityEngine;

public class PathFindingManager : Singleton<PathFindingManager>
{
    
	GameObject  astar;
	public AstarPath    path;
	bool isAstarValid = false;

	public PathFindingManager()
	{

	}

	public bool IsAstarValid
	{
		get{
			return isAstarValid;
		}
	}

	public void SetupGridGraph( int size, int width, int depth, bool is_oct, Texture2D attributeTexture ) 
	{
		// Each call creates a new child object, so CleanupGridGraph should run before setting up
		// again.
		astar = new GameObject( "A*" );
		astar.transform.parent = transform;
		
		// Grid Graphを作成する
		path = astar.AddComponent<AstarPath>();
		// A grid graph is added only when the data holds no graphs; otherwise the existing
		// gridGraph reference is used.
		if( path.astarData.graphs.Length == 0 ) path.astarData.gridGraph = path.astarData.AddGraph( typeof( Pathfinding.GridGraph ) ) as Pathfinding.GridGraph;

		if( path != null && path.astarData != null && path.astarData.gridGraph != null )
		{
			path.astarData.gridGraph.nodeSize = size;
			path.astarData.gridGraph.width    = width;
			path.astarData.gridGraph.depth    = depth;
			path.astarData.gridGraph.center = new Vector3( 0.0f, -0.5f, 0.0f );
			path.astarData.gridGraph.erodeIterations = 0;
			path.astarData.gridGraph.maxClimb = 0.2f;
			
			// GridGraph固有の設定値を設定する
			path.astarData.gridGraph.neighbours = is_oct ? Pathfinding.NumNeighbours.Eight : Pathfinding.NumNeighbours.Four;
			path.astarData.gridGraph.cutCorners = false;
			path.astarData.gridGraph.collision.collisionCheck = true;
			path.astarData.gridGraph.collision.type = Pathfinding.ColliderType.Capsule;
			path.astarData.gridGraph.collision.diameter = 0.32f;
			// Colliders on these three layers block nodes, and the height check also tests against
			// the Stage layer.
			path.astarData.gridGraph.collision.mask = ( 1 << LayerMask.NameToLayer( "StageCharaHit" )) | 
				( 1 << LayerMask.NameToLayer( "StageObject" )) | 
					( 1 << LayerMask.NameToLayer( "BreakableStageObject" ) );
			path.astarData.gridGraph.collision.heightMask = ( 1 << LayerMask.NameToLayer( "Stage" )) |
				( 1 << LayerMask.NameToLayer( "StageObject" )) | 
					( 1 << LayerMask.NameToLayer( "StageCharaHit" )) | ( 1 << LayerMask.NameToLayer( "BreakableStageObject" ) );
			path.astarData.gridGraph.collision.height   = 1.0f;
			path.astarData.gridGraph.collision.collisionOffset = 0.5f;
			path.astarData.gridGraph.collision.heightCheck     = true;
			path.astarData.gridGraph.collision.fromHeight = 1.0f;
            
            if(attributeTexture != null)
            {
                // The texture's first channel adds a per-node penalty with a factor of 256, which
                // makes some cells costlier without blocking them.
                path.astarData.gridGraph.textureData.enabled = true;
                path.astarData.gridGraph.textureData.source = attributeTexture;
                path.astarData.gridGraph.textureData.channels[0] = Pathfinding.GridGraph.TextureData.ChannelUse.Penalty;
                path.astarData.gridGraph.textureData.factors[0] = 256.0f;
                path.astarData.gridGraph.textureData.Initialize();
                path.astarData.gridGraph.initialPenalty = 0;
            }
		}
		else if(path == null)
		{
			Debug.Log("Error Path Null!!!");
		}
		else if(path.astarData == null)
		{
			Debug.Log("Error PAstar Data Null!!!");
		}
		else
		{
			Debug.Log("Error Grid Graph Null!!!");
		}
	}
    
	public void Scan()
	{
		// The size is recomputed from width, depth and nodeSize first. Calling Scan before
		// SetupGridGraph leaves path null and throws.
		path.astarData.gridGraph.UpdateSizeFromWidthDepth();
		
		// 調査を行う
		path.astarData.gridGraph.active.Scan();
		Debug.Log("Scan Complete!!!");
		isAstarValid = true;
	}

	/// <summary>
	/// A*作成オブジェクトを破棄する
	/// </summary>
	public void CleanupGridGraph()
	{
		GameObject.Destroy( astar );
		isAstarValid = false;
	}
}
