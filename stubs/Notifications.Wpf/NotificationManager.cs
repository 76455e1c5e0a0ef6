/*
 * Stand-in for the Notifications.Wpf package's toast notifications, with only the members the
 * library calls. It has no window to show them in, so each notification is printed to standard
 * output, one line each: its type, title, message and how long it stays.
 */
using System;

namespace Notifications.Wpf
{
    public enum NotificationType
    {
        Information
    }

    public class NotificationContent
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public NotificationType Type { get; set; }
    }

    public class NotificationManager
    {
        /// <summary>
        /// Nothing can be clicked here, so onClick never runs.
        /// </summary>
        public void Show(object content, TimeSpan? expirationTime = null, Action onClick = null)
        {
            NotificationContent notification = (NotificationContent)content;
            Console.WriteLine("Notification (" + notification.Type + "): " + notification.Title + ": " + notification.Message + " [" + expirationTime.GetValueOrDefault().TotalSeconds + " s]");
        }
    }
}
