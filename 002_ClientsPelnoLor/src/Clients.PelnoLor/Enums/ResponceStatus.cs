/*
 * Two-valued response status, with Error as the zero value.
 */
namespace Clients.PelnoLor.Enums
{
    public enum ResponceStatus
    {
        Error,
        Ok
    }
}
