using UnityEngine;
using System;


/// <summary>
/// This struct is used to hold the character type as well as the hold image name and sound name
/// for preview conversations or those chosen in the conversation tab.
/// </summary>
[Serializable]
public struct ConversationData
{
    public string type;
    public string actorKey;
    public string imageName;
    public string soundName;
    public string hogPrefabName;
    public int afterHogConvId;
    
    
    /// <summary>
    /// Initializes struct fields.
    /// </summary>
    public ConversationData(bool setDefault)
    {
        this.type = null;
        this.actorKey = null;
        this.imageName = null;
        this.soundName = null;
        this.hogPrefabName = null;
        this.afterHogConvId = -1;
    }
}
