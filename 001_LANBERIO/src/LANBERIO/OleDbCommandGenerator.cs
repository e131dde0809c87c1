/*
 * Supplies the OLE DB parts of CommandGenerator: OleDbCommand objects, "?" as every parameter
 * placeholder, and an OleDbType for each parameter derived from its .NET type through Module1.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace LANBERIO
{
    sealed class OleDbCommandGenerator:CommandGenerator
    {
        public OleDbCommandGenerator(DataTable dtTable)
            : base(dtTable) {
        }
        public OleDbCommandGenerator(DataTable dtTable, string strTableName)
            : base(dtTable, strTableName) {
        }
        public sealed override System.Data.Common.DbCommand CreateCommand()
        {
            return new System.Data.OleDb.OleDbCommand();
        }

        protected sealed override string GetParameterPlaceholder(int nParaIndex)
        {
            // OLE DB parameters are positional, so the index is ignored and parameters must be
            // added in the order their placeholders appear.
            return "?";
        }

        protected sealed override void GetDbTypeByType(System.Data.Common.DbParameter dp, System.Type type)
        {
            ((OleDbParameter)dp).OleDbType = Module1.GetOleDbTypeByType(type);
        }
    }
}
