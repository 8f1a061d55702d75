/*
 * Response codes: Ok is 0, while the others equal HTTP statuses.
 */
namespace Clients.PelnoLor.Enums
{
    public enum ResponceStatusCode
    {
        Ok = 0,
        BadRequest = 400,
        Unauthorized = 401,
        NotFound = 404
    }
}
