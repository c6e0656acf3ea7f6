// Stand-in for the maker's ELO Index Server client wrapper (Belveza.Runtime.Wrappers.ELOIndexServerBS,
// not served): the configuration and the objects it hands to its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration
{
    public class ELOIXConfig
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ApplicationID { get; set; }
        public string IndexServerURL { get; set; }
    }
}

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOKeyValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>Key/value data of one object in a map domain such as "objekte".</summary>
    public class ELOMapData
    {
        public ELOMapData(string domainName, string objectId)
        {
            DomainName = domainName;
            ObjectID = objectId;
            KeyValues = new ELOKeyValue[0];
        }

        public string DomainName { get; private set; }
        public string ObjectID { get; private set; }
        public ELOKeyValue[] KeyValues { get; set; }
    }

    public class ELODocMaskLine
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
    }

    public class ELODocMask
    {
        internal ELODocMask(DocMask mask)
        {
            Number = mask.id;
            Lines = (mask.lines ?? new DocMaskLine[0]).Select(l => new ELODocMaskLine { Index = l.id, Name = l.key, Caption = l.name }).ToList();
        }

        public int Number { get; private set; }
        public List<ELODocMaskLine> Lines { get; private set; }
    }

    public enum NoteType
    {
        Normal = 1
    }

    /// <summary>A note of the server with the wrapper's names for its fields.</summary>
    public class ELOIXNote : Note
    {
        public NoteType Type { get { return (NoteType)type; } set { type = (int)value; } }
        public string Text { get { return desc; } set { desc = value; } }
        public int UserID { get { return ownerId; } set { ownerId = value; } }
        public DateTime Date { get { return createDate; } set { createDate = value; } }
    }

    public class ELODocumentVersion
    {
        public int DocumentID { get; set; }
    }
}
