using System;
using System.Windows.Forms;

using Bricscad.EditorInput;

using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace AcObjectExtensions
{
    /// <summary>
    /// Symbol table names used as keys when looking up drawing tables.
    /// </summary>
    public struct AcTableNames
    {
        public const string Layer = "LAYER";
        public const string Block = "BLOCK";
        public const string Style = "STYLE";
        public const string LTyp = "LTYP";
        public const string Appid = "APPID";
        public const string DimStyle = "DIMSTYLE";
        public const string ViewPort = "VIEWPORT";
        public const string View = "VIEW";
        public const string Ucs = "UCS";
    }

    /// <summary>
    /// Group codes used when reading or writing Lisp-style data in XRecords; the short base type
    /// matches the group code type.
    /// </summary>
    public enum LispDataTypeXRecord : short
    {
        T_atom = 5021,
        Nil = 5019,
        ListBegin = 5016,
        ListEnd = 5017,
        DottedPair = 5018,
        Int16 = 5003,
        Text = 1000,
        Double = 1040,
        Int32 = 1071,
        ObjetcId = 1005,
        Point2D = 1010,
        Point3D = 1011,
        LayerName = 1003,
        String = 1
    }

    /// <summary>
    /// Extension methods for the drawing, the editor and the geometry types.
    /// </summary>
    public static class AcObjectsUtils
    {
        /// <summary>
        /// The current space of the drawing, opened for write.
        /// </summary>
        public static BlockTableRecord dtGetCurrentSpace(this Database _db, Transaction _tr)
        {
            return (BlockTableRecord)_tr.GetObject(_db.CurrentSpaceId, OpenMode.ForWrite);
        }

        /// <summary>
        /// Lets the user pick one entity of the given type.
        /// </summary>
        public static PromptEntityResult dtEntsel(this Editor _ed, string _message, Type _type)
        {
            PromptEntityOptions _opt = new PromptEntityOptions(_message);
            _opt.SetRejectMessage("\n" + _type.Name + " wählen.");
            _opt.AddAllowedClass(_type, true);
            return _ed.GetEntity(_opt);
        }

        /// <summary>
        /// The selected objects; empty when nothing was selected.
        /// </summary>
        public static ObjectIdCollection dtToObjectIdCollection(this PromptSelectionResult _res)
        {
            if (_res.Status != PromptStatus.OK)
                return new ObjectIdCollection();
            return new ObjectIdCollection(_res.Value.GetObjectIds());
        }

        public static bool dtIsEqualTo(this Point3d _p1, Point3d _p2, double _tolerance)
        {
            return _p1.DistanceTo(_p2) <= _tolerance;
        }

        public static Point2d dtToPoint2d(this Point3d _p)
        {
            return new Point2d(_p.X, _p.Y);
        }

        /// <summary>
        /// Appends the entity to the block and adds it to the transaction.
        /// </summary>
        public static ObjectId dtAppendEntity(this BlockTableRecord _btr, Transaction _tr, Entity _ent)
        {
            ObjectId _id = _btr.AppendEntity(_ent);
            _tr.AddNewlyCreatedDBObject(_ent, true);
            return _id;
        }

        /// <summary>
        /// Sets the current view to the window between the two points.
        /// </summary>
        public static void dtZoomWindows(this Editor _ed, Point3d _min, Point3d _max)
        {
            ViewTableRecord _view = _ed.GetCurrentView();
            _view.CenterPoint = new Point2d((_min.X + _max.X) / 2, (_min.Y + _max.Y) / 2);
            _view.Width = _max.X - _min.X;
            _view.Height = _max.Y - _min.Y;
            _ed.SetCurrentView(_view);
        }
    }
}
