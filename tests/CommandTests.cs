/*
 * Runs the plug-in's commands end to end against the imitation AutoCAD. Each test feeds prompt
 * answers through standard input, captures console output, and inspects the entities appended to
 * the one shared model space. Run counts the entities before a command and returns only those
 * added after it, so tests need no fresh drawing. Answers missing from the input end as cancels,
 * which several tests use to check that nothing is drawn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using GIF2SOL.GIF2SOL;
using QRCoder;
using Xunit;

// The commands share the active document and standard input.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GIF2SOL.Tests
{
    // image.png and image.gif are 2x2: silver and transparent over white and black.
    public class CommandTests
    {
        private readonly MyCommands commands = new MyCommands();
        /// <summary>
        /// xUnit builds a new instance for every test, so this output holds only the current test's
        /// messages, across all of its runs.
        /// </summary>
        private readonly StringWriter output = new StringWriter();
        /// <summary>
        /// An absolute path is needed because it is typed as an answer and also turned into a file
        /// URI.
        /// </summary>
        private readonly string image = Path.GetFullPath("image.png");

        // Runs a command with the answers on standard input; returns the entities it drew.
        private List<Entity> Run(Action command, string input)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Transaction tr = db.TransactionManager.StartTransaction();
            BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
            // Model space only grows, so skipping the earlier count leaves just what this command
            // drew.
            int before = space.Count();
            Console.SetOut(output);
            // Each line answers one prompt; once the lines run out, the next prompt cancels.
            Console.SetIn(new StringReader(input));
            command();
            return space.Skip(before).Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToList();
        }

        private static string Corners(List<Entity> drawn)
        {
            // A text's position and a solid's first vertex are both the cell's lower-left corner.
            return string.Join(" ", drawn.Select(e => (e as DBText)?.Position ?? ((Solid)e).GetPointAt(0)));
        }

        [Fact]
        public void Initialize_NamesTheCommands()
        {
            Run(new MyPlugin().Initialize, "");
            Assert.Contains("Commands: IMGINFILE, IMGINURL, IMGCONVERT, IMGQRCODE, IMGPIXELMODE, IMGABOUT", output.ToString());
        }

        [Fact]
        public void ImgInFile_DrawsOpaquePixelsAsColouredSolids_CancelDrawsNothing()
        {
            // The input has no pixel size, so the size prompt cancels and nothing is drawn.
            Assert.Empty(Run(commands.ImgInFile, image + "\nCOLOR\n10,20\n"));
            // Lowercase color still selects the COLOR keyword.
            List<Entity> drawn = Run(commands.ImgInFile, image + "\ncolor\n10,20\n2\n");

            // The transparent pixel is skipped; silver at the top left sits at y = 20 + (2 - 1 -
            // 0) * 2 = 22, then white at (10,20) and black at (12,20).
            Assert.Equal("(10,22,0) (10,20,0) (12,20,0)", Corners(drawn));
            // The fourth vertex is the first corner plus (2,2).
            Assert.Equal("(12,24,0)", ((Solid)drawn[0]).GetPointAt(3).ToString());
            Assert.Equal("192,192,192 255,255,255 0,0,0", string.Join(" ", drawn.Select(e => e.Color)));
        }

        [Fact]
        public void ImgInFileBw_DrawsDarkPixelsAsSolids_OrAsTextsInTextPixelMode()
        {
            // BW keeps only the black pixel, at x = 1 and y = (2 - 1 - 1) * 1 = 0.
            List<Entity> solids = Run(commands.ImgInFile, image + "\nBW\n0,0\n1\n");
            Run(commands.ImgPixelMode, "");
            List<Entity> texts = Run(commands.ImgInFile, image + "\nBW\n0,0\n1\n");
            // Toggled back because the flag is static and would change later tests.
            Run(commands.ImgPixelMode, "");

            Assert.Equal("(1,0,0)", Corners(solids));
            Assert.Null(solids[0].Color);
            Assert.Equal(Corners(solids), Corners(texts));
            Assert.Equal("\u2588", ((DBText)texts[0]).TextString);
            Assert.Contains("mode: text", output.ToString());
        }

        [Fact]
        public void Gif2SolDebug_DrawsBothFilesSideBySide_OrSaysOneIsMissing()
        {
            // The command reads two fixed paths, so the test image is copied there first and the
            // folder must already exist.
            File.Copy("image.gif", @"c:\DVDTemp\flower.gif", true);
            File.Copy("image.gif", @"c:\DVDTemp\chart.gif", true);
            Assert.StartsWith("(0,1,0)", Corners(Run(commands.Gif2SolDebug, "")));
            File.Delete(@"c:\DVDTemp\flower.gif");

            Assert.Equal("(201,0,0)", Corners(Run(commands.Gif2SolDebug, "")));
            Assert.Contains(@"not found: c:\DVDTemp\flower.gif", output.ToString());
        }

        [Fact]
        public void ImgConvert_DrawsAttachedImageOnItsPlaceSizeAndLayer()
        {
            // Width 20 over 2 pixels gives cells of 10; the layer is set on the attached image to
            // check that the drawn cells inherit it.
            Run(Host.ImageAttach, image + "\n100,50\n20\n")[0].Layer = "IMAGES";
            // ALL also selects entities left by earlier tests; only attached images are converted.
            List<Entity> drawn = Run(commands.ImgConvert, "ALL\nCOLOR\n");

            // Origin (100,50) and cell 10: silver at (100,60), white at (100,50), black at
            // (110,50).
            Assert.Equal("(100,60,0) (100,50,0) (110,50,0)", Corners(drawn));
            Assert.All(drawn, e => Assert.Equal("IMAGES", e.Layer));
        }

        [Fact]
        public void ImgQrCode_DrawsDarkModulesOnTheMatrixGrid_RefusesEmptyText()
        {
            string drawn = Corners(Run(commands.ImgQrCode, "HELLO WORLD\n5,5\n2\n"));
            // An empty line is an empty text, which is refused with a message and draws nothing.
            Assert.Empty(Run(commands.ImgQrCode, "\n"));

            List<System.Collections.BitArray> rows = new QRCodeGenerator().CreateQrCode("HELLO WORLD", QRCodeGenerator.ECCLevel.M).ModuleMatrix;
            int n = rows.Count;
            // Module (col, row) = (i % n, i / n) is expected at x = 5 + col * 2 and y = 5 + (n - 1
            // - row) * 2, written here as 3 + (n - row) * 2.
            Assert.Equal(string.Join(" ", Enumerable.Range(0, n * n).Where(i => rows[i / n][i % n]).Select(i => $"({5 + i % n * 2},{3 + (n - i / n) * 2},0)")), drawn);
            Assert.Contains("No text", output.ToString());
        }

        [Fact]
        public void ImgInUrl_DrawsDownloadedImage_OrSaysTheDownloadFailed()
        {
            // A file URI lets the download run without a network.
            string url = new Uri(image).AbsoluteUri;
            Assert.Equal(3, Run(commands.ImgInUrl, url + "\nCOLOR\n0,0\n1\n").Count);
            // Appending x names a file that does not exist, so the download fails.
            Assert.Empty(Run(commands.ImgInUrl, url + "x\nCOLOR\n0,0\n1\n"));
            Assert.Contains("Cannot download", output.ToString());
        }

        [Fact]
        public void ImgAbout_OpensTheWindowWithTheVersion()
        {
            commands.ImgAbout();
            // Single fails if another AboutIC window is still open, so the window is closed at the
            // end.
            AboutIC about = System.Windows.Forms.Application.OpenForms.OfType<AboutIC>().Single();
            Assert.Contains("Version " + typeof(AboutIC).Assembly.GetName().Version, about.Controls[1].Text);
            about.Close();
        }
    }
}
