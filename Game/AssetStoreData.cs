using System.Collections.Generic;
using UnityEngine;

/// <summary> The store's items (Resources/StoreData.json). </summary>
public class AssetStoreData : ScriptableObject
{
    public List<ItemModel> AssetData = new List<ItemModel>();
}
