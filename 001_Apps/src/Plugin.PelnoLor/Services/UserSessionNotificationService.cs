/*
 * Splits iikoFront's personal-session notifications into two streams of users, one for sessions
 * opened and one for sessions closed.
 */
using System;
using System.Reactive.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;

namespace Plugin.PelnoLor.App.Services
{
    /// <summary>
    /// Shifts of the employees, opened and closed, from the notifications of iikoFront.
    /// </summary>
    public class UserSessionNotificationService
    {
        public UserSessionNotificationService(INotificationService notifications)
        {
            // Each subscription to either stream subscribes to PersonalSessionChanged itself and
            // keeps only the event's user.
            UserSessionOpening = notifications.PersonalSessionChanged.Where(e => e.isOpened).Select(e => e.user);
            UserSessionClosing = notifications.PersonalSessionChanged.Where(e => !e.isOpened).Select(e => e.user);
        }

        public IObservable<IUser> UserSessionOpening { get; }

        public IObservable<IUser> UserSessionClosing { get; }
    }
}
