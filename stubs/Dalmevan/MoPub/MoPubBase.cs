// Stand-in for the MoPub ad network plug-in's MoPubBase: the SDK configuration, its log level and
// the mediated networks with their configuration and mediation settings.
using System.Collections.Generic;

public static class MoPubBase
{
    public enum LogLevel
    {
        MPLogLevelDebug
    }

    public class SdkConfiguration
    {
        public string AdUnitId;
        public LogLevel LogLevel;
        public MediatedNetwork[] MediatedNetworks;
    }

    public class MediatedNetwork
    {
        public Dictionary<string, object> NetworkConfiguration;
        public Dictionary<string, object> MediationSettings;
    }

    public static class SupportedNetwork
    {
        public class AdMob : MediatedNetwork { }
        public class Tapjoy : MediatedNetwork { }
        public class AppLovin : MediatedNetwork { }
        public class AdColony : MediatedNetwork { }
        public class Chartboost : MediatedNetwork { }
        public class Facebook : MediatedNetwork { }
        public class IronSource : MediatedNetwork { }
        public class OnebyAOL : MediatedNetwork { }
        public class Unity : MediatedNetwork { }
        public class Vungle : MediatedNetwork { }
    }
}
