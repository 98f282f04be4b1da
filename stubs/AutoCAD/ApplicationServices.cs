// Stand-in for AutoCAD: its runtime, and one document whose prompts read standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Runtime
{
    public enum CommandFlags
    {
        Modal,
        Session
    }

    public sealed class CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags) : Attribute
    {
        public string GlobalName { get; } = globalName;
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public class Exception : System.Exception
    {
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        /// <summary>
        /// Does nothing in this stub; in AutoCAD it moves keyboard focus to the drawing window.
        /// </summary>
        public static void SetFocusToDwgView()
        {
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; } = new();
    }

    public class Document
    {
        public Database Database { get; } = new();
        public Editor Editor { get; } = new();

        /// <summary>
        /// The lock in this stub does nothing; in AutoCAD the document stays locked against other
        /// access until the lock is disposed.
        /// </summary>
        public DocumentLock LockDocument() => new();

        // Runs the text as if typed: a leading ESC is dropped, a trailing space is Enter.
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            Editor.Typed.Enqueue(command.TrimStart('\x1B').TrimEnd(' '));
        }
    }

    public sealed class DocumentLock : IDisposable
    {
        public void Dispose()
        {
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        OK,
        Cancel
    }

    public class PromptResult
    {
        public PromptStatus Status { get; internal set; }
        public string StringResult { get; internal set; }
    }

    public class PromptResult<T> : PromptResult
    {
        public T Value { get; internal set; }
    }

    public class PromptPointResult : PromptResult<Point3d>;

    public class PromptDoubleResult : PromptResult<double>;

    public class PromptSelectionResult : PromptResult<SelectionSet>;

    public class SelectionSet(ObjectId[] ids)
    {
        public ObjectId[] GetObjectIds() => ids;
    }

    public class PromptStringOptions(string message)
    {
        public string Message = message;
        public bool AllowSpaces;
    }

    public sealed class Editor
    {
        // Sent by SendStringToExecute, read before standard input.
        internal readonly Queue<string> Typed = new();

        public void WriteMessage(string message, params object[] parameter) => Console.Write(message, parameter);

        internal string ReadLine(string prompt)
        {
            Console.Write(prompt);
            return Typed.Count > 0 ? Typed.Dequeue() : Console.In.ReadLine();
        }

        // An empty line, the end of input or an answer that doesn't fit cancels.
        private T Ask<T>(string message, Func<string, T> parse) where T : PromptResult, new()
        {
            string line = ReadLine(message)?.Trim();
            try
            {
                return parse(line);
            }
            catch (Exception)
            {
                return new T { Status = PromptStatus.Cancel };
            }
        }

        private static double Number(string text) => double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);

        // An empty line is an empty string; without AllowSpaces, a space ends the answer.
        public PromptResult GetString(PromptStringOptions options) => Ask(options.Message, text => new PromptResult { StringResult = text.Split(options.AllowSpaces ? '\n' : ' ')[0] });

        public PromptResult GetKeywords(string message, params string[] globalKeywords) => Ask(message, text => new PromptResult { StringResult = globalKeywords.First(k => text != "" && k.StartsWith(text, StringComparison.OrdinalIgnoreCase)) });

        public PromptPointResult GetPoint(string message)
        {
            return Ask(message, text =>
            {
                double[] xyz = text.Split(',').Select(Number).Concat([0.0]).ToArray();
                return new PromptPointResult { Value = new Point3d(xyz[0], xyz[1], xyz[2]) };
            });
        }

        public PromptDoubleResult GetDouble(string message) => Ask(message, text => new PromptDoubleResult { Value = Number(text) });

        // ALL selects every object in the current space.
        public PromptSelectionResult GetSelection()
        {
            // Any answer other than ALL cancels in this stub, unlike AutoCAD, where objects can be
            // picked or windowed.
            return Ask("\nSelect objects: ", text => new PromptSelectionResult
            {
                Value = text.ToUpperInvariant() == "ALL" ? new(Host.ModelSpace.ToArray()) : throw new FormatException()
            });
        }
    }
}
