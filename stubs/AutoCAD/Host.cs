// Stand-in for AutoCAD: the host. It loads the plug-in as NETLOAD does and runs the commands
// typed after "Command:"; IMAGEATTACH and LIST stand for AutoCAD's own.
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Forms = System.Windows.Forms;

namespace Autodesk.AutoCAD
{
    public static class Host
    {
        public static void Main(string[] args)
        {
            Type[] types = Assembly.LoadFrom(args[0]).GetExportedTypes();
            foreach (Type type in types.Where(typeof(IExtensionApplication).IsAssignableFrom))
            {
                ((IExtensionApplication)Activator.CreateInstance(type)).Initialize();
            }
            string name;
            while ((name = Application.DocumentManager.MdiActiveDocument.Editor.ReadLine("\nCommand: ")?.Trim()) != null)
            {
                MethodInfo method = types.Append(typeof(Host)).SelectMany(type => type.GetMethods()).FirstOrDefault(m => name.Equals(
                    m.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName, StringComparison.OrdinalIgnoreCase));
                method?.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), null);
                if (method == null && name != "")
                {
                    Console.Write("Unknown command \"" + name + "\".");
                }
            }
            // A modeless window still open keeps the host running until it is closed.
            if (Forms.Application.OpenForms.Count > 0)
            {
                Forms.Application.Run(Forms.Application.OpenForms[0]);
            }
        }

        [CommandMethod("ACAD", "IMAGEATTACH", "IMAGEATTACH", CommandFlags.Modal)]
        public static void ImageAttach()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptResult file = ed.GetString(new("\nImage file: ") { AllowSpaces = true });
            PromptPointResult point = file.Status == PromptStatus.OK ? ed.GetPoint("\nInsertion point: ") : null;
            PromptDoubleResult width = point?.Status == PromptStatus.OK ? ed.GetDouble("\nWidth: ") : null;
            if (width?.Status == PromptStatus.OK)
            {
                using Bitmap bitmap = new(file.StringResult);
                Vector3d height = new(0, width.Value * bitmap.Height / bitmap.Width, 0);
                // The image goes into model space on layer 0 without rotation or scale prompts,
                // unlike AutoCAD's IMAGEATTACH, which asks these in a dialog.
                ModelSpace.AppendEntity(new RasterImage
                {
                    ImageDefId = new(new RasterImageDef { SourceFileName = file.StringResult }),
                    Orientation = new(point.Value, new(width.Value, 0, 0), height)
                });
            }
        }

        // Prints one line per entity in model space.
        [CommandMethod("ACAD", "LIST", "LIST", CommandFlags.Modal)]
        public static void List()
        {
            // No selection is asked for, unlike AutoCAD's LIST.
            foreach (Entity e in ModelSpace.Select(id => id.Target))
            {
                Console.Write("\n" + e.GetType().Name + "  Layer: " + e.Layer + "  Color: " + (e.Color?.ToString() ?? "BYLAYER") + "  " + e.ListText);
            }
        }

        internal static BlockTableRecord ModelSpace => (BlockTableRecord)Application.DocumentManager.MdiActiveDocument.Database.CurrentSpaceId.Target;
    }
}
