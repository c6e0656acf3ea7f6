// Stand-in for DevExpress XPO (commercial ORM, not served): the statement generators that
// Session.Delete<T> uses to delete rows with one statement through the data layer.
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo.Generators
{
    public class ObjectGeneratorCriteriaSet
    {
        private ObjectGeneratorCriteriaSet(CriteriaOperator criteria)
        {
            Criteria = criteria;
        }

        public CriteriaOperator Criteria { get; private set; }

        public static ObjectGeneratorCriteriaSet GetCommonCriteriaSet(CriteriaOperator criteria)
        {
            return new ObjectGeneratorCriteriaSet(criteria);
        }
    }

    /// <summary>State shared by the statements of one modification batch of a session.</summary>
    public class BatchWideDataHolder4Modification
    {
        public BatchWideDataHolder4Modification(Session session)
        {
        }
    }

    public static class DeleteQueryGenerator
    {
        public static List<ModificationStatement> GenerateDelete(XPClassInfo classInfo, ObjectGeneratorCriteriaSet criteriaSet, BatchWideDataHolder4Modification batchWideData)
        {
            return new List<ModificationStatement> { new DeleteStatement(classInfo, criteriaSet.Criteria) };
        }
    }
}
