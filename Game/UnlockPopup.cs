/*
 * Defines a popup type that adds nothing to its base linking.
 */
using UnityEngine;

public class UnlockPopup : ProgressGameBase 
{
	protected override void OnLink()
	{
		base.OnLink();
	}
}
