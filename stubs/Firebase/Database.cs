// Stand-in for the Firebase Realtime Database namespace, which Purchaser imports and takes nothing from.
namespace Firebase.Database
{
    internal class DatabaseReference
    {
    }
}
