using System.Security.Cryptography;
using System.Text;
using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Infrastructure.Services;

/// <summary>
/// The workstation's id is its hardware fingerprint (64 hex characters); where the hardware cannot
/// be read (not Windows, or WMI fails) it is the SHA-256 of the machine name, in the same form.
/// The name is the host name, for display only.
/// </summary>
public sealed class MachineIdProvider : IMachineIdProvider
{
    private static readonly Lazy<string> _machineId = new(Compute);

    public string? GetMachineId() => _machineId.Value;

    public string? GetMachineName() => Environment.MachineName;

    private static string Compute()
    {
        if (OperatingSystem.IsWindows())
        {
            try
            {
                return HardwareFingerprint.Current;
            }
            catch (Exception)
            {
                // Falls back to the machine name below.
            }
        }

        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName.ToLowerInvariant()));
        return Convert.ToHexString(hash).ToLowerInvariant();
    }
}
