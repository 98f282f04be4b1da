/*
 * When AutoCAD loads the assembly, Initialize runs GifConversion.InitMe; unloading does nothing.
 */
using Autodesk.AutoCAD.Runtime;
using GIF2SOL;

namespace GIF2SOL.GIF2SOL
{
    public class MyPlugin : IExtensionApplication
    {
        public void Initialize()
        {
            GifConversion.InitMe();
        }

        public void Terminate()
        {
        }
    }
}
