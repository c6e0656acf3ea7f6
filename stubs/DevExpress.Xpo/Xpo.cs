// Stand-in for DevExpress XPO (commercial ORM, not served): sessions that keep persistent objects
// in a real SQL database through the data layer, with one object per row in a session.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AssociationAttribute : Attribute
    {
        public AssociationAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>Column length of a string property; -1 means unlimited.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SizeAttribute : Attribute
    {
        public SizeAttribute(int size) { Size = size; }
        public int Size { get; private set; }
    }

    /// <summary>Marks a property as indexed, alone or together with further properties.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IndexedAttribute : Attribute
    {
        public IndexedAttribute(params string[] additionalFields) { AdditionalFields = additionalFields; }
        public string[] AdditionalFields { get; private set; }
        public string Name { get; set; }
    }

    public interface IXPObject
    {
        Session Session { get; }
    }

    public interface IDataLayer : IDisposable
    {
        XPDictionary Dictionary { get; }
        IDataStore DataStore { get; }
        ModificationResult ModifyData(params ModificationStatement[] dmlStatements);
    }

    /// <summary>Serializes every call on the data store; creates the tables when the store may.</summary>
    public class ThreadSafeDataLayer : IDataLayer
    {
        public ThreadSafeDataLayer(XPDictionary dictionary, IDataStore provider)
        {
            Dictionary = dictionary;
            DataStore = provider;
            Run(store => { store.UpdateSchema(dictionary.Classes.ToArray()); return 0; });
        }

        public XPDictionary Dictionary { get; private set; }
        public IDataStore DataStore { get; private set; }

        public ModificationResult ModifyData(params ModificationStatement[] dmlStatements)
        {
            lock (DataStore)
            {
                return DataStore.ModifyData(dmlStatements);
            }
        }

        internal T Run<T>(Func<ConnectionProviderSql, T> call)
        {
            lock (DataStore)
            {
                return call((ConnectionProviderSql)DataStore);
            }
        }

        public void Dispose()
        {
            ((IDisposable)DataStore).Dispose();
        }
    }

    public static class XpoDefault
    {
        /// <summary>XpoProvider names the database system; the rest is that system's connection string.</summary>
        public static IDataStore GetConnectionProvider(string connectionString, AutoCreateOption autoCreateOption)
        {
            System.Data.Common.DbConnectionStringBuilder builder = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString };
            object provider;
            if (!builder.TryGetValue("XpoProvider", out provider))
                throw new ArgumentException("The connection string names no XpoProvider");
            builder.Remove("XpoProvider");
            // Only the sqlite and mysql XpoProvider names give a data store in this stub, and any
            // other throws NotSupportedException; XPO's own GetConnectionProvider also serves many
            // more database systems, such as MSSqlServer.
            switch (Convert.ToString(provider).ToLower())
            {
                case "sqlite":
                    return new SQLiteConnectionProvider(builder.ConnectionString, autoCreateOption);
                case "mysql":
                    return new MySqlConnectionProvider(builder.ConnectionString, autoCreateOption);
                default:
                    throw new NotSupportedException("No data store for XpoProvider " + provider);
            }
        }
    }

    public class Session : IDisposable
    {
        private readonly Dictionary<Type, Dictionary<int, XPObject>> _loaded = new Dictionary<Type, Dictionary<int, XPObject>>();

        public Session(IDataLayer layer)
        {
            DataLayer = layer;
        }

        public IDataLayer DataLayer { get; private set; }

        /// <summary>Raised for each deleted object, so that the collections holding it drop it.</summary>
        internal event Action<XPObject> ObjectDeleted;

        public XPDictionary Dictionary
        {
            get { return DataLayer.Dictionary; }
        }

        public XPClassInfo GetClassInfo(Type classType)
        {
            return Dictionary.GetClassInfo(classType);
        }

        public T FindObject<T>(CriteriaOperator criteria) where T : XPObject
        {
            return (T)Load(typeof(T), criteria, true).FirstOrDefault();
        }

        /// <summary>Evaluates an aggregate such as Count() over the objects the criteria selects.</summary>
        public object Evaluate<T>(CriteriaOperator expression, CriteriaOperator criteria)
        {
            XPClassInfo info = Prepared(typeof(T));
            List<object> parameters = new List<object>();
            Func<string, string> quote = Quote;
            string sql = "SELECT " + expression.ToSql(info, quote, parameters) + " FROM " + quote(info.TableName) + Where(info, criteria, quote, parameters);
            object value = Store(s => s.SelectData(sql, parameters.ToArray())).ResultSet[0].Rows[0].Values[0];
            return value is long ? (object)Convert.ToInt32(value) : value;
        }

        public SelectedData ExecuteQuery(string sql)
        {
            return Store(s => s.SelectData(sql));
        }

        /// <summary>Saves the object now; a UnitOfWork keeps it until CommitChanges.</summary>
        public virtual void Save(object theObject)
        {
            SaveNow((XPObject)theObject);
        }

        public virtual void Delete(object theObject)
        {
            DeleteNow((XPObject)theObject);
        }

        public virtual void Dispose()
        {
        }

        protected void SaveNow(XPObject obj)
        {
            if (obj.IsDeleted)
                return;
            obj.CallOnSaving();
            XPClassInfo info = Prepared(obj.GetType());
            foreach (PropertyInfo member in info.Members.Where(m => typeof(XPObject).IsAssignableFrom(m.PropertyType)))
            {
                XPObject referenced = (XPObject)member.GetValue(obj, null);
                if (referenced != null && referenced.Oid < 0)
                    SaveNow(referenced);
            }
            object[] values = info.Members.Select(m => ToDbValue(m.GetValue(obj, null))).ToArray();
            if (obj.Oid < 0)
            {
                obj.Oid = Store(s => s.Insert(info, values));
                Remember(obj);
            }
            else
            {
                Store(s => { s.Update(info, obj.Oid, values); return 0; });
            }
        }

        protected void DeleteNow(XPObject obj)
        {
            if (obj.Oid >= 0)
            {
                XPClassInfo info = GetClassInfo(obj.GetType());
                // This stub removes the row at once; XPO's XPObject uses deferred deletion by
                // default, marking the row through its GCRecord column rather than deleting it.
                Store(s => s.Execute("DELETE FROM " + s.QuoteName(info.TableName) + " WHERE " + s.QuoteName(XPClassInfo.KeyColumn) + " = @p0", obj.Oid));
                _loaded[obj.GetType()].Remove(obj.Oid);
            }
            obj.IsDeleted = true;
            ObjectDeleted?.Invoke(obj);
        }

        internal List<XPObject> Load(Type type, CriteriaOperator criteria, bool firstOnly)
        {
            XPClassInfo info = Prepared(type);
            List<object> parameters = new List<object>();
            Func<string, string> quote = Quote;
            string sql = "SELECT " + quote(XPClassInfo.KeyColumn) + string.Concat(info.Members.Select(m => ", " + quote(m.Name)))
                + " FROM " + quote(info.TableName) + Where(info, criteria, quote, parameters) + " ORDER BY " + quote(XPClassInfo.KeyColumn) + (firstOnly ? " LIMIT 1" : string.Empty);
            SelectedData data = Store(s => s.SelectData(sql, parameters.ToArray()));
            return data.ResultSet[0].Rows.Select(row => Materialize(info, row.Values)).ToList();
        }

        /// <summary>A reference compares by its Oid, an enum by its number.</summary>
        internal static object ToDbValue(object value)
        {
            if (value == null)
                return DBNull.Value;
            if (value is XPObject)
                return ((XPObject)value).Oid;
            if (value is Enum)
                return Convert.ToInt32(value);
            if (value is Guid)
                return value.ToString();
            return value;
        }

        private XPObject GetObjectByKey(Type type, int oid)
        {
            return Loaded(type, oid) ?? Load(type, CriteriaOperator.Parse("Oid = ?", oid), true).FirstOrDefault();
        }

        /// <summary>The object of this row already in the session, or null.</summary>
        private XPObject Loaded(Type type, int oid)
        {
            Dictionary<int, XPObject> objects;
            XPObject obj;
            return _loaded.TryGetValue(type, out objects) && objects.TryGetValue(oid, out obj) ? obj : null;
        }

        private Func<string, string> Quote
        {
            get { return ((ConnectionProviderSql)DataLayer.DataStore).QuoteName; }
        }

        private XPObject Materialize(XPClassInfo info, object[] row)
        {
            int oid = Convert.ToInt32(row[0]);
            XPObject obj = Loaded(info.ClassType, oid);
            if (obj != null)
                return obj;
            obj = (XPObject)Activator.CreateInstance(info.ClassType, this);
            obj.Oid = oid;
            Remember(obj);
            for (int i = 0; i < info.Members.Count; i++)
                info.Members[i].SetValue(obj, FromDbValue(info.Members[i].PropertyType, row[i + 1]), null);
            return obj;
        }

        private object FromDbValue(Type type, object value)
        {
            if (value == null || value is DBNull)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (typeof(XPObject).IsAssignableFrom(target))
                return GetObjectByKey(target, Convert.ToInt32(value));
            if (target.IsEnum)
                return Enum.ToObject(target, Convert.ToInt32(value));
            if (target == typeof(Guid))
                return value is Guid ? value : new Guid(Convert.ToString(value));
            return Convert.ChangeType(value, target);
        }

        private void Remember(XPObject obj)
        {
            Dictionary<int, XPObject> objects;
            if (!_loaded.TryGetValue(obj.GetType(), out objects))
                _loaded[obj.GetType()] = objects = new Dictionary<int, XPObject>();
            objects[obj.Oid] = obj;
        }

        private static string Where(XPClassInfo info, CriteriaOperator criteria, Func<string, string> quote, List<object> parameters)
        {
            return ReferenceEquals(criteria, null) ? string.Empty : " WHERE " + criteria.ToSql(info, quote, parameters);
        }

        /// <summary>The class's metadata, its table made first where it is missing.</summary>
        private XPClassInfo Prepared(Type type)
        {
            XPClassInfo info = GetClassInfo(type);
            Store(s => { s.UpdateSchema(new[] { info }); return 0; });
            return info;
        }

        private T Store<T>(Func<ConnectionProviderSql, T> call)
        {
            return ((ThreadSafeDataLayer)DataLayer).Run(call);
        }
    }

    /// <summary>Keeps saved and deleted objects until CommitChanges writes them.</summary>
    public class UnitOfWork : Session
    {
        private readonly List<KeyValuePair<XPObject, bool>> _pending = new List<KeyValuePair<XPObject, bool>>();

        /// <summary>
        /// The disposeOnDisconnect objects are ignored in this stub; XPO's UnitOfWork disposes of
        /// them when its connection is closed.
        /// </summary>
        public UnitOfWork(IDataLayer layer, params IDisposable[] disposeOnDisconnect)
            : base(layer)
        {
        }

        public override void Save(object theObject)
        {
            _pending.Add(new KeyValuePair<XPObject, bool>((XPObject)theObject, false));
        }

        public override void Delete(object theObject)
        {
            _pending.Add(new KeyValuePair<XPObject, bool>((XPObject)theObject, true));
        }

        public void CommitChanges()
        {
            foreach (KeyValuePair<XPObject, bool> change in _pending)
            {
                if (change.Value)
                    DeleteNow(change.Key);
                else
                    SaveNow(change.Key);
            }
            _pending.Clear();
        }
    }

    public abstract class XPObject : IXPObject, INotifyPropertyChanged
    {
        protected XPObject(Session session)
        {
            Session = session;
            Oid = -1;
        }

        public Session Session { get; private set; }

        /// <summary>The row's key; -1 until the object is first saved.</summary>
        public int Oid { get; internal set; }

        internal bool IsDeleted { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Save()
        {
            Session.Save(this);
        }

        public void Delete()
        {
            Session.Delete(this);
        }

        protected virtual void OnSaving()
        {
        }

        internal void CallOnSaving()
        {
            OnSaving();
        }

        protected bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(propertyValueHolder, newValue))
                return false;
            propertyValueHolder = newValue;
            RaisePropertyChangedEvent(propertyName);
            return true;
        }

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>The objects whose property of the same association refers to this object.</summary>
        protected XPCollection<T> GetCollection<T>(string propertyName) where T : XPObject
        {
            string association = GetType().GetProperty(propertyName).GetCustomAttribute<AssociationAttribute>().Name;
            PropertyInfo back = typeof(T).GetProperties().First(p => p.PropertyType.IsAssignableFrom(GetType())
                && p.GetCustomAttribute<AssociationAttribute>() != null && p.GetCustomAttribute<AssociationAttribute>().Name == association);
            return new XPCollection<T>(Session, CriteriaOperator.Parse(back.Name + " = ?", this));
        }
    }

    /// <summary>The objects of one class that the criteria selects, read when the collection is made.</summary>
    public class XPCollection<T> : IEnumerable<T> where T : XPObject
    {
        private readonly List<T> _objects;

        public XPCollection(Session session)
            : this(session, null)
        {
        }

        public XPCollection(Session session, CriteriaOperator criteria)
        {
            // This stub reads all matching rows when the collection is constructed; XPO's
            // XPCollection loads its objects on demand, when they are first accessed.
            _objects = session.Load(typeof(T), criteria, false).Cast<T>().ToList();
            session.ObjectDeleted += deleted => _objects.Remove(deleted as T);
        }

        public void Add(T obj)
        {
            if (!_objects.Contains(obj))
                _objects.Add(obj);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
