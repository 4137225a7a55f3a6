/*
 * Holds a bundle identifier string that is set in the Inspector.
 */
using UnityEngine;

public class BuildInfo:MonoBehaviour {
    public string strBundleID;
}
