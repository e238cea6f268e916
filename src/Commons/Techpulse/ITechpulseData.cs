namespace IXVEVO.TouchpointAnalyticsClient.Commons.Techpulse
{
    /// <summary>
    /// Marks a class that asks for the device's enrollment through <see cref="TenantHelper"/>.
    /// </summary>
    public interface ITechpulseData
    {
    }
}
