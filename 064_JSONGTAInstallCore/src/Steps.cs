/*
 * Factory helper that returns a new PackageExtract step for the given package path on each call.
 */
namespace JSON.GTA.Install.Core
{
    public class Steps
    {
        public static PackageExtract CreatePackgeExtractStep(string packagePath)
        {
            PackageExtract step = new PackageExtract(packagePath);
            return step;
        }
    }
}
