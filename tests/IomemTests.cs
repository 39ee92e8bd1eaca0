/*
 * Drives IOMEM's two calls against the printer folder set up by Bench. send_command gives 0 on
 * success and 1 on failure, and get_printer_answer gives the printer's reply text. Each card file
 * moves from feeder to encoder to hopper as insert and eject commands run.
 */
using System;
using System.IO;
using EVOLIS;
using Xunit;

namespace Tests
{
    /// <summary>EVOLIS.IOMEM against the printer stand-in.</summary>
    public class IomemTests
    {
        [Fact]
        public void CommandsAreAnsweredAndMoveTheCards()
        {
            using (Bench bench = new Bench())
            {
                bench.Feeder(new byte[64], "01.ntag", "02.ntag");
                Assert.Equal("CARD", IOMEM.get_printer_answer("Evolis", "Rlr;f"));
                Assert.Equal(0, IOMEM.send_command("Evolis", "Sic"));
                Assert.Equal(new[] { "01.ntag" }, bench.Cards("encoder"));
                // A second insert first puts the card already in the encoder into the hopper, then
                // feeds the next card.
                Assert.Equal("OK", IOMEM.get_printer_answer("Evolis", "Sic"));
                Assert.Equal(new[] { "02.ntag" }, bench.Cards("encoder"));
                Assert.Equal(new[] { "01.ntag" }, bench.Cards("hopper"));
                Assert.NotEqual("CARD", IOMEM.get_printer_answer("Evolis", "Rlr;f"));
                Assert.Equal(0, IOMEM.send_command("Evolis", "Se"));
                Assert.Equal(new[] { "01.ntag", "02.ntag" }, bench.Cards("hopper"));
                // Ejecting with an empty encoder gets an answer other than OK.
                Assert.NotEqual("OK", IOMEM.get_printer_answer("Evolis", "Se"));
                Assert.Equal("Printer stand-in 1.0", IOMEM.get_printer_answer("Evolis", "Rfv"));
            }
        }

        [Fact]
        public void PrinterOutOfReachGivesCommunicationError()
        {
            // No Bench is made here, so the variable keeps pointing at a folder that doesn't exist
            // until the next Bench constructor sets it again.
            Environment.SetEnvironmentVariable("EVOLIS_STUB", Path.Combine(Path.GetTempPath(), "no-printer-" + Guid.NewGuid()));
            Assert.Equal(1, IOMEM.send_command("Evolis", "Se"));
            Assert.Equal("Communication Error", IOMEM.get_printer_answer("Evolis", "Rfv"));
        }
    }
}
