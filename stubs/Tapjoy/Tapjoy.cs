// Stand-in for the Tapjoy ad SDK (no ad service): Connect succeeds at once and raises OnConnectSuccess.
using System;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static bool IsConnected { get; private set; }
        public static event Action OnConnectSuccess;

        public static void Connect()
        {
            IsConnected = true;
            if (OnConnectSuccess != null) OnConnectSuccess();
        }

        public static void SetUserID(string userID) { }
    }
}
