/*
 * The read-only settings the PelnoLor client needs: server, store department credentials and PIN
 * code.
 */
namespace Clients.PelnoLor.Interfaces
{
    public interface IPelnoLorConfig
    {
        string Server { get; }
        string StoreDepartmentId { get; }
        string StoreDepartmentKey { get; }
        string PinCode { get; }
    }
}
