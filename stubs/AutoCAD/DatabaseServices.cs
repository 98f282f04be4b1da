// Stand-in for AutoCAD: one drawing in memory, changed in place: nothing is saved or undone.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public struct ObjectId(DBObject target)
    {
        internal DBObject Target { get; } = target;
    }

    public sealed class Database
    {
        private readonly BlockTableRecord modelSpace = new();

        public ObjectId CurrentSpaceId => new(modelSpace);
        public TransactionManager TransactionManager { get; } = new();
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new();
    }

    public class Transaction : IDisposable
    {
        /// <summary>
        /// The open mode is ignored in this stub; AutoCAD opens the object for read or write within
        /// the transaction.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.Target;

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
        }

        /// <summary>
        /// Commit and Dispose do nothing in this stub, so changes stay even without a commit,
        /// whereas AutoCAD aborts a transaction disposed uncommitted.
        /// </summary>
        public void Commit()
        {
        }

        public void Dispose()
        {
        }
    }

    public class DBObject
    {
    }

    public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> ids = new();

        public ObjectId AppendEntity(Entity entity)
        {
            ids.Add(new ObjectId(entity));
            return ids[ids.Count - 1];
        }

        public IEnumerator<ObjectId> GetEnumerator() => ids.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Entity : DBObject
    {
        public string Layer = "0";
        public Color Color;

        // What LIST prints.
        internal virtual string ListText => "";
    }

    public class Solid(Point3d pointer1, Point3d pointer2, Point3d pointer3, Point3d pointer4) : Entity
    {
        private readonly Point3d[] points = { pointer1, pointer2, pointer3, pointer4 };

        public Point3d GetPointAt(short index) => points[index];

        internal override string ListText => string.Join(" ", points);
    }

    public class DBText : Entity
    {
        public Point3d Position;
        public double Height;
        public string TextString;

        internal override string ListText => Position + " " + TextString;
    }

    public class RasterImageDef : DBObject
    {
        public string SourceFileName;
    }

    public class RasterImage : Entity
    {
        public ObjectId ImageDefId;
        public CoordinateSystem3d Orientation;

        internal override string ListText => Orientation.Origin + " Size: " + Orientation.Xaxis.Length + "x" + Orientation.Yaxis.Length;
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public struct Vector3d(double x, double y, double z)
    {
        public double X { get; } = x;
        public double Y { get; } = y;
        public double Z { get; } = z;
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
    }

    public struct Point3d(double x, double y, double z)
    {
        public double X { get; } = x;
        public double Y { get; } = y;
        public double Z { get; } = z;

        public static Point3d operator +(Point3d p, Vector3d v) => new(p.X + v.X, p.Y + v.Y, p.Z + v.Z);

        public override string ToString() => FormattableString.Invariant($"({X},{Y},{Z})");
    }

    public struct CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis)
    {
        public Point3d Origin { get; } = origin;
        public Vector3d Xaxis { get; } = xAxis;
        public Vector3d Yaxis { get; } = yAxis;
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public sealed class Color
    {
        public byte Red { get; private set; }
        public byte Green { get; private set; }
        public byte Blue { get; private set; }

        public static Color FromRgb(byte red, byte green, byte blue) => new() { Red = red, Green = green, Blue = blue };

        public override string ToString() => Red + "," + Green + "," + Blue;
    }
}
