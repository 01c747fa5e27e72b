using JSON.GTA.Ali.Views;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The order module's screens (017 JSON.GTA.Ali), through the logic beneath them.
    /// </summary>
    public class OrderModuleTests
    {
        [Fact]
        public void EvaluationTemplateIsSavedOnlyWithTitleAndNonChineseContent()
        {
            // EvaluationTemplate's save and save-and-close go ahead only when the template's Error is empty.
            var template = new TemplateEvaluation { Title = "Good buyer", Content = "Thank you, welcome back!" };
            Assert.Equal(string.Empty, template.Error);
            Assert.True(template.IsUpdate);

            template.Content = "谢谢";
            Assert.Equal("评价内容不能输入中文", template.Error);

            template.Content = "Thanks";
            template.Title = " ";
            Assert.Equal(JSON.GTA.Ali.lang.EvaluationTitleNoEmpty, template.Error);
            Assert.False(string.IsNullOrEmpty(JSON.GTA.Ali.lang.EvaluationTitleNoEmpty));
        }
    }
}
