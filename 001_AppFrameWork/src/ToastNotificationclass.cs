/*
 * Shows a short Windows toast with the given message above a fixed prompt line. clearHistory
 * removes this app's toasts from the notification history.
 */
using System;

namespace AppFrameWork
{
    public class ToastNotificationclass
    {
        public ToastNotificationclass()
        {
        }
        public void sendToastNotificaitons(string str)
        {
            new Microsoft.Toolkit.Uwp.Notifications.ToastContentBuilder()
                .AddArgument("action", "viewConversation")
                .AddArgument("conversationId", 9813)
                .SetToastDuration(Microsoft.Toolkit.Uwp.Notifications.ToastDuration.Short)
                .SetToastScenario(Microsoft.Toolkit.Uwp.Notifications.ToastScenario.Default)
                .AddText(str)
                .AddText("Pop-up is waiting to continue in BRIVATRA Application, kindly check Browser and click Okay")
                .Show(toast => {
                    // The toast is dropped from the notification history 30 seconds after it is
                    // shown.
                    toast.ExpirationTime = DateTime.Now.AddSeconds(30);
                });
        }

        public void clearHistory()
        {
            Microsoft.Toolkit.Uwp.Notifications.ToastNotificationManagerCompat.History.Clear();
        }
    }
}
