/*
 * Writes a small template XML to a unique temp file, loads it with PrintTemplate.CreateInstance,
 * and checks that CreateTemplateStr unescapes the Value element into markup and puts each
 * parameter's Value in place of its [Name]. Save writes changed values back to the file and
 * rebuilds TemplateStr; Reset returns every parameter to its DefaultValue, rebuilds and saves, as
 * the reloaded file shows. The finally block deletes the temp file even when an assertion fails.
 */
using System;
using System.IO;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Exceptions;
using Xunit;

namespace ControlLibrary.Tests
{
    /// <summary>
    /// The label print preview's template (PrintTemplate): read from its XML file, its parameters
    /// filled into the text, saved, and reset to their defaults; a template without its width
    /// parameter is refused.
    /// </summary>
    public class PrintTemplateTests
    {
        private const string Xml =
            "<PrintTemplate DataType=\"Order\">" +
            "<Value>&lt;Section&gt;[Width]|[Font]&lt;/Section&gt;</Value>" +
            "<Parameters><Parameter Name=\"Width\" Value=\"300\" DefaultValue=\"250\" /><Parameter Name=\"Font\" Value=\"14\" DefaultValue=\"12\" /></Parameters>" +
            "</PrintTemplate>";

        [Fact]
        public void ParametersAreFilledInSavedAndResetToTheirDefaults()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, Xml);
            try
            {
                PrintTemplate template = PrintTemplate.CreateInstance(file);
                Assert.Equal("300", template.WidthParameter.Value);
                template.CreateTemplateStr();
                Assert.Equal("<Section>300|14</Section>", template.TemplateStr);

                // Parameters keep their XML order, so index 1 is Font.
                template.Parameters[1].Value = "16";
                Assert.True(template.Save());
                Assert.Equal("<Section>300|16</Section>", template.TemplateStr);
                Assert.Equal("16", PrintTemplate.CreateInstance(file).Parameters[1].Value);

                Assert.True(template.Reset());
                Assert.Equal("<Section>250|12</Section>", template.TemplateStr);
                Assert.Equal("250", PrintTemplate.CreateInstance(file).WidthParameter.Value);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ATemplateWithoutItsWidthIsRefused()
        {
            // The Parameters setter throws when no parameter is named Width; a bare template
            // answers Save with false instead of throwing.
            Assert.Throws<ErrorReportTemplateException>(() => new PrintTemplate { Parameters = new[] { new PrintTemplateParameter { Name = "Font", Value = "12" } } });
            Assert.False(new PrintTemplate().Save());
        }
    }
}
