/*
 * Drifts the direct children of clouds with a wind vector that turns at random intervals. Each
 * turn blends linearly from the old wind to the new one over dirChangeProcessDuration. Each cloud
 * scales the wind per axis by its own random factor. A move that would take a cloud outside the
 * enlarged map bounds is dropped for that frame.
 */
using PixelCrushers;
using PixelCrushers.DialogueSystem;
using UnityEngine;

public class MovingClouds : MonoBehaviour
{

	public Vector3 windVelocity = new Vector3( 1, 1, 0 );
	public float dirChangeProcessDuration = 3;
	public float dirChangeMinDuration = 7;
	public float dirChangeMaxDuration = 12;
	public float dirMinDeltaAngle = 10;
	public float dirMaxDeltaAngle = 30;
	/// <summary>
	/// Scales the map sprite's extents; extents of (10,5) become (14,6).
	/// </summary>
	public Vector2 _mapBoundsMultiplier = new Vector2( 1.4f, 1.2f );
	public Transform mapImage;
	public GameObject clouds;

	/// <summary>
	/// Time left in the current blend; at zero or below, the wind is just _nextWindVelocity.
	/// </summary>
	private float _timeToDirChangeProcessEnd = 0;
	private float _timeToNextDirChange = 0;
	private Vector3 _nextWindVelocity = new Vector3( 1, 1, 0 );
	private Bounds _mapBounds;
	private Vector2[] _cloudVelocityVariations;
	private Transform[] _cloudTransforms;
	
	// Use this for initialization
	void Start()
	{
		// Sprite bounds are local, so Update recentres a copy on mapImage.position every frame;
		// the z extent is fixed at 15.
		_mapBounds = mapImage.gameObject.GetComponent<SpriteRenderer>().sprite.bounds;
		_mapBounds.extents = new Vector3( _mapBounds.extents.x * _mapBoundsMultiplier.x,
			_mapBounds.extents.y * _mapBoundsMultiplier.y,
			15 );

		_nextWindVelocity = windVelocity;
		_timeToDirChangeProcessEnd = 0;
		_timeToNextDirChange = UnityEngine.Random.Range( dirChangeMinDuration, dirChangeMaxDuration );

		// Clamped so each blend ends before the next change, which comes at least
		// dirChangeMinDuration later.
		if ( dirChangeProcessDuration > dirChangeMinDuration )
		{
			dirChangeProcessDuration = dirChangeMinDuration;
		}

		int i = 0;
		// GetComponentsInChildren also returns the clouds root and deeper descendants, so both
		// passes keep only direct children: the first counts them to size the arrays, the second
		// fills them.
		Transform[] tList = clouds.GetComponentsInChildren<Transform>();
		foreach ( Transform cloud in tList )
		{
			if (cloud.parent == clouds.transform)
			{
				++i;
			}
		}
		_cloudVelocityVariations = new Vector2[i];
		_cloudTransforms = new Transform[i];

		int j = -1;
		foreach ( Transform cloud in tList )
		{
			if (cloud.parent == clouds.transform)
			{
				_cloudTransforms[++j] = cloud;
			}
		}

		RandomizeCloudVelocityVariations();
	}

	// Update is called once per frame
	void Update()
	{
		_timeToNextDirChange -= Time.deltaTime;
		_timeToDirChangeProcessEnd -= Time.deltaTime;

		// Commits the old target as the current wind, then rotates it about z by 10 to 30 degrees
		// either way, with a further even chance of reversing it.
		if (_timeToNextDirChange < 0)
        {
			windVelocity = _nextWindVelocity;

			float deltaAngle = UnityEngine.Random.Range( dirMinDeltaAngle, dirMaxDeltaAngle );
			if ( UnityEngine.Random.Range( 0.0f, 1.0f ) > 0.5f )
            {
				deltaAngle = -deltaAngle;
            }
			_nextWindVelocity = Quaternion.AngleAxis( deltaAngle, new Vector3( 0, 0, 1 ) ) * windVelocity;

			if ( UnityEngine.Random.Range( 0.0f, 1.0f ) > 0.5f )
            {
				_nextWindVelocity = -_nextWindVelocity;
            }

			_timeToNextDirChange = UnityEngine.Random.Range( dirChangeMinDuration, dirChangeMaxDuration );
			_timeToDirChangeProcessEnd = dirChangeProcessDuration;

			RandomizeCloudVelocityVariations();
		}

		Bounds b = _mapBounds;
		b.center = mapImage.position;

		int i = -1;

		Vector3 currWind;

		if ( _timeToDirChangeProcessEnd <= 0 )
		{
			currWind = new Vector3( _nextWindVelocity.x, _nextWindVelocity.y, 0 );
		}
		else
		{
			// With duration 3 and 2 seconds left, the percentage is 1/3 and the wind is one third
			// new and two thirds old.
			float processPercentage = 1 - ( _timeToDirChangeProcessEnd / dirChangeProcessDuration );
			currWind = new Vector3( processPercentage * _nextWindVelocity.x + ( 1 - processPercentage ) * windVelocity.x,
				processPercentage * _nextWindVelocity.y + ( 1 - processPercentage ) * windVelocity.y,
				0 );
		}

		foreach ( Transform cloud in _cloudTransforms )
		{
			Vector2 velVariation = _cloudVelocityVariations[ ++i ];
			Vector3 curVel = new Vector3( velVariation.x * currWind.x,
				velVariation.y * currWind.y,
				0 );

			Vector3 pos = cloud.position + curVel * Time.deltaTime;
			// A cloud whose next step leaves the box does not move at all until the wind or its
			// factor changes.
			if ( b.Contains( pos ) )
			{
				cloud.position = pos;
			}
		}
	}

	/// <summary>
	/// Rerolls each cloud's per-axis factor in [0.5, 1.5] on start and at every wind change.
	/// </summary>
	private void RandomizeCloudVelocityVariations()
	{
		for ( int i = 0; i < _cloudVelocityVariations.Length; i++ )
		{
			_cloudVelocityVariations[ i ] = new Vector2( UnityEngine.Random.Range( 0.5f, 1.5f ), UnityEngine.Random.Range( 0.5f, 1.5f ) );
		}
	}
}
