using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Generators;

namespace Belveza.ECM.Migration.Common
{
    /// <summary>
    /// Bulk operations that run directly against the data layer.
    /// </summary>
    public static class XpoSessionExtensions
    {
        /// <summary>
        /// Deletes all business objects of a given type that match the specified filter criteria
        /// using a single database command that bypasses XPO object caching mechanism.
        /// </summary>
        /// <param name="session">The session instance that will be used to perform a command.</param>
        /// <param name="criteria">An <see cref="CriteriaOperator"/> object to filter the data.</param>
        /// <returns>A <see cref="ModificationResult"/> object that is the result of the operation.</returns>
        public static ModificationResult Delete<T>(this Session session, CriteriaOperator criteria = null)
            where T : IXPObject
        {
            // A null criteria means every row of T is deleted.
            criteria = criteria ?? CriteriaOperator.Parse("True");
            XPClassInfo classInfo = session.GetClassInfo(typeof(T));
            var dictionaryProvider = new BatchWideDataHolder4Modification(session);
            // Counts the matching rows first and stores the count on every generated statement as
            // the expected number of affected rows.
            int count = (int)session.Evaluate<T>(CriteriaOperator.Parse("Count()"), criteria);
            List<ModificationStatement> modifyData = DeleteQueryGenerator.GenerateDelete(classInfo, ObjectGeneratorCriteriaSet.GetCommonCriteriaSet(criteria), dictionaryProvider);

            foreach (ModificationStatement statement in modifyData)
            {
                statement.RecordsAffected = count;
            }
            ModificationStatement[] modifyDataArray = modifyData.ToArray();
            // Runs through DataLayer, so objects already loaded in the session are not updated or
            // removed.
            return session.DataLayer.ModifyData(modifyDataArray);
        }
    }
}
