using System.Collections.Generic;
using RhinoStandIn;
using Xunit;

namespace Import_DST.Tests
{
    // The rules that the imports rest on: record decoding, colours, and where runs end.
    [Collection("Rhino")]
    public class RuleTests
    {
        readonly RhinoHost m_rhino = new RhinoHost(false);

        public RuleTests()
        {
            Session.DefaultSettings();
        }

        [Fact]
        public void DstRecordsDecodeEveryWeightAndSignOfDxAndDy()
        {
            // The expected curve steps out from the origin and back again for each weight, so each
            // one shows alone: 0.1, 0.9, 0.3, 2.7 and 8.1 along x, then the same along y.
            string dst = Session.Dst("LA:bits", 0x00, 0x00, 0x03,
                0x01, 0x00, 0x03, 0x02, 0x00, 0x03, 0x04, 0x00, 0x03, 0x08, 0x00, 0x03, 0x00, 0x01, 0x03,
                0x00, 0x02, 0x03, 0x00, 0x04, 0x03, 0x00, 0x08, 0x03, 0x00, 0x00, 0x07, 0x00, 0x00, 0x0b,
                0x80, 0x00, 0x03, 0x40, 0x00, 0x03, 0x20, 0x00, 0x03, 0x10, 0x00, 0x03, 0x00, 0x80, 0x03,
                0x00, 0x40, 0x03, 0x00, 0x20, 0x03, 0x00, 0x10, 0x03, 0x00, 0x00, 0x23, 0x00, 0x00, 0x13,
                0x00, 0x00, 0xf3);

            Session.Run(m_rhino, "Import\n" + dst + "\n");

            Assert.Equal(new List<string>
            {
                "0,0,0: (0, 0) (0.1, 0) (0, 0) (0.9, 0) (0, 0) (0.3, 0) (0, 0) (2.7, 0) (0, 0) (8.1, 0) (0, 0)"
                    + " (0, 0.1) (0, 0) (0, 0.9) (0, 0) (0, 0.3) (0, 0) (0, 2.7) (0, 0) (0, 8.1) (0, 0)"
            }, Session.Curves(m_rhino.Doc));
        }

        [Fact]
        public void DstEndRecordEndsTheRunWithoutAColourChange()
        {
            string dst = Session.Dst("LA:end", 0x00, 0x00, 0x03, 0x01, 0x00, 0x03, 0x01, 0x00, 0x03,
                0x00, 0x00, 0xf3, 0x01, 0x00, 0x03, 0x01, 0x00, 0x03, 0x01, 0x00, 0x03);

            Session.Run(m_rhino, "Import\n" + dst + "\n");

            // Records after the end record still make a second run in the same colour, 0,0,0, and
            // it does not start at the point where the first run ended.
            Assert.Equal(new List<string> { "0,0,0: (0, 0) (0.1, 0) (0.2, 0)", "0,0,0: (0.3, 0) (0.4, 0) (0.5, 0)" }, Session.Curves(m_rhino.Doc));
        }

        [Fact]
        public void DstHeaderTcLinesColourTheRunsBeforeColoursMadeUpByIndex()
        {
            string dst = Session.Dst("LA:tc\nST:      11\nTC:0000FF,Blue,1001",
                0x00, 0x00, 0x03, 0x01, 0x00, 0x03, 0x01, 0x00, 0x03, 0x00, 0x00, 0xc3,
                0x00, 0x00, 0x03, 0x01, 0x00, 0x03, 0x01, 0x00, 0x03, 0x00, 0x00, 0xc3,
                0x00, 0x00, 0x03, 0x01, 0x00, 0x03, 0x01, 0x00, 0x03, 0x00, 0x00, 0xf3);

            Session.Run(m_rhino, "Import\n" + dst + "\n");

            // The one TC line colours only the first run, blue; the later runs take colours by
            // index, red then green, as in ColoursMadeUpByIndexGoRoundDarkening.
            Assert.Equal(new List<string>
            {
                "0,0,255: (0, 0) (0.1, 0) (0.2, 0)",
                "255,0,0: (0.2, 0) (0.3, 0) (0.4, 0)",
                "0,255,0: (0.4, 0) (0.5, 0) (0.6, 0)"
            }, Session.Curves(m_rhino.Doc));
        }

        [Fact]
        public void ColoursMadeUpByIndexGoRoundDarkening()
        {
            var bytes = new List<byte> { 0x00, 0x00, 0x0a, 0x00, 0x0a, 0x00 };
            // Six repeats after the first run give seven runs, one for each expected colour.
            for (int i = 1; i < 7; i++)
            {
                bytes.AddRange(new byte[] { 0x80, 0x01, 0x00, 0x00, 0x00, 0x00, 0x0a, 0x00, 0x0a, 0x00 });
            }

            Session.Run(m_rhino, "Import\n" + Session.File(".exp", bytes.ToArray()) + "\n");

            var colours = new List<string>();
            foreach (string curve in Session.Curves(m_rhino.Doc))
            {
                colours.Add(curve.Substring(0, curve.IndexOf(':')));
            }
            // After black the colours go red, green and blue, then back through green and red, and
            // the seventh run comes round again to blue at half strength, 0,0,127.
            Assert.Equal(new List<string> { "0,0,0", "255,0,0", "0,255,0", "0,0,255", "0,255,0", "255,0,0", "0,0,127" }, colours);
        }
    }
}
