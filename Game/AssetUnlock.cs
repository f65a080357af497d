using System.Collections.Generic;
using UnityEngine;

/// <summary> The unlock steps of one mine (Resources/Unlock_ID.json) or of all mines (Unlock_all.json), ascending by level. </summary>
public class AssetUnlock : ScriptableObject
{
    public List<UnlockModel> AssetData = new List<UnlockModel>();
}
