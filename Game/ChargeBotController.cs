using UnityEngine;

/// <summary> The charge bot under the tap-bonus button; the button's TapBonusController finds it. </summary>
public class ChargeBotController : MonoBehaviour
{
}
