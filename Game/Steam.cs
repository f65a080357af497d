/*
 * Logs the player's Steam persona name once at startup when Steamworks is initialized.
 */
using UnityEngine;
using Steamworks;

public class Steam : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (SteamManager.Initialized) {
            

            string name = SteamFriends.GetPersonaName();
            Debug.Log(name);
        }
	}
}
