// Stand-in for the ELO Index Server client API (EloixClient.IndexServer, not served): the data
// types exchanged with the in-memory server in IXServer.cs.
using System;
using System.Linq;

namespace EloixClient.IndexServer
{
    public class EditInfoZ
    {
        public long bset;
        public EditInfoZ(long bset) { this.bset = bset; }
    }

    public static class EditInfoC
    {
        public static readonly EditInfoZ mbAll = new EditInfoZ(-1L);
    }

    public class DocMaskZ
    {
        public long bset;
        public DocMaskZ() { }
        public DocMaskZ(long bset) { this.bset = bset; }
    }

    public static class DocMaskC
    {
        public static readonly DocMaskZ mbAll = new DocMaskZ(-1L);
        /// <summary>No member is written; the checkin only releases the lock.</summary>
        public static readonly DocMaskZ mbOnlyUnlock = new DocMaskZ(0L);
    }

    public class LockZ
    {
        public long bset;
        public LockZ(long bset) { this.bset = bset; }
    }

    public static class LockC
    {
        public static readonly LockZ NO = new LockZ(0L);
        public static readonly LockZ YES = new LockZ(1L);
    }

    public class CheckinUsersZ
    {
        public long bset;
        public CheckinUsersZ(long bset) { this.bset = bset; }
    }

    public static class CheckinUsersC
    {
        /// <summary>Bit 1 asks for the user id to be taken over, bit 4 creates new users.</summary>
        public static readonly CheckinUsersZ NEW_USER = new CheckinUsersZ(4L);
    }

    public class MaskName
    {
        public int id;
        public string name;
    }

    public class EditInfo
    {
        public MaskName[] maskNames;
        public Sord sord;
    }

    public class AclItem
    {
        public int id;
        public int type;
        public int access;
    }

    public class DocMaskLine
    {
        public int id;
        public string key;
        public string name;
        public bool readOnly;
        public bool hidden;
        public AclItem[] aclItems;
    }

    public class DocMask
    {
        public int id = -1;
        public string name;
        public DocMaskLine[] lines = new DocMaskLine[0];

        internal DocMask Copy()
        {
            DocMask copy = (DocMask)MemberwiseClone();
            copy.lines = (lines ?? new DocMaskLine[0]).Select(l => new DocMaskLine { id = l.id, key = l.key, name = l.name, readOnly = l.readOnly, hidden = l.hidden, aclItems = l.aclItems }).ToArray();
            return copy;
        }
    }

    public class UserInfo
    {
        public int id = -1;
        public string name;
        public int flags;
        public string pwd;
    }

    public class ObjKey
    {
        public int id;
        public string name;
        public string[] data = new string[0];
    }

    public class DocVersion
    {
        public int id;
        public string ext;
        public string md5;
        public string comment;
        public byte[] content;
    }

    public class Sord
    {
        public const int FOLDER = 1;
        public const int DOCUMENT = 254;

        public int id = -1;
        public string guid;
        public string name;
        public string desc;
        public int parentId;
        public int type = FOLDER;
        public int mask;
        public string maskName;
        public int sortOrder;
        public int ownerId;
        public string acl;
        public bool fulltext;
        public DateTime IDate;
        public DateTime XDate;
        public DateTime? deleteDate;
        public ObjKey[] objKeys = new ObjKey[0];
        public int[] links = new int[0];
        public DocVersion docVersion;

        internal Sord Copy()
        {
            Sord copy = (Sord)MemberwiseClone();
            copy.objKeys = (objKeys ?? new ObjKey[0]).Select(k => new ObjKey { id = k.id, name = k.name, data = (string[])(k.data ?? new string[0]).Clone() }).ToArray();
            copy.links = (int[])(links ?? new int[0]).Clone();
            return copy;
        }
    }

    public class Note
    {
        public int id = -1;
        public int objId;
        public int type;
        public string desc;
        public int ownerId = -1;
        public string ownerName;
        public DateTime createDate;

        internal Note Copy()
        {
            return (Note)MemberwiseClone();
        }
    }

    public class KeyValue
    {
        public string key;
        public string value;
    }

    public class Any
    {
        public object objectValue;
    }

    public static class AnyToObject
    {
        public static Any fromObject(object value)
        {
            return new Any { objectValue = value };
        }

        public static object toObject(Any any)
        {
            return any == null ? null : any.objectValue;
        }
    }
}
