/*
 * Starts the push notification SDK with a notification-opened handler that does nothing.
 */
using UnityEngine;

public class PushManager : MonoBehaviour {

    static OneSignal.NotificationOpened notificationOpenedCallBack;

    public static void build() {
        OneSignal.UnityBuilder os = OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null);

        // The delegate is created once and reused if build runs again.
        if (notificationOpenedCallBack == null)
            notificationOpenedCallBack = new OneSignal.NotificationOpened(HandleNotificationOpened);

        os.HandleNotificationOpened(notificationOpenedCallBack)
        .EndInit();
    }

    private static void HandleNotificationOpened(OSNotificationOpenedResult result) {
    }
}
