// Stand-in for Crosstales' internet check: asks the machine whether a network is up.
namespace Crosstales.BWF.Tool
{
    public class InternetCheck
    {
        public static bool isInternetAvailable { get; private set; }

        public static void Refresh()
        {
            isInternetAvailable = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
