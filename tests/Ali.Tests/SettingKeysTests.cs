using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The languages a setting holds (021 AliSettingKeysBLL, as the languages dialog saves them and the
    /// product jobs read them), in the program's Setting.db.
    /// </summary>
    [Collection("stand-in")]
    public class SettingKeysTests
    {
        [Fact]
        public void LanguagesAreSavedAndReadBackPerSetting()
        {
            using (new StandIn())
            {
                new JSON.GTA.DAL.DB.Maintainer().CreateOrUpgrade();
                var subject = AliSettingKeysBLL.Ensureinstance(SettingKeys.SubjectLanguage);
                Assert.Empty(AliSettingKeysBLL.Ensureinstance(SettingKeys.DetailLanguage).Datas);

                Assert.True(subject.Save(new[] { Locale.en_US, Locale.ru_RU }));

                Assert.Equal(new[] { Locale.en_US, Locale.ru_RU }, AliSettingKeysBLL.Ensureinstance(SettingKeys.SubjectLanguage).Locales);
                Assert.Empty(AliSettingKeysBLL.Ensureinstance(SettingKeys.DetailLanguage).Datas);
            }
        }
    }
}
