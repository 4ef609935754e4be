/*
 * A thin static front for scheduling and cancelling local notifications, forwarding to Native
 * after its own checks.
 */
using UnityEngine;

/// <summary>
/// Native call for Local Notification.
/// </summary>
public class LocalNotificationPlugin : MonoBehaviour
{

    private static readonly string JAVACLASS = "jp.brarovik.unity.LocalNotificationPlugin";

    public static void Register(int id,string title,string body,int afterSeconds)
    {
		// A delay of zero or less schedules nothing.
		if (afterSeconds <= 0) {
			return;
		}

        Native.RegisterNotification(id, title, body, afterSeconds);
    }

    public static void CancelAll()
    {
		if( FriendIslandController.In() ){
			return;
		}
        Native.CancelAllNotification();
    }
}
