/*
 * Registers the plug-in's AutoCAD commands, each a thin wrapper that hands off to a static method
 * of GifConversion, except the about command, which opens its own form. The debug command skips
 * user input and runs two conversions directly on fixed file paths.
 */
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using GIF2SOL;
using Autodesk.AutoCAD.ApplicationServices;

namespace GIF2SOL.GIF2SOL
{
    /// <summary>
    /// Each method is an AutoCAD command registered in the "RaldeRio" group; CommandFlags.Session
    /// runs it in the application context rather than a single document's.
    /// </summary>
    public class MyCommands
    {
        [CommandMethod("RaldeRio", "GIF2SOLdebug", "GIF2SOLdebug", CommandFlags.Session)]
        public void Gif2SolDebug()
        {
            // Converts two fixed sample files one after another: the first in COLOR mode at the
            // origin, the second in BW mode placed 200 units along X.
            string myfilename = @"c:\DVDTemp\flower.gif";
            string opstr = "COLOR";
            Point3d pos = new Point3d(0.0d, 0.0d, 0.0d);
            GifConversion.GifConvert(myfilename, opstr, pos, 1.0d, "0", false);

            string myfilename2 = @"c:\DVDTemp\chart.gif";
            string opstr2 = "BW";
            pos = new Point3d(200.0d, 0.0d, 0.0d);
            GifConversion.GifConvert(myfilename2, opstr2, pos, 1.0d, "0", false);

        }

        [CommandMethod("RaldeRio", "IMGINFILE", "IMGINFILE", CommandFlags.Session)]
        public void ImgInFile()
        {
            GifConversion.ImgFileConvert();
        }


        /// <summary>
        /// These global names are the text the ribbon buttons send, so a rename here must be
        /// matched in the ribbon's CommandParameter strings.
        /// </summary>
        [CommandMethod("RaldeRio", "IMGCONVERT", "IMGCONVERT", CommandFlags.Session)]
        public void ImgConvert()
        {
            GifConversion.ImgConvertSelection();
        }


        [CommandMethod("RaldeRio", "IMGQRCODE", "IMGQRCODE", CommandFlags.Session)]
        public void ImgQrCode()
        {
            GifConversion.QRcode();
        }


        [CommandMethod("RaldeRio", "IMGINURL", "IMGINURL", CommandFlags.Session)]
        public void ImgInUrl()
        {
            GifConversion.ImgURLConvert();
        }

        [CommandMethod("RaldeRio", "IMGPIXELMODE", "IMGPIXELMODE", CommandFlags.Session)]
        public void ImgPixelMode()
        {
            // toggle pixel mode
            GifConversion.ImgPixelMode();
        }

        [CommandMethod("RaldeRio", "IMGABOUT", "IMGABOUT", CommandFlags.Session)]
        public void ImgAbout()
        {
            // Pop-up about window
            AboutIC ab = new AboutIC();
            ab.StartPosition = FormStartPosition.CenterScreen;
            // Show is modeless, so the about window stays open while the user keeps working in
            // AutoCAD.
            ab.Show();
        }



    }
}
