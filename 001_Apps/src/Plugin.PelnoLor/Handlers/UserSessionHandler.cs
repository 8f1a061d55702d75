/*
 * Tags a client profile through UserClient whenever a front employee opens or closes a shift. Both
 * session notifications are subscribed in the constructor, and each sends one fixed tag. The
 * request records the current front user as the cashier.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Clients.PelnoLor.Params;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Resto.Front.Api.Data.Security;
using RestSharp;
using Serilog;

namespace Plugin.PelnoLor.App.Handlers
{
    public sealed class UserSessionHandler : IDisposable
    {
        private readonly CompositeDisposable _disposable;
        
        public UserSessionHandler()
        {
            _disposable = new CompositeDisposable
            {
                PluginContext.UserSessionNotificationService.UserSessionOpening.Subscribe(UserSessionOpening),
                PluginContext.UserSessionNotificationService.UserSessionClosing.Subscribe(UserSessionClosing)
            };
        }
        
        private void UserSessionOpening(IUser user)
        {
            Log.Information("{Name} открыл смену", user.Name);
            // user.Code is passed as the phone that identifies the client, and the bool result is
            // discarded.
            TryAddOpenSessionTagToUser(user.Code);
        }
        
        private void UserSessionClosing(IUser user)
        {
            Log.Information("{Name} закрыл смену", user.Name);
            TryAddCloseSessionTagToUser(user.Code);
        }
        
        private bool TryAddOpenSessionTagToUser(string phone)
            => TryAddTagsToUser(new List<string> { "Employee открыл смену" }, phone);
        
        private bool TryAddCloseSessionTagToUser(string phone)
            => TryAddTagsToUser(new List<string> { "Employee закрыл смену" }, phone);

        private bool TryAddTagsToUser(List<string> tags, string phone)
        {
            KeyValuePair<UserIdParam, object> userKey;
            // The cashier recorded on the request is whoever GetCurrentUser returns at that
            // moment, not necessarily the user from the event.
            var user = PluginContext.Operations.GetCurrentUser();
            
            var param = new AddTagsParams
            {
                CashierId = user.Id,
                CashierName = user.Name
            };
            
            // A null or empty code stops here with a logged error and false, and no request is
            // sent.
            if (!string.IsNullOrEmpty(phone))
            {
                userKey = new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, phone);
            }
            else
            {
                Log.Error("Could not add tags because the client was empty");
                
                return false;
            }
            
            var response = PluginContext.UserClient.AddUserTags(userKey, param, tags);

            // Success is judged only by the HTTP status code of the response.
            return response.IsSuccessStatusCode;
        }

        public void Dispose()
        {
            _disposable?.Dispose();
        }
    }
}
