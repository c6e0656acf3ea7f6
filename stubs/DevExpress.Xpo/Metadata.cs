// Stand-in for DevExpress XPO (commercial ORM, not served): class metadata read by reflection from
// the persistent classes, one table per class named after it, one column per persistent property.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DevExpress.Xpo.Metadata
{
    public class XPClassInfo
    {
        internal XPClassInfo(Type classType)
        {
            ClassType = classType;
            TableName = classType.Name;
            // Persistent: public read/write properties of the persistent classes; Oid is the key.
            Members = classType.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.CanRead && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0
                    && p.DeclaringType != typeof(XPObject) && typeof(XPObject).IsAssignableFrom(p.DeclaringType))
                .ToList();
        }

        public Type ClassType { get; private set; }
        public string TableName { get; private set; }
        internal List<PropertyInfo> Members { get; private set; }

        internal const string KeyColumn = "OID";

        /// <summary>The column of a property name used in criteria; Oid is the key column.</summary>
        internal string GetColumn(string propertyName)
        {
            if (string.Equals(propertyName, "Oid", StringComparison.OrdinalIgnoreCase))
                return KeyColumn;
            PropertyInfo member = Members.FirstOrDefault(m => string.Equals(m.Name, propertyName, StringComparison.OrdinalIgnoreCase));
            if (member == null)
                throw new InvalidOperationException("Property " + propertyName + " is not a persistent member of " + ClassType.Name);
            return member.Name;
        }
    }

    public class XPDictionary
    {
        private readonly Dictionary<Type, XPClassInfo> _classes = new Dictionary<Type, XPClassInfo>();

        public ICollection<XPClassInfo> Classes
        {
            get { return _classes.Values; }
        }

        public XPClassInfo GetClassInfo(Type classType)
        {
            XPClassInfo info;
            lock (_classes)
            {
                if (!_classes.TryGetValue(classType, out info))
                    _classes[classType] = info = new XPClassInfo(classType);
            }
            return info;
        }

        /// <summary>Registers the classes whose tables the data store keeps.</summary>
        public XPClassInfo[] GetDataStoreSchema(params Type[] classTypes)
        {
            return classTypes.Select(GetClassInfo).ToArray();
        }
    }

    public class ReflectionDictionary : XPDictionary
    {
    }
}
