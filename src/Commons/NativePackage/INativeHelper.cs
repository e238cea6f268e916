namespace IXVEVO.TouchpointAnalyticsClient.Commons.NativePackage
{
    /// <summary>
    /// Marks a class that asks Windows' power management through <see cref="NativePowerDiagHelper"/>.
    /// </summary>
    public interface INativeHelper
    {
    }
}
