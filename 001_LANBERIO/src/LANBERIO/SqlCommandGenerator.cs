/*
 * SQL Server form of CommandGenerator: it creates SqlCommand objects, uses named placeholders from
 * GetParameterName, and sets each parameter's SqlDbType from its .NET type through Module1.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace LANBERIO
{
    sealed class SqlCommandGenerator:CommandGenerator
    {
        public SqlCommandGenerator(DataTable dtTable)
            : base(dtTable) {
        }
        public SqlCommandGenerator(DataTable dtTable, string strTableName)
            : base(dtTable, strTableName) { 
        }
        public sealed override System.Data.Common.DbCommand CreateCommand()
        {
            return new System.Data.SqlClient.SqlCommand();
        }

        protected sealed override string GetParameterPlaceholder(int nParaIndex)
        {
            // The placeholder is the parameter name for that index, so the SQL text and the
            // parameter collection match by name rather than by position.
            return GetParameterName(nParaIndex);
        }

        protected sealed override void GetDbTypeByType(System.Data.Common.DbParameter dp, System.Type type)
        {
            ((SqlParameter)dp).SqlDbType = Module1.GetSqlDbTypeByType(type);
        }
    }
}
