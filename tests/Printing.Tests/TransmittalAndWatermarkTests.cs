/*
 * Checks that TransmittalHelper splits the sample return's diagnostic table into four transmittal
 * report types, and that DiagnosticHelper returns the remaining diagnostics. It also checks that
 * the watermark cache finds keys in any letter case and returns one shared instance.
 */
using System;
using System.IO;
using System.Linq;
using MELRILIX.Print.Core;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using Xunit;

namespace Printing.Tests
{
    public class TransmittalAndWatermarkTests
    {
        [Fact]
        public void DiagnosticTableSplitsIntoDiagnosticsAndTransmittalReports()
        {
            IReturn taxReturn = SampleReturnLoader.Load(SampleData.Folder);

            TransmittalMap transmittals = TransmittalHelper.GetTransmittalCollection(taxReturn);
            Assert.Equal(4, transmittals.Count);
            Assert.Equal(new[] { 501, 502, 503, 504 }, transmittals[SpecialFormType.TransmittalInstructions].Entries.Select(e => e.BlockNo));
            // A block number can appear twice; entries keep the table's order and duplicates.
            Assert.Equal(new[] { 801, 802, 802, 803, 804 }, transmittals[SpecialFormType.ExtraReport].Entries.Select(e => e.BlockNo));
            Assert.Equal(new[] { 601, 602, 602, 603 }, transmittals[SpecialFormType.IncomeReportTransmittal].Entries.Select(e => e.BlockNo));
            Assert.Equal(new[] { 701, 702, 703 }, transmittals[SpecialFormType.FederalElectionTransmittal].Entries.Select(e => e.BlockNo));
            Assert.Equal(new[] { 110, 120, 130, 131, 140 }, DiagnosticHelper.GetDiagCollection(taxReturn).Select(e => e.BlockNo));

            // With the diagnostic table property cleared, both collections come back empty rather
            // than throwing.
            taxReturn.SetNamedProperty(DiagnosticHelper.DiagTableProperty, null);
            Assert.Empty(TransmittalHelper.GetTransmittalCollection(taxReturn));
            Assert.Empty(DiagnosticHelper.GetDiagCollection(taxReturn));
        }

        [Fact]
        public void WatermarkKeysMatchInAnyCase()
        {
            var watermarks = WatermarkHelper.GetWaterMarksFromCache();
            Assert.Equal("DRAFT", watermarks["A61F0D28-93C4-4E7B-B5A2-6E1C8D3F0B97"]);
            Assert.Equal("DRAFT", watermarks["a61f0d28-93c4-4e7b-b5a2-6e1c8d3f0b97"]);
            Assert.Contains("No Watermark", watermarks.Values);
            // A second call returns the very same dictionary object, not a rebuilt one.
            Assert.Same(watermarks, WatermarkHelper.GetWaterMarksFromCache());
        }
    }
}
