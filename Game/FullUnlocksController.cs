/*
 * Builds a list of unlock rows in the UI. For every asset in m_unlockData, it adds one prefab row
 * per unlock model under the found table and fills the row's title, description and level labels.
 */
using UnityEngine;
using System.Collections.Generic;	
using GameUtils;

public class FullUnlocksController : ProgressGameBase 
{
	public UITable 						m_table;

	public List<AssetUnlock> 			m_unlockData;
	
	[ContextMenu ("Link")]
	public override void Link()
	{
		this.m_table = JALDALIXUtil.FindGameObject<UITable>(gameObject, "Table", false, true);

		// Loaded once, outside both loops, so every row is instantiated from the same prefab.
		GameObject unlockItemPrefab = Resources.Load("prefab_UnlockItem") as GameObject;
		
		foreach(AssetUnlock roomAsset in m_unlockData)
		{
			foreach(UnlockModel unlockData in roomAsset.AssetData)
			{
				GameObject go = NGUITools.AddChild(this.m_table.gameObject, unlockItemPrefab);
				go.FindChildComponent<UILabel>("Label Upgrade Title").text 			= unlockData.m_title;
				go.FindChildComponent<UILabel>("Label Upgrade Description").text 	= unlockData.m_description;
				go.FindChildComponent<UILabel>("Label Upgrade Cost").text 			= string.Empty + unlockData.m_level;
			}
		}
	}
}
