/*
 * Plain data holder pairing an integer Id with a string Data payload.
 */
namespace Assets.SimpleAndroidNotifications
{
    public class NotificationCallback
    {
        public int Id;
        public string Data;
    }
}
