// Stand-in for the CAD program's Teigha.DatabaseServices: one drawing held in memory, whose
// transactions change the objects in place (a transaction ended without Commit undoes nothing).
// An object is changed only while open for write: new, or opened so in a transaction not yet ended.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Teigha.Geometry;

namespace Teigha.DatabaseServices
{
    /// <summary>
    /// Transactions here only record the objects they opened or added, so an object's write flag is
    /// the only state they change.
    /// </summary>
    public enum OpenMode { ForRead, ForWrite }

    public enum Intersect { OnBothOperands }

    public enum DxfCode { Start = 0 }

    public struct ObjectId
    {
        internal readonly DBObject Object;

        internal ObjectId(DBObject obj) { Object = obj; }

        public static ObjectId Null => new ObjectId();
    }

    public class ObjectIdCollection : List<ObjectId>
    {
        public ObjectIdCollection() { }

        public ObjectIdCollection(ObjectId[] ids) : base(ids) { }
    }

    public class DBObjectCollection : List<DBObject>
    {
    }

    public class DBObject : IDisposable
    {
        public ObjectId ObjectId => new ObjectId(this);

        public bool IsErased { get; private set; }

        public bool IsWriteEnabled { get; internal set; } = true;

        public void Erase(bool erasing) { AssertWriteEnabled(); IsErased = erasing; }

        internal void AssertWriteEnabled()
        {
            if (!IsWriteEnabled)
                throw new InvalidOperationException("eNotOpenForWrite");
        }

        public void Dispose() { }
    }

    public abstract class Entity : DBObject
    {
        internal abstract string DxfName { get; }
    }

    public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        readonly List<Entity> entities = new List<Entity>();

        public ObjectId AppendEntity(Entity entity)
        {
            // Appending an entity a second time succeeds here, whereas the CAD program throws for
            // an entity already in a database.
            AssertWriteEnabled();
            entities.Add(entity);
            return entity.ObjectId;
        }

        // Erased entities are left out.
        public IEnumerator<ObjectId> GetEnumerator() => entities.Where(e => !e.IsErased).Select(e => e.ObjectId).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ViewTableRecord : DBObject
    {
        public Point2d CenterPoint { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class Database
    {
        readonly BlockTableRecord modelSpace = new BlockTableRecord();

        public ObjectId CurrentSpaceId => modelSpace.ObjectId;

        public TransactionManager TransactionManager { get; } = new TransactionManager();
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }

    public class Transaction : IDisposable
    {
        readonly List<DBObject> opened = new List<DBObject>();

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            // Erased objects are returned here, whereas the CAD program throws unless asked to
            // open erased ones.
            if (mode == OpenMode.ForWrite)
                id.Object.IsWriteEnabled = true;
            opened.Add(id.Object);
            return id.Object;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add) => opened.Add(obj);

        public void Commit() { }

        // The objects it opened or added are closed.
        public void Dispose() => opened.ForEach(obj => obj.IsWriteEnabled = false);
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }

        public short TypeCode { get; }
        public object Value { get; }
    }

    public class HostApplicationServices
    {
        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        // The host's product key under HKEY_CURRENT_USER, set by the host at start.
        public string RegistryProductRootKey { get; set; }
    }
}
