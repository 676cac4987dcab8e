namespace Melvitia.VisionCommon
{
    /// <summary>
    /// Constants of the running application; <see cref="Instance"/> holds the ones of this application.
    /// </summary>
    public class TurtleConsts
    {
        /// <summary>
        /// Instance is always an AppConsts, so a cast to it to read IsMelvitia, which is always
        /// true, cannot fail.
        /// </summary>
        private static readonly TurtleConsts instance = new AppConsts();

        public static TurtleConsts Instance
        {
            get { return instance; }
        }
    }

    /// <summary>
    /// Constants of the Melvitia applications.
    /// </summary>
    public class AppConsts : TurtleConsts
    {
        /// <summary> The application is the Melvitia one (it may send to the Melvitia cloud). </summary>
        public bool IsMelvitia
        {
            get { return true; }
        }
    }
}
