// Stand-in for the Umeng analytics SDK (Analytics, GA): records nothing.
namespace Umeng
{
    public class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { }
        public static void Event(string eventId) { }
    }

    public class GA : Analytics
    {
        public enum PaySource { 其他 }

        public static void Pay(double cash, PaySource source, string item, int amount, double price) { }
        public static void Buy(string item, int amount, double price) { }
    }
}
