/* Stand-in for UnityEngine.Application (Unity engine application info): a desktop player, not the editor.
 * Quit only raises QuitRequested for the host to see; OpenURL prints the address. */
using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Application
    {
        public static bool QuitRequested { get; private set; }

        /// <summary>
        /// Always false in this stub, whereas Unity gives true when running inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }

        public static string version { get { return "1.0"; } }

        /// <summary>
        /// Only the three desktop players are reported here, never the editor or the other
        /// platforms Unity can give.
        /// </summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static NetworkReachability internetReachability
        {
            get
            {
                try
                {
                    return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                }
                catch (Exception)
                {
                    return NetworkReachability.NotReachable;
                }
            }
        }

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("OpenURL: " + url);
            Console.Out.Flush();
        }

        public static void Quit()
        {
            QuitRequested = true;
        }
    }
}
