/*
 * Base for deployment detectors: subclasses set Deployment and FrontendAddress, and IsProduction
 * is true only for DeploymentEnum.IsProduction.
 */
namespace CalleLia.Services.DeploymentDetector
{
    public class DeploymentDetectorBase : IDeploymentDetector
    {
        public DeploymentEnum Deployment { get; protected set; }
        public string FrontendAddress { get; protected set; }
        public bool IsProduction
        {
            get { return this.Deployment == DeploymentEnum.IsProduction; }
        }
    }
}
