/*
 * Collects every MapPath under this object and publishes its segment prefab through a static
 * instance for MapPath to use. EnableNonOverlappingSegments hides segments drawn by more than one
 * active path, comparing the names that MapPath gives its segments.
 */
using System.Collections.Generic;
using PixelCrushers;
using PixelCrushers.DialogueSystem;
using UnityEngine;

[ExecuteInEditMode()]
public class MapPathGroup : MonoBehaviour
{

	public GameObject pathSegmentPrefab;
	private List<MapPath> _mapPathList = new List<MapPath>();
	/// <summary>
	/// Set in Awake; the last MapPathGroup to wake wins.
	/// </summary>
	private static MapPathGroup _s_instance = null;

	public static GameObject PathSegmentPrefab
	{
		get
		{
			return _s_instance == null ? null : _s_instance.pathSegmentPrefab;
		}
	}

	/// <summary>
	/// A segment stays active only if no earlier active path in the list has a segment of the same
	/// name, so the first path owns each shared segment.
	/// </summary>
	public void EnableNonOverlappingSegments()
	{
		for ( int i = 0; i < _mapPathList.Count; i++ )
		{
			MapPath mapPath = _mapPathList[ i ];
			if ( !mapPath.gameObject.activeInHierarchy )
				continue;

			foreach ( LineRenderer lr in mapPath.Segments )
			{
				bool enable = true;
				for ( int j = 0; j < i; j++ )
				{
					MapPath other = _mapPathList[ j ];
					if ( !other.gameObject.activeInHierarchy )
						continue;

					foreach ( LineRenderer otherLr in other.Segments )
					{
						if ( otherLr.name == lr.name )
						{
							enable = false;
							break;
						}
					}

					if ( !enable )
						break;
				}
				lr.gameObject.SetActive( enable );
			}
		}
	}

	void Awake()
	{
		_s_instance = this;
	}

	// Use this for initialization
	void Start()
	{
		// Filled in Start, so calls made before then see an empty list.
		_mapPathList.AddRange( GetComponentsInChildren<MapPath>( true ) );
	}
}
