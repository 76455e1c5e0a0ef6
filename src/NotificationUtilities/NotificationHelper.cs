/*
 * Shows a toast notification through the Notifications.Wpf API.
 */
using System;
using Notifications.Wpf;

namespace NotificationUtilities
{
    internal class NotificationHelper
    {
        /// <summary>
        /// The notification closes by itself after the given number of seconds; onClick, when
        /// not null, runs when the user clicks it.
        /// </summary>
        public static void ShowNotification(string title, string message, NotificationType type, int seconds, Action onClick)
        {
            new NotificationManager().Show(new NotificationContent { Title = title, Message = message, Type = type }, expirationTime: TimeSpan.FromSeconds(seconds), onClick: onClick);
        }
    }
}
