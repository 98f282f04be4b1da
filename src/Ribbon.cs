/*
 * Builds the plug-in's ribbon: a tab and an "Image Convert" panel holding two large buttons and a
 * stack of three smaller ones, each running one of the plug-in's commands when clicked. Resource
 * bitmaps are turned into WPF images through Images. Every button follows one pattern: its
 * CommandParameter holds the command text, and an AdskCommandHandler sends that text to the active
 * drawing. An existing tab and panel are found by ID and reused, so repeated calls do not add them
 * twice.
 */
using GIF2SOL;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using System;
using System.IO;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace GIF2SOL
{
    internal static class Ribbon
    {
        public static void AddRibbon()
        {
            // Any AutoCAD runtime exception raised while building is caught and dropped, leaving
            // whatever was already added; other exception types propagate to the caller.
            try
            {
                string dir = System.IO.Path.GetDirectoryName(
                System.Reflection.Assembly.GetExecutingAssembly().Location);

                RibbonControl ribCont = ComponentManager.Ribbon;
                // Looks the tab up by ID first, so a second call, or other code using the same ID,
                // shares the tab instead of creating another one.
                RibbonTab ribTab = ribCont.FindTab("RaldeRio_TAB_ID");
                if (ribTab == null)
                {
                    ribTab = new RibbonTab();
                    ribTab.Title = "CAD Studio";
                    ribTab.Id = "RaldeRio_TAB_ID";
                    ribCont.Tabs.Add(ribTab);
                }

                // The panel and all its buttons are built only when no panel with this ID exists;
                // an existing panel is left as it is, so changes to the buttons below do not reach
                // a ribbon that already has it.
                RibbonPanel ribPanel = ribCont.FindPanel("IMGconvert_PAN_ID", false);
                if (ribPanel == null)
                {
                    var ribPanelSrc = new Autodesk.Windows.RibbonPanelSource();
                    ribPanelSrc.Title = "Image Convert";

                    ribPanel = new RibbonPanel();
                    ribPanel.Source = ribPanelSrc;
                    ribPanelSrc.Id = "IMGconvert_PAN_ID";
                    ribTab.Panels.Add(ribPanel);


                    RibbonButton button1;
                    button1 = new RibbonButton();
                    button1.Text = "Convert images";
                    button1.ShowText = true;
                    button1.ShowImage = true;
                    button1.Description = "Converts selected attached images in the drawing to pixel arrays";
                    // Each button gets a small and a large image from the project resources,
                    // converted by Images.getBitmap.
                    button1.Image = Images.getBitmap(global::GIF2SOL.My.Resources.Resources.convertS);
                    button1.LargeImage = Images.getBitmap(global::GIF2SOL.My.Resources.Resources.ConvertL);
                    button1.Orientation = Orientation.Vertical;
                    button1.Size = RibbonItemSize.Large;
                    // The leading escape character cancels any command in progress before the name
                    // is typed, and the trailing space acts as Enter so the command starts.
                    button1.CommandParameter = "\x1BIMGCONVERT ";
                    button1.CommandHandler = new AdskCommandHandler();
                    ribPanelSrc.Items.Add(button1);

                    RibbonButton button2;
                    button2 = new RibbonButton();
                    button2.Text = "Insert QR code";
                    button2.ShowText = true;
                    button2.ShowImage = true;
                    button2.Description = "Generates a QR code and inserts it as a pixel array";
                    button2.Image = Images.getBitmap(global::GIF2SOL.My.Resources.Resources.QRS);
                    button2.LargeImage = Images.getBitmap(global::GIF2SOL.My.Resources.Resources.QRL);
                    button2.Orientation = Orientation.Vertical;
                    button2.Size = RibbonItemSize.Large;
                    button2.CommandParameter = "\x1BIMGQRCODE ";
                    button2.CommandHandler = new AdskCommandHandler();
                    ribPanelSrc.Items.Add(button2);

                    // The row panel stacks the three standard buttons in rows separated by
                    // RibbonRowBreak items, and it sits after the two large buttons in the panel.
                    RibbonRowPanel rowPanel;
                    rowPanel = new RibbonRowPanel();
                    // Aligns the stack with the top of the panel.
                    rowPanel.IsTopJustified = true;

                    RibbonButton button3;
                    button3 = new RibbonButton();
                    button3.Text = "Insert image file";
                    button3.ShowText = true;
                    button3.ShowImage = true;
                    button3.Description = "Directly inserts new image file as a pixel array";
                    button3.Image = Images.getBitmap(global::GIF2SOL.My.Resources.Resources.INfileS);
                    button3.LargeImage = Images.getBitmap(global::GIF2SOL.My.Resources.Resources.INfileL);
                    button3.Orientation = Orientation.Horizontal;
                    button3.Size = RibbonItemSize.Standard;
                    button3.CommandParameter = "\x1BIMGINFILE ";
                    button3.CommandHandler = new AdskCommandHandler();
                    rowPanel.Items.Add(button3);

                    RibbonButton button6;
                    button6 = new RibbonButton();
                    button6.Text = "Toggle pixel mode (BW)";
                    button6.ShowText = true;
                    button6.ShowImage = true;
                    button6.Description = "Toggles between text- and solid-pixel modes for black-and-white images";
                    // Only the small image is set here, as for the about button; both are shown at
                    // standard size.
                    button6.Image = Images.getBitmap(global::GIF2SOL.My.Resources.Resources.pixelmS);
                    button6.Orientation = Orientation.Horizontal;
                    button6.Size = RibbonItemSize.Standard;
                    button6.CommandParameter = "\x1BIMGPIXELMODE ";
                    button6.CommandHandler = new AdskCommandHandler();

                    RibbonButton button8;
                    button8 = new RibbonButton();
                    button8.Text = "About ImgConvert";
                    button8.ShowText = true;
                    button8.ShowImage = true;
                    button8.Description = "Displays the About dialog, version and homepage link";
                    button8.Image = Images.getBitmap(global::GIF2SOL.My.Resources.Resources.ICQ);
                    button8.Orientation = Orientation.Horizontal;
                    button8.Size = RibbonItemSize.Standard;
                    button8.CommandParameter = "\x1BIMGABOUT ";
                    button8.CommandHandler = new AdskCommandHandler();

                    // The order of adds sets the rows: image file first, then pixel mode, then
                    // about.
                    rowPanel.Items.Add(new RibbonRowBreak());
                    rowPanel.Items.Add(button6);
                    rowPanel.Items.Add(new RibbonRowBreak());
                    rowPanel.Items.Add(button8);

                    ribPanelSrc.Items.Add(rowPanel);

                }
            }


            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }

        }

        public class Images
        {
            /// <summary>
            /// Turns a GDI+ resource bitmap into the WPF BitmapImage that ribbon items take: the
            /// bitmap is written as BMP into a memory stream, which becomes the image's
            /// StreamSource and is not closed here.
            /// </summary>
            public static BitmapImage getBitmap(System.Drawing.Bitmap image)
            {
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.StreamSource = ms;
                bitmap.EndInit();
                return bitmap;
            }
        }

        // and a command handler class
        public class AdskCommandHandler : ICommand
        {
            /// <summary>
            /// Always true, so every button using this handler stays enabled.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            /// <summary>
            /// Expects the clicked RibbonButton as parameter and reads the command text from it;
            /// any other parameter does nothing.
            /// </summary>
            public void Execute(object parameter)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                RibbonButton ribbonButton = parameter as RibbonButton;
                if (ribbonButton != null)
                {
                    // Sends the command text to the active document, which is activated; the
                    // command is echoed and run as if typed, which needs an open document.
                    doc.SendStringToExecute(ribbonButton.CommandParameter.ToString(), true, false, true);
                    // Moves keyboard focus from the ribbon back to the drawing window, so the
                    // started command's prompts receive typed input.
                    Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
                }
            }
        }
    }
}
