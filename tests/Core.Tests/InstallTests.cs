/*
 * Exercises the install steps. PackageExtract unpacks a zip over a program folder and deletes the
 * zip on success, while a file that is not an archive fails with a message and is kept. A
 * StepCollection passes its application path to each step and runs FileCopy steps. For each step,
 * BaseStep.AfterExcute reports the result and the package that step belongs to. AfterExcute is
 * static, so each test removes its handler in finally to keep it from seeing other tests' steps.
 */
using System;
using System.IO;
using System.IO.Compression;
using JSON.GTA.Install.Core;
using Xunit;

namespace Core.Tests
{
    public class InstallTests
    {
        [Fact]
        public void APackageIsExtractedOverTheProgramAndABrokenOneFailsWithItsReason()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string program = Path.Combine(root, "program");
            // The existing Plugins/a.txt holds "old", so the test can see the extraction overwrite
            // it.
            Directory.CreateDirectory(Path.Combine(program, "Plugins"));
            File.WriteAllText(Path.Combine(program, "Plugins", "a.txt"), "old");
            string package = Path.Combine(root, "update.zip");
            // Entries use forward slashes. Data/b.txt lies in a folder the program does not have
            // yet, so extraction has to create it.
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("Plugins/a.txt").Open()))
                    writer.Write("new");
                using (var writer = new StreamWriter(zip.CreateEntry("Data/b.txt").Open()))
                    writer.Write("data");
            }
            try
            {
                bool? finished = null;
                // Records the result that the step reports through AfterExcute.
                EventHandler<AfterExcuteEventArgs> after = (s, e) => finished = e.Result;
                BaseStep.AfterExcute += after;
                try
                {
                    // No ExtractDir is set here; the files are expected to land in the folder of
                    // AppPath.
                    PackageExtract step = Steps.CreatePackgeExtractStep(package);
                    step.AppPath = Path.Combine(program, "JSON.GTA.View.exe");
                    Assert.True(step.Excute());
                    Assert.True(finished);
                }
                finally
                {
                    BaseStep.AfterExcute -= after;
                }
                Assert.Equal("new", File.ReadAllText(Path.Combine(program, "Plugins", "a.txt")));
                Assert.Equal("data", File.ReadAllText(Path.Combine(program, "Data", "b.txt")));
                // A successful extraction removes the package file.
                Assert.False(File.Exists(package));

                File.WriteAllText(package, "not an archive");
                // Here the target is given directly through ExtractDir instead of AppPath.
                var broken = new PackageExtract(package) { ExtractDir = program };
                Assert.False(broken.Excute());
                Assert.False(string.IsNullOrEmpty(broken.Message));
                // On failure the package is kept.
                Assert.True(File.Exists(package));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void StepsOfAPackageListRunInOrderReportingTheirPackageAndAMissingFileFails()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(root, "Update"));
            File.WriteAllText(Path.Combine(root, "Update", "a.dll"), "new");
            var first = new InstallPackage { FileName = "a.dll" };
            var second = new InstallPackage { FileName = "b.dll" };
            // The collection is built with the program's exe path, which each added step is
            // expected to receive as AppPath.
            var steps = new StepCollection(Path.Combine(root, "JSON.GTA.View.exe"));
            // Each step is added with its InstallPackage owner, which comes back as e.Own in
            // AfterExcute. The copy has to create the Plugins folder, which does not exist yet.
            steps.Add(new FileCopy(Path.Combine(root, "Update", "a.dll"), Path.Combine(root, "Plugins", "a.dll")), first);
            // b.dll was never written into Update, so this copy fails.
            steps.Add(new FileCopy(Path.Combine(root, "Update", "b.dll"), Path.Combine(root, "b.dll")), second);
            var done = new System.Collections.Generic.List<object>();
            // Only successful steps are recorded, so done ends up holding just the first package.
            EventHandler<AfterExcuteEventArgs> after = (s, e) => { if (e.Result) done.Add(e.Own); };
            BaseStep.AfterExcute += after;
            try
            {
                Assert.Equal(Path.Combine(root, "JSON.GTA.View.exe"), steps[0].AppPath);
                Assert.True(steps[0].Excute());
                Assert.False(steps[1].Excute());
                Assert.False(string.IsNullOrEmpty(steps[1].Message));
                Assert.Equal(new object[] { first }, done);
                Assert.Equal("new", File.ReadAllText(Path.Combine(root, "Plugins", "a.dll")));
            }
            finally
            {
                BaseStep.AfterExcute -= after;
                Directory.Delete(root, true);
            }
        }
    }
}
