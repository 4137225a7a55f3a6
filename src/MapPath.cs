/*
 * Keeps one map path both as a flat point array, linePositions, and as child LineRenderer
 * segments, and converts between the two. Segments are found lazily: CreateFirstSegmentIfNeeded
 * first makes sure at least one child segment exists, then the children are scanned, including
 * inactive ones. LoadPathFromSegments joins the segments back into linePositions, and ReversePath
 * flips both. Creating a segment needs MapPathGroup.PathSegmentPrefab, which is only set once a
 * MapPathGroup has run Awake.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class MapPath : MonoBehaviour
{

	public string luaScript;

	public float timeLimit = -1;
	public string notifTitleForTimedSuccess = string.Empty;
	public string notifMsgForTimedSuccess = string.Empty;
	public string notifTitleForTimedFail = string.Empty;
	public string notifMsgForTimedFail = string.Empty;
	public float[] timeRunNotifPercentages = new float[0];
	public string[] timeRunNotifTitles = new string[0];
	public string[] timeRunNotifTexts = new string[0];
	/// <summary>
	/// Cache of child segments in hierarchy order; null until first needed.
	/// </summary>
	private LineRenderer[] _segments = null;

	public Vector3[] linePositions = new Vector3[0];

	public LineRenderer[] Segments
	{
		get
		{
			if ( _segments == null )
			{
				CreateFirstSegmentIfNeeded();
				// Child line renderers
				_segments = GetComponentsInChildren<LineRenderer>( true );
			}
			return _segments;
		}
	}

	/// <summary>
	/// Adjacent segments share an endpoint, so only point 0 of the first segment is taken, then
	/// points 1 onward of every segment.
	/// </summary>
	public void LoadPathFromSegments()
	{
		if ( _segments == null )
		{
			CreateFirstSegmentIfNeeded();
			_segments = GetComponentsInChildren<LineRenderer>( true );
		}

		// Two segments of 3 and 4 points give 1 + 2 + 3 = 6 positions.
		int count = 1;
		foreach ( LineRenderer segment in _segments )
		{
			count += segment.positionCount - 1;
		}

		Vector3[] newLinePositions = new Vector3[ count ];
		int index = 0;

		newLinePositions[ 0 ] = _segments[ 0 ].GetPosition( 0 );

		foreach ( LineRenderer segment in _segments )
		{
			for ( int posIndex = 1; posIndex < segment.positionCount; posIndex++ )
			{
				newLinePositions[ ++index ] = segment.GetPosition( posIndex );
			}
		}

		linePositions = newLinePositions;
	}

	/// <summary>
	/// Walks segments last to first, reverses each one's points in place and moves it to sibling
	/// index 0, 1, 2 and so on, so the child order is reversed as well.
	/// </summary>
	public void ReversePath()
	{
		if ( _segments == null )
		{
			CreateFirstSegmentIfNeeded();
			_segments = GetComponentsInChildren<LineRenderer>( true );
		}

		int index = -1;
		for ( int i = _segments.Length - 1; i >= 0; i-- )
		{
			LineRenderer lr = _segments[ i ];
			// Swaps pairs up to the middle: 5 points give halfPt 2 and swap (0,4), (1,3), (2,2); 4
			// points give halfPt 1 and swap (0,3), (1,2).
			int halfPt = ( lr.positionCount - 1 ) / 2;
			for ( int x = 0; x <= halfPt; x++ )
			{
				int idx = lr.positionCount - 1 - x;
				Vector3 p = lr.GetPosition( x );
				lr.SetPosition( x, lr.GetPosition( idx ) );
				lr.SetPosition( idx, p );
			}

			lr.transform.SetSiblingIndex( ++index );
		}

		// The child order has changed, so the cache is rescanned before the points are rebuilt
		// from it.
		_segments = GetComponentsInChildren<LineRenderer>( true );

		LoadPathFromSegments();
	}

	/// <summary>
	/// In the editor, when not playing, the children are rescanned on every enable so edits to
	/// segments are picked up; in play mode only the first time.
	/// </summary>
	void OnEnable()
	{
		if ( _segments == null || !Application.isPlaying )
		{
			CreateFirstSegmentIfNeeded();
			_segments = GetComponentsInChildren<LineRenderer>( true );
		}
	}

	/// <summary>
	/// Names a segment by its endpoints, truncated to int and ordered by smaller x, then by smaller
	/// y on a tie, so a segment and its reverse get the same name. Start (5,2) and end (3,7) give
	/// "s3_7__5_2".
	/// </summary>
	private void UpdateSegmentName( LineRenderer segment )
	{
		if ( segment.positionCount < 2 )
		{
			return;
		}

		Vector3 start = segment.GetPosition( 0 );
		Vector3 end = segment.GetPosition( segment.positionCount - 1 );

		if ( start.x == end.x ? start.y > end.y : start.x > end.x )
		{
			start = end;
			end = segment.GetPosition( 0 );
		}

		segment.name = string.Format( "s{0}_{1}__{2}_{3}", (int)start.x, (int)start.y, (int)end.x, (int)end.y );
	}

	/// <summary>
	/// Pads linePositions to at least two points, repeating the single point or using the origin.
	/// </summary>
	private void CreateFirstSegmentIfNeeded()
	{
		if ( linePositions.Length < 2 )
		{
			Vector3 pos = linePositions.Length == 1 ? linePositions[ 0 ] : new Vector3( 0, 0, 0 );
			linePositions = new Vector3[ 2 ];
			linePositions[ 0 ] = linePositions[ 1 ] = pos;
		}

		LineRenderer thisLr = GetComponent<LineRenderer>();
		// GetComponentInChildren also looks at this object itself, hence the comparison with
		// thisLr.
		LineRenderer childLr = GetComponentInChildren<LineRenderer>( true );
		if ( childLr == null || childLr == thisLr )
		{
			GameObject segmentPrefab = MapPathGroup.PathSegmentPrefab;

			GameObject go = Instantiate( segmentPrefab );
			go.transform.SetParent( transform );

			LineRenderer lr = go.GetComponent<LineRenderer>();
			lr.positionCount = linePositions.Length;
			lr.SetPositions( linePositions );
			UpdateSegmentName( lr );

			if ( thisLr != null )
			{
				// Removes this object's own renderer so only child segments draw; DestroyImmediate
				// is used because Destroy is not allowed in edit mode.
				DestroyImmediate( thisLr );
			}
		}
	}
}
