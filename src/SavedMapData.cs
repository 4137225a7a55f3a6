using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;


[Serializable]
public struct SavedMapData {
	public int steps;               // this N of steps so far travelled since last muse
	public int encounterStep; 	//	ENCOUNTER MOD : Step at which the next encounter will appear.
	public int encounterConvId;
	public string activeLocationKey;// current location on the map
	public string destinationLocationKey;	
	public long lastTimeProcessingTick;
	
	/// <summary>
	/// The flag is ignored; it only lets a struct take a constructor that fills in defaults.
	/// </summary>
	public SavedMapData(bool setDefault) {
		steps = 0;
		// -1 means no encounter or time tick has been set yet.
		encounterStep = -1;
		encounterConvId = -1;
		activeLocationKey = "START";
		destinationLocationKey = string.Empty;
		lastTimeProcessingTick = -1;
	}
}
