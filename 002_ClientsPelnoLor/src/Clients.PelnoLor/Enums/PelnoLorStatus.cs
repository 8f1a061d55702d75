/*
 * Status field of PelnoLor response bodies, as read into UserData.
 */
namespace Clients.PelnoLor.Enums
{
    public enum PelnoLorStatus
    {
        Error,
        Ok
    }
}
