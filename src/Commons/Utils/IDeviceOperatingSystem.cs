namespace IXVEVO.TouchpointAnalyticsClient.Commons.Utils
{
    /// <summary>
    /// Marks a class that checks the device's operating system through <see cref="OSHelper"/>.
    /// </summary>
    public interface IDeviceOperatingSystem
    {
    }
}
