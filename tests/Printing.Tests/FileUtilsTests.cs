/*
 * Tests of FileUtils: cleaning names for use as file names, picking the extension for a print
 * destination, naming a partner's K-1 package file, finding a free name next to a read-only file,
 * and building print-settings cache keys.
 */
using System;
using System.IO;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Settings.Classes;
using Microsoft.Practices.CompositeUI;
using Xunit;

namespace Printing.Tests
{
    public class FileUtilsTests
    {
        [Theory]
        [InlineData("2023I  SMITH/01 V1  ACP GOV.pdf", "2023I SMITH_01 V1 ACP GOV.pdf")]
        [InlineData("A:B*C?D\"E<F>G|H\\I", "A_B_C_D_E_F_G_H_I")]
        [InlineData(" Federal 1040. ", "Federal 1040")]
        [InlineData("Tab\tand\nnewline", "Tab and newline")]
        public void CleansedNamesHoldNoInvalidCharactersOrStraySpace(string name, string expected)
        {
            // Invalid characters become underscores, tabs and newlines become spaces, runs of
            // spaces collapse, and edge spaces and a trailing dot are dropped.
            Assert.Equal(expected, FileUtils.GetCleansedClientIDForFileName(name));
        }

        [Theory]
        [InlineData("PDF", ".pdf")]
        [InlineData("xps", ".xps")]
        [InlineData("Printer and TIFF", ".tiff")]
        [InlineData("Printer", "")]
        [InlineData("Fax", "")]
        [InlineData("Document Imager", "")]
        public void ExtensionFollowsTheDestination(string destination, string extension)
        {
            // Only file destinations have an extension; printer, fax and imager destinations get
            // an empty string.
            Assert.Equal(extension, FileUtils.GetFileExtn(destination));
        }

        [Fact]
        public void K1PackageFileTakesTheTemplateAndThePartnersName()
        {
            // The word PrintObjectName in the template is replaced by K1P and the partner's name,
            // and the extension is appended.
            string name = FileUtils.GetSeperateK1FileName(null, "Jane Doe", "2023P ACME V1 PrintObjectName", ".pdf");

            Assert.Equal("2023P ACME V1 K1P Jane Doe.pdf", name);
        }

        [Fact]
        public void ReadOnlyTargetGetsTheFirstFreeNumberedName()
        {
            string folder = Path.Combine(Path.GetTempPath(), "FileUtilsTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "return.pdf"), string.Empty);
                File.WriteAllText(Path.Combine(folder, "return (1).pdf"), string.Empty);
                var settings = new PrintObjectSettings { PathFileName = Path.Combine(folder, "return.pdf") };

                // "return" and "return (1)" both exist, so the first free name is "return (2)",
                // returned without folder or extension.
                Assert.Equal("return (2)", FileUtils.GenerateFileNameForReadOnlyFiles(Path.Combine(folder, "return.pdf"), settings, folder));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void PrintSettingsAreKeptPerWorkItemAndItem()
        {
            var first = new WorkItem();
            var second = new WorkItem();

            // The same name and work item give the same key, while another work item or another
            // print name gives a different one.
            Assert.Equal(FileUtils.GetPrintSettingsCacheKey("Entire Return", first), FileUtils.GetPrintSettingsCacheKey("Entire Return", first));
            Assert.NotEqual(FileUtils.GetPrintSettingsCacheKey("Entire Return", first), FileUtils.GetPrintSettingsCacheKey("Entire Return", second));
            Assert.NotEqual(FileUtils.GetPrintSettingsCacheKey("Entire Return", first), FileUtils.GetPrintSettingsCacheKey("K-1 Packages", first));
        }
    }
}
