namespace IXVEVO.TouchpointAnalyticsClient.Commons.PowerCfg
{
    /// <summary>
    /// Marks a class that runs powercfg through <see cref="PowerCfgHelperExtention"/>.
    /// </summary>
    public interface IPowerCfg
    {
    }
}
