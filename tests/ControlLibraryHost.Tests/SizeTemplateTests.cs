/*
 * Runs inside ProgramHost.Run, signs in, saves a size template typed as table text through
 * SizeTemplateViewModel, then loads the list with SelectTemplateViewModel and picks the saved
 * template. The view model's constructor and the SelectTemplate setter each run on a worker thread
 * through Task.Run and are waited on, and loading goes on in the background, so WaitFor polls
 * IsWaiting and SizeImagePath. The picture drawn for the choice is checked for its width and its
 * height per table row.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Api.Tests;
using Data.Tests;
using GTA.Collect.Model.SizeTempalte;
using JSON.GTA;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Xunit;

namespace ControlLibraryHost.Tests
{
    /// <summary>
    /// Size templates against the stand-in server: one written in the template editor's view model
    /// (EditSizeTemplate) and saved, in the program's domain (the picture goes to its _temp folder),, then chosen in SelectSizeTemplate's view model, which draws it
    /// into the size-chart picture the product description takes.
    /// </summary>
    public class SizeTemplateTests : IClassFixture<ApiServerFixture>
    {
        public SizeTemplateTests(ApiServerFixture server)
        {
        }

        private static void SignIn()
        {
            ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq
            {
                Account = ApiServerFixture.Account,
                Password = StringUtility.StringToMD5Hash(ApiServerFixture.Password),
                Version = "1.0",
            });
        }

        /// <summary>
        /// The condition is checked before each 50 ms sleep, so one already met returns at once;
        /// after 20 seconds the assert fails with "timed out".
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void A_saved_template_is_chosen_and_drawn_as_the_size_chart()
        {
            ProgramHost.Run(SaveAndChoose);
        }

        private static void SaveAndChoose()
        {
            SignIn();
            var editor = new SizeTemplateViewModel();
            editor.SizeTemplateInfo.TemplateName = "Dress";
            // The third row is split by ", " instead of tabs and Error still stays empty.
            editor.TableText = "Size\tBust\tWaist\nS\t86\t70\nM, 90, 74";
            Assert.Equal(string.Empty, editor.SizeTemplateInfo.Error);
            Assert.True(editor.Save());

            // A three-column header with a row holding only its size leaves an error.
            editor.TableText = "Size\tBust\nS";
            Assert.NotEqual(string.Empty, editor.SizeTemplateInfo.Error);

            SelectTemplateViewModel select = null;
            Task.Run(() => select = new SelectTemplateViewModel(true)).Wait();
            WaitFor(() => !select.IsWaiting);
            var template = select.Templates.Single(t => t.TemplateName == "Dress");

            Task.Run(() => select.SelectTemplate = template).Wait();
            WaitFor(() => select.SizeImagePath != null && !select.IsWaiting);

            Assert.True(File.Exists(select.SizeImagePath));
            using (var image = Image.FromFile(select.SizeImagePath))
            {
                Assert.Equal(750, image.Width);
                // Four rows of 40 pixels plus one: 4 × 40 + 1 = 161.
                Assert.Equal(40 * 4 + 1, image.Height);
            }
        }
    }
}
