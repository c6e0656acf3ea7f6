// Stand-in for the maker's ELO Index Server client wrapper (Belveza.Runtime.Wrappers.ELOIndexServerBS,
// not served): the structure generator that builds folder trees in the repository.
using System;
using System.Collections.ObjectModel;
using Belveza.Parsers.Expressions;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum StructureElementType
    {
        /// <summary>A folder named by Value; without a Value the element only ends a path.</summary>
        Folder = 0,
        /// <summary>Marks the folder that holds the document.</summary>
        Sord = 1
    }

    public class ELOStructureElement
    {
        public ELOStructureElement()
        {
            Children = new ELOStructureElementCollection();
        }

        public string Value { get; set; }
        public bool IsValueExpression { get; set; }
        public Enum SortMode { get; set; }
        public bool AlwaysNew { get; set; }
        public string MaskId { get; set; }
        public object Tag { get; set; }
        public StructureElementType Type { get; set; }
        public ELOStructureElementCollection Children { get; private set; }
    }

    public class ELOStructureElementCollection : Collection<ELOStructureElement>
    {
    }

    public class ELOStructureElementContext
    {
        public ELOStructureElement Element { get; internal set; }
        /// <summary>The folder of the element: stored already, or new and not yet checked in.</summary>
        public Sord TargetSord { get; internal set; }
        public bool NeedsCheckin { get; set; }
    }

    public delegate void ELOStructureElementEventHandler(ELOStructureElementContext context);

    public class ELOStructureGenerator
    {
        private readonly ELOIXWrapper _wrapper;
        private string _parentId;

        /// <summary>Only keeps the wrapper: it may be made before any login.</summary>
        public ELOStructureGenerator(ELOIXWrapper wrapper)
        {
            _wrapper = wrapper;
        }

        /// <summary>Raised for each folder before it is checked in.</summary>
        public event ELOStructureElementEventHandler BeforeCheckin;

        /// <summary>Raised for each folder after it is checked in or found.</summary>
        public event ELOStructureElementEventHandler AfterCheckin;

        /// <summary>
        /// Builds or reuses the folder tree below the repository root; a folder of an AlwaysNew
        /// element is always new.
        /// </summary>
        public void Generate(ELOStructureElementCollection elements, ExpressionDictionary dic)
        {
            _parentId = null;
            Generate(elements, IXServer.ROOT_ID, dic);
        }

        /// <summary>The id of the folder that holds the Sord element, null when there is none.</summary>
        public string GetParentId()
        {
            return _parentId;
        }

        private void Generate(ELOStructureElementCollection elements, int parentId, ExpressionDictionary dic)
        {
            foreach (ELOStructureElement element in elements)
            {
                if (element.Type == StructureElementType.Sord)
                {
                    _parentId = _parentId ?? parentId.ToString();
                    continue;
                }
                if (string.IsNullOrEmpty(element.Value))
                    continue;

                string name = element.IsValueExpression ? Convert.ToString(new ExpressionParser().Eval(element.Value, dic)) : element.Value;
                Sord folder = element.AlwaysNew ? null : _wrapper.FindFolder(parentId, name);
                ELOStructureElementContext ctx = new ELOStructureElementContext { Element = element, TargetSord = folder, NeedsCheckin = folder == null };
                if (folder == null)
                    ctx.TargetSord = _wrapper.NewFolder(parentId, element.MaskId, name, element.SortMode == null ? 0 : Convert.ToInt32(element.SortMode));

                BeforeCheckin?.Invoke(ctx);
                if (ctx.NeedsCheckin)
                    ctx.TargetSord = _wrapper.Server.checkoutSord(_wrapper.Server.checkinSord(ctx.TargetSord).ToString());
                AfterCheckin?.Invoke(ctx);

                Generate(element.Children, ctx.TargetSord.id, dic);
            }
        }
    }
}
