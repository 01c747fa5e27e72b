/*
 * An installer step that only records the path of an update package.
 */
namespace JSON.GTA.Install.Core
{
    public class UpdatePackage:BaseStep
    {
        public UpdatePackage()
            : base()
        {
        }

        /// <summary>
        /// BaseStep's parameterless constructor still runs here implicitly, as in the default
        /// constructor.
        /// </summary>
        public UpdatePackage(string packagePath)
        {
            PackagePath = packagePath;
        }

        public string PackagePath { get; set; }
    }
}
