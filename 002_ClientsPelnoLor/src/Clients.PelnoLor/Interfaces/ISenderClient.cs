/*
 * Requests an SMS code for a phone and returns the typed RestSharp response.
 */
using Clients.PelnoLor.ResponceContent;
using RestSharp;

namespace Clients.PelnoLor.Interfaces
{
    public interface ISenderClient
    {
        RestResponse<SmsCodeResponceContent> SendSmsCode(string phone);
    }
}
