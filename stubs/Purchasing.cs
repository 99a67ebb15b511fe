// Stand-in for Unity IAP (UnityEngine.Purchasing): the game names the namespace and calls nothing of it.
namespace UnityEngine.Purchasing
{
    static class Unused { }
}
