using UnityEngine;

/// <summary> Brings the "CoreServices" object (Locator and the services) into the game when it is missing. </summary>
public static class CheckForCoreServices
{
    public static void LoadServices()
    {
        if (GameObject.Find("CoreServices") == null)
        {
            GameObject services = Object.Instantiate(Resources.Load("CoreServices")) as GameObject;
            services.name = "CoreServices";
            Object.DontDestroyOnLoad(services);
        }
    }
}
