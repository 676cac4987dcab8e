/*
 * Exposes the deployment the service runs in and its frontend address.
 */
namespace CalleLia.Services.DeploymentDetector
{
    public interface IDeploymentDetector
    {
        DeploymentEnum Deployment { get; }
        string FrontendAddress { get; }
        bool IsProduction { get; }
    }
}
