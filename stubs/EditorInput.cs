// Stand-in for the CAD program's Bricscad.EditorInput: the editor writes its prompts to standard
// output and reads the user's answers from standard input, one line each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace Bricscad.EditorInput
{
    public enum PromptStatus { OK, Cancel, Error }

    public class PromptDoubleOptions
    {
        public PromptDoubleOptions(string message) { Message = message; }

        public string Message { get; }
        public double DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        public bool AllowZero { get; set; } = true;
        public bool AllowNegative { get; set; } = true;
    }

    public class PromptEntityOptions
    {
        internal string RejectMessage;
        internal readonly List<Predicate<Type>> AllowedClasses = new List<Predicate<Type>>();

        public PromptEntityOptions(string message) { Message = message; }

        public string Message { get; }

        /// <summary>
        /// Order is not checked here; the host requires SetRejectMessage before AddAllowedClass and
        /// throws otherwise.
        /// </summary>
        public void SetRejectMessage(string message) { RejectMessage = message; }

        public void AddAllowedClass(Type type, bool exactMatch) => AllowedClasses.Add(t => exactMatch ? t == type : type.IsAssignableFrom(t));
    }

    public class PromptDoubleResult
    {
        internal PromptDoubleResult(PromptStatus status, double value) { Status = status; Value = value; }

        public PromptStatus Status { get; }
        public double Value { get; }
    }

    public class PromptEntityResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId objectId) { Status = status; ObjectId = objectId; }

        public PromptStatus Status { get; }
        public ObjectId ObjectId { get; }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }

        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class SelectionSet
    {
        readonly ObjectId[] ids;

        internal SelectionSet(ObjectId[] ids) { this.ids = ids; }

        public ObjectId[] GetObjectIds() => ids;
    }

    public class SelectionFilter
    {
        internal readonly TypedValue[] Values;

        public SelectionFilter(TypedValue[] values) { Values = values; }
    }

    public class Editor
    {
        // How far from a picked point an entity may lie, in drawing units.
        const double PickDistance = 1;

        readonly Database database;
        ViewTableRecord view = new ViewTableRecord();

        internal Editor(Database database) { this.database = database; }

        public ViewTableRecord GetCurrentView() => view;

        /// <summary>
        /// The view is only stored; setting it changes nothing else, whereas the host redisplays
        /// the drawing.
        /// </summary>
        public void SetCurrentView(ViewTableRecord value) { view = value; }

        static string Ask(string prompt)
        {
            Console.Write(prompt);
            return Console.ReadLine();
        }

        IEnumerable<Curve> CurrentSpace() => ((BlockTableRecord)database.CurrentSpaceId.Object).Select(id => id.Object).OfType<Curve>();

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            string prompt = options.Message;
            if (options.UseDefaultValue)
                prompt = prompt.TrimEnd(' ', ':') + " <" + options.DefaultValue.ToString(CultureInfo.InvariantCulture) + ">: ";
            while (true)
            {
                string answer = Ask(prompt);
                double value;
                if (answer == null)
                    return new PromptDoubleResult(PromptStatus.Cancel, 0);
                if (answer.Trim() == "" && options.UseDefaultValue)
                    return new PromptDoubleResult(PromptStatus.OK, options.DefaultValue);
                if (!double.TryParse(answer, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    Console.WriteLine("\nRequires a number.");
                else if (value == 0 && !options.AllowZero)
                    Console.WriteLine("\nValue must not be zero.");
                else if (value < 0 && !options.AllowNegative)
                    Console.WriteLine("\nValue must be positive.");
                else
                    return new PromptDoubleResult(PromptStatus.OK, value);
            }
        }

        // The answer "x,y" picks the entity nearest to that point.
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Message);
                if (answer == null)
                    return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null);
                string[] xy = answer.Split(',');
                double x, y;
                if (xy.Length != 2 || !double.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    || !double.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    Console.WriteLine("\nRequires a point x,y.");
                    continue;
                }
                Point3d point = new Point3d(x, y, 0);
                // The pick radius is a fixed drawing distance whatever the view, unlike the host's
                // pickbox, which is sized on screen.
                Curve picked = CurrentSpace().Select(c => new { c, dist = c.GetClosestPointTo(point, false).DistanceTo(point) })
                    .Where(p => p.dist <= PickDistance).OrderBy(p => p.dist).Select(p => p.c).FirstOrDefault();
                if (picked == null)
                {
                    Console.WriteLine("\nNothing selected.");
                    return new PromptEntityResult(PromptStatus.Error, ObjectId.Null);
                }
                if (options.AllowedClasses.Count == 0 || options.AllowedClasses.Any(allowed => allowed(picked.GetType())))
                    return new PromptEntityResult(PromptStatus.OK, picked.ObjectId);
                Console.Write(options.RejectMessage);
            }
        }

        // Selects the curves that cross the fence and whose DXF name matches a DxfCode.Start entry of the
        // filter: comma-separated names, '*' standing for any text.
        public PromptSelectionResult SelectFence(Point3dCollection fence, SelectionFilter filter)
        {
            Polyline fenceLine = new Polyline();
            foreach (Point3d point in fence)
                fenceLine.AddVertexAt(fenceLine.NumberOfVertices, new Point2d(point.X, point.Y), 0, 0, 0);
            ObjectId[] ids = CurrentSpace().Where(c => Matches(c, filter) && Crosses(c, fenceLine)).Select(c => c.ObjectId).ToArray();
            return new PromptSelectionResult(ids.Length > 0 ? PromptStatus.OK : PromptStatus.Error, new SelectionSet(ids));
        }

        /// <summary>
        /// Filter entries with codes other than DxfCode.Start are ignored here; the host applies
        /// them as well, such as layer or color.
        /// </summary>
        static bool Matches(Entity entity, SelectionFilter filter) => filter.Values.Where(v => v.TypeCode == (short)DxfCode.Start)
            .All(v => ((string)v.Value).Split(',').Any(name => Regex.IsMatch(entity.DxfName, "^" + Regex.Escape(name.Trim()).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase)));

        static bool Crosses(Curve curve, Polyline fenceLine)
        {
            Point3dCollection crossings = new Point3dCollection();
            curve.IntersectWith(fenceLine, Intersect.OnBothOperands, crossings, 0, 0);
            return crossings.Count > 0;
        }
    }
}
