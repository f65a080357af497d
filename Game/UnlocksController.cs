/*
 * Shows, for each unlockable asset, how far its mine level has progressed through that asset's
 * unlock entries, along with a total unlock count. OnLink builds one ItemGUI per unlock whose
 * container exists, filling it through anchored label-name patterns, and sets up the in/out
 * transition animations. UpdateUnlocksUI runs on activation. It reads the saved last-unlock index
 * per asset id, writes the title, progress and next-unlock texts, stores each asset's maximum
 * level and sums the total. ChildUpdate then sets each fill sprite from mine level over that
 * stored maximum, so UpdateUnlocksUI must run before it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class UnlocksController : ProgressGamePopupBase 
{
    [Serializable]
    public class ItemGUI
    {
        public UILabel m_labelUpgradeTitle;
        public UILabel m_labelUpgradeMultiplier;
        public UILabel m_LabelUpgradeAmount;
        public UILabel m_labelNextUnlockAt;
        public UISprite m_fillSprite;
        public string m_id;

        /// <summary>
        /// This holds the level of the asset's final unlock entry, set by UpdateUnlocksUI.
        /// ChildUpdate divides by it, so it stays 0 until that method has run.
        /// </summary>
        public float m_maxLevel;
    }

	public List<AssetUnlock> m_unlockData = null;
	public UILabel m_totalBonusesLabel;

    /// <summary>
    /// The patterns are anchored prefixes. The first has no space in "UpgradeAmount" and fills the
    /// amount label, while the second has the space and fills the multiplier label.
    /// </summary>
    public Regex m_labelUpgradeAmountRegEx = new Regex("^Label UpgradeAmount");
    public Regex m_labelUpgradeMultiplierRegEx = new Regex("^Label Upgrade Amount"); 
    public Regex m_labelUpgradeTitleRegEx = new Regex("^Label Upgrade Title"); 
    public Regex m_labelNextUnlockAtRegEx = new Regex("^Label NextUnlock"); 

	public List<ItemGUI> m_itemGUI = new List<ItemGUI>(); 
    
    private float m_lastFillAmount = -1;
    
    protected override void OnLink()
    {
        base.OnLink();
       
        m_totalBonusesLabel =  GameUtils.JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Total Bonuses Value", false, true);

        // Clearing the list lets a repeated link rebuild the items instead of adding duplicates.
        m_itemGUI.Clear();

        var itemGUIAsset = (Resources.Load("prefab_UnlockItem") as GameObject);

        foreach( var unlock in m_unlockData)
        {
            // Get the ID from the unlock info
            // This will be saved as the ID in the array
            var unlockID  = unlock.AssetData[0].m_id;

            // Map the ID to the shortcode
            // And use that to find the unlock item's GUI
            var codeName = ProgressGameBase.IdToCodenameMap(unlockID);
			var container = GameUtils.JALDALIXUtil.FindGameObject(gameObject, "prefab_Asset_Container_" + codeName, false);
            
            if(container != null)
            {
                var UIItem = new ItemGUI();
                UIItem.m_id = unlockID;
                m_itemGUI.Add(UIItem);

                UIItem.m_LabelUpgradeAmount = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(container, m_labelUpgradeAmountRegEx, false);
                UIItem.m_labelUpgradeTitle = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(container, m_labelUpgradeTitleRegEx, false);
                UIItem.m_labelUpgradeMultiplier = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(container, m_labelUpgradeMultiplierRegEx, false);
                UIItem.m_labelNextUnlockAt = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(container, m_labelNextUnlockAtRegEx, false);
                UIItem.m_fillSprite = container.FindChildComponent<UISprite>("Fill");
            }
        }

        // Clearing first keeps repeated linking from stacking duplicate in/out transitions.
        m_transitionAnims.Clear();
        m_transitionAnims.Add(new TransitionAnimation
        {
            m_type = TransitionAnimation.Type.In,
            m_animator = GetComponent<Animator>(),
            m_animStateName = "popup_bonuses_in"
        });

        m_transitionAnims.Add(new TransitionAnimation
        {
            m_type = TransitionAnimation.Type.Out,
            m_animator = GetComponent<Animator>(),
            m_animStateName = "popup_bonuses_out"
        });

        m_inAnim = "SwipeIn";
        m_outAnim = "SwipeOut";
    }

    public void UpdateUnlocksUI()
    {
		int total = 0;

		foreach (var unlock in m_unlockData) 
		{	
            // Get the ID from the unlock info
            // This will be saved as the ID in the array
            var unlockID  = unlock.AssetData[0].m_id;
			
            var totalLevels = 0;
            var count = unlock.AssetData.Count;

            var UIItem =  m_itemGUI.Find(obj=>obj.m_id == unlockID);

            // Unlocks without a linked container are skipped here, so their saved counts are also
            // left out of the total.
            if(UIItem == null)
            {
                continue;
            }

            // Unlock reward index
            ProgressGameBase.s_gameState.m_lastUnlockPerID.TryGetValue(unlock.AssetData[0].m_id, out totalLevels);

			// Clamp to total possible unlocks, set to last value if maximum
			var unlockIndex 		= Math.Min(count-1, totalLevels);
            // Maximum unlocked
            int prevUnlockIndex = Math.Min(count-1, Math.Max(0, totalLevels-1));

            // Gets Maximum Unlock for this asset (total possible unlocks)
            var totalPossibleLevels = unlock.AssetData[count-1].m_level;

            // With 4 entries: totalLevels 2 gives a next index of 2 and a previous index of 1,
            // totalLevels 0 gives 0 for both, and totalLevels 5 gives 3 for both.
            var previousLevel       = unlock.AssetData[prevUnlockIndex].m_level;
			var nextLevel 			= unlock.AssetData[unlockIndex].m_level;

			total += totalLevels;

            var unlockData  = unlock.AssetData[unlockIndex];
            var level = GetProgressControllerMineLevel(unlockID);
            
            // When the mine level is past the clamped next entry's level, the label reads as fully
            // acquired. Otherwise it shows that entry's title and multiplier, such as "Speed x2".
            if(level > nextLevel)
            {
                UIItem.m_labelUpgradeMultiplier.text = "ALL UNLOCKS ACQUIRED!";
            }
            else
            {
                UIItem.m_labelUpgradeMultiplier.text 	= String.Concat(unlockData.m_title, " x", unlockData.m_bonusMult);
            }

            UIItem.m_id             = unlockID;
			// The amount label reads the current level against the last entry's level, such as "40
			// of 200". The outer Concat with an empty string adds nothing.
			UIItem.m_LabelUpgradeAmount.text 	= String.Concat("",  String.Concat(level, " of ", totalPossibleLevels));
			UIItem.m_labelNextUnlockAt.text 	= String.Concat("" , nextLevel);
            UIItem.m_maxLevel                   = totalPossibleLevels; 
		}
			
		m_totalBonusesLabel.text = total.ToString();
    }

    public override void ActivateGameObject()
    {
        base.ActivateGameObject();
        
        // Refreshing here updates the texts and m_maxLevel before ChildUpdate computes the fills.
        UpdateUnlocksUI();
    }

    public override void ChildUpdate()
    {
        base.ChildUpdate();

        foreach (var item in m_itemGUI)
        {
            // The fill is a float division because m_maxLevel is a float: level 50 of a maximum of
            // 200 gives 0.25.
            item.m_fillSprite.fillAmount =  GetProgressControllerMineLevel(item.m_id) / item.m_maxLevel;
        }
    }

    [ContextMenu("Update Unlock Data")]
    private void UpdateUnlockData()
    {

    }
}
