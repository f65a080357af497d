using UnityEngine;

/// <summary> The reward popup beside the ad popup. </summary>
public class AdsRewardController : MonoBehaviour
{
}
