/*
 * Turns raster images into drawing entities, one filled square or block-character text per visible
 * pixel, all through GifConvert. Each command chains its prompts through GetText, GetMode and
 * GetPlacement, which yield null or false on cancel so the later prompts and the conversion are
 * skipped. Images come from a typed path, from the definitions of selected attached images, from a
 * QR code rendered to a temporary file, or from a URL downloaded to one. Temporary files are
 * passed with deleteFile set so GifConvert removes them. The static textPixels flag, toggled by
 * ImgPixelMode, lasts across commands and changes only BW output.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Windows;
using QRCoder;

namespace GIF2SOL
{
    /// <summary>
    /// Draws raster images into the current space as pixel arrays, one entity per pixel.
    /// </summary>
    public static class GifConversion
    {
        // While set, BW pixels are drawn as one-character texts instead of solids.
        private static bool textPixels;

        /// <summary>
        /// Read on every use, so it always targets whichever document is active at that moment.
        /// </summary>
        private static Editor Ed => Application.DocumentManager.MdiActiveDocument.Editor;

        public static void InitMe()
        {
            Ed.WriteMessage("\nGIF2SOL loaded. Commands: IMGINFILE, IMGINURL, IMGCONVERT, IMGQRCODE, IMGPIXELMODE, IMGABOUT");
            // The ribbon is added only when a ribbon control exists.
            if (ComponentManager.Ribbon != null)
            {
                Ribbon.AddRibbon();
            }
        }

        /// <summary>
        /// Draws each opaque pixel as a square of side scale, the bottom row at pos: "COLOR"
        /// as solids of its colour, "BW" only the dark ones, as solids or full-block texts.
        /// </summary>
        public static void GifConvert(string file, string mode, Point3d pos, double scale, string layer, bool deleteFile)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            // A missing file draws nothing and is not deleted, even when deleteFile is set.
            if (!File.Exists(file))
            {
                doc.Editor.WriteMessage("\nImage file not found: " + file);
                return;
            }
            int count = 0;
            // All pixels are added in one transaction, committed once after the last pixel.
            using (Bitmap bmp = new Bitmap(file))
            using (doc.LockDocument())
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                // One index walks the bitmap row by row from the top: x is i % Width and y is i /
                // Width, so in a 2x2 image i = 3 is pixel (1,1).
                for (int i = 0; i < bmp.Width * bmp.Height; i++)
                {
                    Color c = bmp.GetPixel(i % bmp.Width, i / bmp.Width);
                    // Pixels with alpha under 128 are skipped in both modes; BW also skips light
                    // pixels, since GetBrightness is (max + min) / 2 of the channels, so silver
                    // 192 gives about 0.75 and is dropped while black gives 0 and is drawn.
                    if (c.A < 128 || (mode == "BW" && c.GetBrightness() >= 0.5f))
                    {
                        continue;
                    }
                    // Bitmap rows run downward and drawing Y upward, so the row is flipped: in a
                    // 2x2 image at (10,20) with scale 2, pixel (0,0) lands at (10,22) and pixel
                    // (1,1) at (12,20).
                    Point3d p = pos + new Vector3d(i % bmp.Width * scale, (bmp.Height - 1 - i / bmp.Width) * scale, 0.0d);
                    Entity ent;
                    if (mode == "BW" && textPixels)
                    {
                        // The text height equals the cell size and the full-block character fills
                        // it, starting at the cell's lower-left corner p.
                        ent = new DBText { Position = p, Height = scale, TextString = "\u2588" };
                    }
                    else
                    {
                        // A SOLID fills vertices in the order 1-2-3-4 as a Z, so giving the
                        // upper-left corner third and the upper-right fourth makes a full square
                        // rather than a bow tie.
                        ent = new Solid(p, p + new Vector3d(scale, 0.0d, 0.0d), p + new Vector3d(0.0d, scale, 0.0d), p + new Vector3d(scale, scale, 0.0d));
                        // COLOR solids take the pixel's RGB as a true colour; alpha is dropped
                        // once past the 128 check.
                        ent.Color = mode == "BW" ? null : Autodesk.AutoCAD.Colors.Color.FromRgb(c.R, c.G, c.B);
                    }
                    ent.Layer = layer;
                    space.AppendEntity(ent);
                    tr.AddNewlyCreatedDBObject(ent, true);
                    // The count is of drawn entities, not of all pixels in the image.
                    count++;
                }
                tr.Commit();
            }
            // Deletion comes after the commit; an exception during drawing leaves the file in
            // place.
            if (deleteFile)
            {
                File.Delete(file);
            }
            doc.Editor.WriteMessage("\n" + count + " pixels converted.");
        }

        public static void ImgPixelMode()
        {
            // The flag is static, so it stays toggled for later commands until called again.
            textPixels = !textPixels;
            Ed.WriteMessage("\nBW pixel mode: " + (textPixels ? "text" : "solid"));
        }

        public static void ImgFileConvert()
        {
            string file = GetText("\nImage file: ");
            // Mode is asked only after a path is given; the path itself is checked only later,
            // inside GifConvert.
            string mode = file != null ? GetMode() : null;
            if (mode != null && GetPlacement(out Point3d pos, out double size))
            {
                GifConvert(file, mode, pos, size, "0", false);
            }
        }

        public static void ImgConvertSelection()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            PromptSelectionResult psr = doc.Editor.GetSelection();
            // Mode is asked only when the selection succeeded.
            string mode = psr.Status == PromptStatus.OK ? GetMode() : null;
            if (mode == null)
            {
                return;
            }
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // Non-image entities in the selection are dropped here.
                RasterImage[] images = psr.Value.GetObjectIds().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<RasterImage>().ToArray();
                foreach (RasterImage img in images)
                {
                    string file = ((RasterImageDef)tr.GetObject(img.ImageDefId, OpenMode.ForRead)).SourceFileName;
                    // The bitmap is opened only to read its pixel width; for a missing file it is
                    // null, the divisor falls back to 1 and GifConvert then reports the file as
                    // not found.
                    using (Bitmap bmp = File.Exists(file) ? new Bitmap(file) : null)
                    {
                        // Pixel size is the image's world width over its pixel width, e.g. 20
                        // units over 2 pixels gives 10; only the X axis length is used, so cells
                        // are square and axis-aligned whatever the image's height or direction.
                        GifConvert(file, mode, img.Orientation.Origin, img.Orientation.Xaxis.Length / (bmp?.Width ?? 1), img.Layer, false);
                    }
                }
                tr.Commit();
                // Reported after the commit, also when the selection held entities but no attached
                // image.
                if (images.Length == 0)
                {
                    doc.Editor.WriteMessage("\nNo attached image selected.");
                }
            }
        }

        public static void QRcode()
        {
            string text = GetText("\nQR code text: ");
            // Enter alone gives an empty string and is refused with a message; a cancelled prompt
            // gives null and ends silently.
            if (text == "")
            {
                Ed.WriteMessage("\nNo text to encode.");
            }
            else if (text != null && GetPlacement(out Point3d pos, out double size))
            {
                // GetTempFileName creates an empty file; the QR bitmap is saved over it so
                // GifConvert can read it and then delete it.
                string temp = Path.GetTempFileName();
                // GetGraphic(1) gives one bitmap pixel per module, so each dark module becomes one
                // cell of the chosen size.
                using (QRCodeData data = new QRCodeGenerator().CreateQrCode(text, QRCodeGenerator.ECCLevel.M))
                using (Bitmap bmp = new QRCode(data).GetGraphic(1))
                {
                    bmp.Save(temp);
                }
                GifConvert(temp, "BW", pos, size, "0", true);
            }
        }

        public static void ImgURLConvert()
        {
            string url = GetText("\nImage URL: ");
            string mode = url != null ? GetMode() : null;
            // Nothing is downloaded unless URL, mode, point and size were all given.
            if (mode == null || !GetPlacement(out Point3d pos, out double size))
            {
                return;
            }
            string temp = Path.GetTempFileName();
            try
            {
                // WebClient also accepts file URIs; a failed download raises WebException, after
                // which the temporary file is removed here because GifConvert never ran.
                new WebClient().DownloadFile(url, temp);
                GifConvert(temp, mode, pos, size, "0", true);
            }
            catch (WebException ex)
            {
                File.Delete(temp);
                Ed.WriteMessage("\nCannot download " + url + ": " + ex.Message);
            }
        }

        // Asks for a text, spaces allowed; null when cancelled.
        private static string GetText(string message)
        {
            PromptResult pr = Ed.GetString(new PromptStringOptions(message) { AllowSpaces = true });
            // Enter alone returns an empty string with status OK, which is distinct from the null
            // of a cancel.
            return pr.Status == PromptStatus.OK ? pr.StringResult : null;
        }

        private static string GetMode()
        {
            // The result is the global keyword COLOR or BW, matching the exact strings GifConvert
            // compares against; any other answer cancels.
            PromptResult pr = Ed.GetKeywords("\nMode [COLOR/BW]: ", "COLOR", "BW");
            return pr.Status == PromptStatus.OK ? pr.StringResult : null;
        }

        // Asks for the insertion point and the pixel size; false when either is cancelled.
        private static bool GetPlacement(out Point3d pos, out double size)
        {
            PromptPointResult ppr = Ed.GetPoint("\nInsertion point: ");
            // Size is asked only after a point was given; both out values are always assigned, but
            // they are meaningful only when true is returned.
            PromptDoubleResult pdr = ppr.Status == PromptStatus.OK ? Ed.GetDouble("\nPixel size: ") : null;
            pos = ppr.Value;
            size = pdr?.Value ?? 0.0d;
            return pdr?.Status == PromptStatus.OK;
        }
    }
}
