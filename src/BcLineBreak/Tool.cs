/*
 * Cuts lines, arcs, circles and polylines where they cross a picked polyline, leaving a gap of a
 * chosen width centred on each crossing. RunLineBreakUser sets which gap directions count, the
 * public WorkLineBreak asks for the gap width and stores it, and the private overload does the
 * work. It uses two transactions: the first picks the grid polyline and fence-selects the curves
 * crossing it through SelectObjectsOnCurve, and the second splits each of those curves. It then
 * drops the pieces that cover a crossing, appends the rest and erases the original.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Bricscad.ApplicationServices;
using Bricscad.Runtime;
using Bricscad.EditorInput;

using Teigha.DatabaseServices;
using Teigha.Geometry;

using AcObjectExtensions;
using BcLineBreak.ToolMain;

namespace BcLineBreak
{
    class Tool : acMain.acMain
    {
        /// <summary>
        /// Shared settings; each entry point reassigns it from Properties.Settings.Default before
        /// use, and it keeps the gap width between runs.
        /// </summary>
        internal static Properties.Settings _Settings;

        /// <summary>
        /// When _onlyVertical is false both flags end up true, so every crossing qualifies; when it
        /// is true only gaps running exactly along the Y axis do. _asArc is always passed on as
        /// false.
        /// </summary>
        public static void RunLineBreakUser(bool _onlyVertical)
        {
            _Settings = Properties.Settings.Default;
            acMain.acMain._myInit();

            bool _asArc = false;
            bool _vertical = false;
            bool _horizontal = true;
            if (_onlyVertical)
            {
                _vertical = true;
                _horizontal = false;
            }
            else
            {
                _vertical = true;
                _horizontal = true;
            }

            WorkLineBreak(_vertical, _horizontal, _asArc);
        }

        /// <summary>
        /// The last saved width is offered as the default, and the prompt refuses zero and negative
        /// input. A cancelled prompt ends the command with nothing changed.
        /// </summary>
        public static void WorkLineBreak(bool _onVertical, bool _onHorizontal, bool _asArc)
        {

            _Settings = Properties.Settings.Default;
            acMain.acMain._myInit();

            double _DefaultBreakDist = _Settings.Breite;

            PromptDoubleOptions _optBreakDist = new PromptDoubleOptions("\nBreite der Bruchstelle: ");
            _optBreakDist.DefaultValue = _DefaultBreakDist;
            _optBreakDist.AllowNegative = false;
            _optBreakDist.AllowZero = false;
            _optBreakDist.UseDefaultValue = true;

            PromptDoubleResult _resBreakDist = mInitialize._ed.GetDouble(_optBreakDist);

            if (_resBreakDist.Status != PromptStatus.OK) return;

            _DefaultBreakDist = _resBreakDist.Value;

            _Settings.Breite = _DefaultBreakDist;
            // The width is saved before any curve is cut, so it becomes the next default even if
            // nothing gets broken.
            _Settings.Save();

            WorkLineBreak(_onVertical, _onHorizontal, _asArc, _DefaultBreakDist);

        }

        /// <summary>
        /// Ids are carried from the first transaction into the second, where each crossing curve is
        /// reopened for write.
        /// </summary>
        private static void WorkLineBreak(bool _onVertical, bool _onHorizontal, bool _asArc, double _BreakDist)
        {
            ObjectIdCollection _breakCurveIds = new ObjectIdCollection();

            ObjectId _polyId = ObjectId.Null;

            using (Transaction _tr = mInitialize._db.TransactionManager.StartTransaction())
            {
                BlockTableRecord _currentSpace = mInitialize._db.dtGetCurrentSpace(_tr);

                PromptEntityResult _resPLselect = mInitialize._ed.dtEntsel("\nRaster-Linie, an der aufgebrochen werden soll, wählen: ", typeof(Polyline));

                // Returning here leaves the using block, so the transaction is disposed without a
                // commit and the drawing is unchanged.
                if (_resPLselect.Status != PromptStatus.OK) return;

                _polyId = _resPLselect.ObjectId;

                Curve _polyRaster = (Curve)_tr.GetObject(_polyId, OpenMode.ForRead);

                // The fence follows the grid line's vertices, and only the four listed entity
                // types can be selected.
                PromptSelectionResult _resCross = SelectObjectsOnCurve(_polyRaster, _tr, mInitialize._ed, "*POLYLINE,LINE,CIRCLE,ARC", null);

                _breakCurveIds = _resCross.dtToObjectIdCollection();
                if (_breakCurveIds.Count > 0)
                {
                    // The picked grid line lies on its own fence, so it is removed to stop it
                    // being cut against itself.
                    if (_breakCurveIds.Contains(_polyId))
                        _breakCurveIds.Remove(_polyId);
                }
            }

            // All edits happen in this transaction, which is committed at its end.
            using (Transaction _tr = mInitialize._db.TransactionManager.StartTransaction())
            {
                BlockTableRecord _currentSpace = mInitialize._db.dtGetCurrentSpace(_tr);

                ObjectIdCollection _Rasterkurven = new ObjectIdCollection();
                // The grid line is the only curve every other curve is checked against.
                _Rasterkurven.Add(_polyId);

                foreach (ObjectId _id in _breakCurveIds)
                {
                    List<Curve> _resultCurves = new List<Curve>();

                    // The curve is opened for write because it is erased once its kept pieces have
                    // been added.
                    Curve _curveRecord = (Curve)_tr.GetObject(_id, OpenMode.ForWrite);

                    bool _changed = false;
                    Point3dCollection _breakPositions = new Point3dCollection();
                    Dictionary<double, Point3d> _breakDistPositions = new Dictionary<double, Point3d>();

                    foreach (ObjectId _rasterId in _Rasterkurven)
                    {
                        Curve _raster = (Curve)_tr.GetObject(_rasterId, OpenMode.ForRead);

                        Point3dCollection _intersectPoints = new Point3dCollection();

                        // OnBothOperands keeps only points lying on both curves, not on their
                        // extensions.
                        _curveRecord.IntersectWith(_raster, Intersect.OnBothOperands, _intersectPoints, 0, 0);

                        Dictionary<double, Point3d> _distPos = new Dictionary<double, Point3d>();
                        List<double> _distances = new List<double>();

                        foreach (Point3d _pos in _intersectPoints)
                        {
                            _curveRecord.GetClosestPointTo(_pos, false);
                            double initialDistance = _curveRecord.GetDistAtPoint(_pos);
                            // Distances along the curve are used as keys, so a point reported twice,
                            // as at a vertex, is counted once.
                            if (_distPos.ContainsKey(initialDistance)) continue;
                            _distances.Add(initialDistance);
                            _distPos.Add(initialDistance, _pos);
                        }
                        _distances.Sort();

                        Dictionary<double, Point3d> _sortedDistPos = new Dictionary<double, Point3d>();
                        // Entries go into _sortedDistPos in ascending distance along the curve.
                        foreach (double dist in _distances)
                        {
                            _sortedDistPos.Add(dist, _distPos[dist]);
                        }

                        foreach (KeyValuePair<double, Point3d> kvp in _sortedDistPos)
                        {
                            // Worked example: a crossing 100 along the curve with a width of 10
                            // gives a gap from 95 to 105.
                            double _gapEndDist = kvp.Key + _BreakDist / 2;
                            double _gapStartDist = kvp.Key - _BreakDist / 2;

                            if (_gapEndDist < _curveRecord.GetDistanceAtParameter(_curveRecord.EndParam) && _gapStartDist > 0)
                            {
                                Point3d _gapStart = _curveRecord.GetPointAtDist(_gapStartDist);
                                Point3d _gapEnd = _curveRecord.GetPointAtDist(_gapEndDist);

                                // This is the unit direction of the chord across the gap. The
                                // tests below compare it exactly with the axes, so a gap only
                                // slightly off an axis fails them.
                                Vector3d _gapDirection = _gapStart.GetVectorTo(_gapEnd).GetNormal();
                                // When both flags are set, the crossing is taken whatever its
                                // direction.
                                if (_onVertical == true)
                                {
                                    if (_onHorizontal == true)
                                    {
                                        // Keying by distance lets each crossing add its two gap
                                        // points only once, even when several tests below also
                                        // match.
                                        if (!_breakDistPositions.ContainsKey(kvp.Key))
                                        {
                                            _breakDistPositions.Add(kvp.Key, kvp.Value);
                                            _breakPositions.Add(_gapStart);
                                            _breakPositions.Add(_gapEnd);
                                        }
                                    }
                                }
                                // With only the vertical flag set, the gap must run along +Y or
                                // -Y.
                                if (_onVertical == true)
                                {
                                    if (_gapDirection == Vector3d.YAxis || _gapDirection == Vector3d.YAxis.Negate())
                                    {
                                        if (!_breakDistPositions.ContainsKey(kvp.Key))
                                        {
                                            _breakDistPositions.Add(kvp.Key, kvp.Value);
                                            _breakPositions.Add(_gapStart);
                                            _breakPositions.Add(_gapEnd);
                                        }
                                    }
                                }
                                // With only the horizontal flag set, the gap must run along +X or
                                // -X.
                                if (_onHorizontal == true)
                                {
                                    if (_gapDirection == Vector3d.XAxis || _gapDirection == Vector3d.XAxis.Negate())
                                    {
                                        if (!_breakDistPositions.ContainsKey(kvp.Key))
                                        {
                                            _breakDistPositions.Add(kvp.Key, kvp.Value);
                                            _breakPositions.Add(_gapStart);
                                            _breakPositions.Add(_gapEnd);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // A curve with no qualifying crossing is left as it is.
                    if (_breakPositions.Count > 0)
                    {
                        // Each gap's start and end point are both split points, so every gap
                        // becomes a piece of its own.
                        DBObjectCollection _splitCurves = _curveRecord.GetSplitCurves(_breakPositions);

                        foreach (DBObject _dbCurveRec in _splitCurves)
                        {
                            Curve _curve = (Curve)_dbCurveRec;

                            bool _removeCurve = false;
                            // A piece passing within 5e-05 of any crossing point is a gap piece
                            // and is dropped. With a crossing at 100 and a width of 10, the pieces
                            // are 0–95, 95–105 and 105–end, and only 95–105 holds the crossing.
                            foreach (KeyValuePair<double, Point3d> kvp in _breakDistPositions)
                            {
                                Point3d _closestPt = _curve.GetClosestPointTo(kvp.Value, false);

                                if (_closestPt.dtIsEqualTo(kvp.Value, 5e-05))
                                {
                                    _removeCurve = true;
                                    break;
                                }
                            }
                            if (_removeCurve)
                            {
                                // Dropped pieces were never added to the database, so they are
                                // disposed of here.
                                _dbCurveRec.Dispose();
                            }
                            else
                            {
                                _changed = true;
                                // Kept pieces become new entities in the current space within this
                                // transaction.
                                _currentSpace.dtAppendEntity(_tr, _curve);
                                _resultCurves.Add(_curve);
                            }
                        }
                    }
                    // The original curve is erased only when at least one piece replaced it.
                    if (_changed)
                    {
                        _curveRecord.Erase(true);
                    }

                    foreach (Curve _cur in _resultCurves)
                    {
                        // Only Polyline pieces take a vertex; pieces of lines, circles and arcs stay
                        // as they are.
                        if (!(_cur is Polyline)) continue;
                        Point3d _StartPoint = _cur.StartPoint;
                        // The second derivative at the start of the piece is used as the direction
                        // for the new vertex.
                        Vector3d _normVector = _cur.GetSecondDerivative(0);
                        // A piece that starts straight has no bend to set a vertex along.
                        if (_normVector.IsZeroLength()) continue;
                        // The new point lies one gap width from the piece's start along that
                        // direction.
                        Point3d _newP = _StartPoint + _normVector.GetNormal().MultiplyBy(_BreakDist);
                        Polyline _poly = (Polyline)_cur;
                        // Inserting at index 0 makes the new point the first vertex, joined to the
                        // old start by a straight segment (bulge 0).
                        _poly.AddVertexAt(0, _newP.dtToPoint2d(), 0, 0, 0);

                    }
                }
                _tr.Commit();
            }
        }

        /// <summary>
        /// Builds a fence from the curve's points at each whole parameter, zooms to their bounding
        /// box so the whole fence is in view, then fence-selects the entities whose DXF type
        /// matches. On a polyline, whole parameters are its vertices, so the fence runs straight
        /// between them.
        /// </summary>
        private static PromptSelectionResult SelectObjectsOnCurve(Curve _curve, Transaction _tr, Editor _ed, string _DXFObjectTypName, TypedValue[] _AddFilter)
        {
            //Windowbereich 

            double _xMin = double.MaxValue;
            // Minimums start at MaxValue and maximums at MinValue, so the first point added sets
            // all four bounds.
            double _xMax = double.MinValue;
            double _yMin = double.MaxValue;
            double _yMax = double.MinValue;

            Point3dCollection _fencePoints = new Point3dCollection();

            double _startPara = _curve.StartParam;
            double _endPara = _curve.EndParam;

            // Parameters are truncated to whole numbers; for example, an open polyline with 3
            // vertices, parameters 0 to 2, gives 3 fence points.
            for (int _param = (int)_startPara; _param <= (int)_endPara; _param++)
            {
                Point3d _point = _curve.GetPointAtParameter(_param);

                if (_fencePoints.Count > 0)
                {
                    Point3d _lastPoint = _fencePoints[_fencePoints.Count - 1];
                    // A point within 5e-05 of the previous fence point is skipped and does not
                    // change the bounds.
                    if(!_point.dtIsEqualTo(_lastPoint, 5e-05)) 
                    {
                        _fencePoints.Add(_point);

                        if (_xMin > _point.X)
                            _xMin = _point.X;

                        if (_xMax < _point.X)
                            _xMax = _point.X;

                        if (_yMin > _point.Y)
                            _yMin = _point.Y;

                        if (_yMax < _point.Y)
                            _yMax = _point.Y;
                    }
                }
                else
                {
                    _fencePoints.Add(_point);

                    if (_xMin > _point.X)
                        _xMin = _point.X;

                    if (_xMax < _point.X)
                        _xMax = _point.X;

                    if (_yMin > _point.Y)
                        _yMin = _point.Y;

                    if (_yMax < _point.Y)
                        _yMax = _point.Y;
                }
            }

            // The zoom window is built from the XY bounds only, at Z = 0.
            _ed.dtZoomWindows(new Point3d(_xMin, _yMin, 0), new Point3d(_xMax, _yMax, 0));


            // The first entry is always the type test on DxfCode.Start.
            TypedValue[] _filterValues = new TypedValue[1];

            if (_AddFilter != null)
            {
                _filterValues = new TypedValue[_AddFilter.Length + 1];
                _filterValues[0] = new TypedValue((int)DxfCode.Start, _DXFObjectTypName);

                foreach (TypedValue _filterValue in _AddFilter)
                {
                    _filterValues[_filterValues.Length] = _filterValue;
                }
                
            }
            else
            {
                // The one call in this code passes null, so the filter holds only the type test.
                _filterValues[0] = new TypedValue((int)DxfCode.Start, _DXFObjectTypName);
            }

            SelectionFilter _selectionFilter = new SelectionFilter(_filterValues);

            // A status other than OK becomes an empty id collection in the caller.
            return _ed.SelectFence(_fencePoints, _selectionFilter);
        }
    }
}
