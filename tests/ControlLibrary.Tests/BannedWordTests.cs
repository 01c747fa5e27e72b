/*
 * Drives BannedWordViewModel through adding words, deleting one into the recycle bin, viewing the
 * bin and recovering it. The constructor logs in before each test. Each view-model call runs on a
 * pool thread through Task.Run, and its effect is awaited by polling Words with WaitFor rather
 * than by the call's return. GetAllWord is checked after the delete and after the recovery to show
 * whether the word is counted among the live words.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Api.Tests;
using JSON.GTA;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Xunit;

namespace ControlLibrary.Tests
{
    /// <summary>
    /// The banned-word manager's view model against the stand-in server: words added, deleted into
    /// the recycle bin and recovered, as the window's buttons call it.
    /// </summary>
    [Collection("ApiServer")]
    public class BannedWordTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// ContextInit runs before the login so that AppContext is not first touched on xunit's
        /// thread; the password is sent as the MD5 hash of the fixture's password.
        /// </summary>
        public BannedWordTests(ApiServerFixture server)
        {
            ContextInit.Ensure();
            ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq
            {
                Account = ApiServerFixture.Account,
                Password = StringUtility.StringToMD5Hash(ApiServerFixture.Password),
                Version = "1.0",
            });
        }

        private static void WaitFor(Func<bool> condition)
        {
            // The deadline is 20 seconds, and the condition is checked every 50 ms; the Assert
            // fails the test once the deadline has passed.
            var end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        private static bool Shows(BannedWordViewModel vm, string word)
        {
            // A null Words counts as not shown, so WaitFor can poll before the first load has
            // finished.
            return vm.Words != null && vm.Words.Any(w => w.ProhibitedWord == word);
        }

        [Fact]
        public void Deleted_words_go_to_the_recycle_bin_and_come_back()
        {
            BannedWordViewModel vm = null;
            Task.Run(() => vm = new BannedWordViewModel()).Wait();
            // the first load runs in the background: a late one would overwrite the list read after the add
            WaitFor(() => vm.Words != null);

            Task.Run(() => vm.BatchAdd(true, new[] { "禁词甲", "禁词乙" })).Wait();
            WaitFor(() => Shows(vm, "禁词甲") && Shows(vm, "禁词乙"));

            // The items passed for deletion are taken from the view model's own list.
            Task.Run(() => vm.DeleteWord(vm.Words.Where(w => w.ProhibitedWord == "禁词甲").ToArray())).Wait();
            WaitFor(() => !Shows(vm, "禁词甲") && Shows(vm, "禁词乙"));
            Assert.DoesNotContain("禁词甲", vm.GetAllWord());

            // Switching to the recycle bin replaces Words with the bin's contents: the deleted
            // word shows, the live one does not.
            Task.Run(() => vm.SelectGroup = ProhibitedWordsType.recycleBin).Wait();
            WaitFor(() => Shows(vm, "禁词甲") && !Shows(vm, "禁词乙"));

            // Every word shown in the bin is recovered; it then leaves the bin view and is counted
            // by GetAllWord again.
            Task.Run(() => vm.RecoverWords(vm.Words.ToArray())).Wait();
            WaitFor(() => !Shows(vm, "禁词甲"));
            Assert.Contains("禁词甲", vm.GetAllWord());
        }
    }
}
