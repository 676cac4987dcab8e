namespace CalleLia.Services.DeploymentDetector
{
    /// <summary>
    /// Deployment the service runs in; 0 (not set) is not production.
    /// </summary>
    public enum DeploymentEnum
    {
        /// <summary>
        /// No member is 0, so default(DeploymentEnum) equals no named value.
        /// </summary>
        IsProduction = 1
    }
}
