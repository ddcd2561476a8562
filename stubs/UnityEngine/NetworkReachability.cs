/* Stand-in for UnityEngine.NetworkReachability (Unity engine network state). */
namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2,
    }
}
