// Stand-in for the Facebook SDK for Unity (not the real package): Init calls back at once; both calls print.
using UnityStandIn;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static void Init(InitDelegate onInitComplete)
        {
            Player.Print("[Facebook] initialised");
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            Player.Print("[Facebook] app activated");
        }
    }
}
