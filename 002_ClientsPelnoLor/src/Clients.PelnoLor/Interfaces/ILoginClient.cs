/*
 * Supplies the settings and the login whose token Authenticator puts on requests.
 */
using Clients.PelnoLor.ResponceContent;
using RestSharp;

namespace Clients.PelnoLor.Interfaces
{
    public interface ILoginClient
    {
        IPelnoLorConfig Config { get; }
        RestResponse<LoginResponceContent> Login();
    }
}
