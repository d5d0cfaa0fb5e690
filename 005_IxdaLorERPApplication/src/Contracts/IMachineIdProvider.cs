namespace IxdaLor.ERP.Application.Contracts;

/// <summary>
/// مُعرّف فريد للجهاز الذي يشغّل البرنامج.
/// </summary>
public interface IMachineIdProvider
{
    /// <summary>
    /// المُعرّف الفريد لهذا الجهاز.
    /// </summary>
    string? GetMachineId();

    /// <summary>
    /// اسم الجهاز — للعرض فقط (قد يختلف عن <see cref="GetMachineId"/>).
    /// </summary>
    string? GetMachineName();
}
