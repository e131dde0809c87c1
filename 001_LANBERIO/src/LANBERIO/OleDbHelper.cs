/*
 * Binds DbHelper to the OLE DB provider: connections, commands, adapters and command generators
 * are the OleDb types, and the typed Connection and Transaction properties cast the base values.
 * Table existence is read from the provider's schema rowset instead of through SQL.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace LANBERIO {
    public sealed class OleDbHelper : DbHelper {
        public OleDbHelper(String strLinkStr)
            : base(strLinkStr) {
        }
        public OleDbHelper(System.Data.OleDb.OleDbConnection con)
            : base(con) {
        }

        public sealed override System.Data.Common.DbConnection CreateConnection(string strLinkStr)
        {
            return new System.Data.OleDb.OleDbConnection(strLinkStr);
        }

        public sealed override System.Data.Common.DbCommand GetCommand(string strSQL)
        {
            // The current transaction is null outside BeginTransaction and Commit or Rollback, so
            // each command joins whatever transaction is open.
            return new System.Data.OleDb.OleDbCommand(strSQL, this.Connection, this.Transaction);
        }

        public sealed override System.Data.Common.DbDataAdapter GetDataAdapter(string strSQL)
        {
            // The adapter's select command comes from GetCommand, so fills also run in the open
            // transaction.
            return new System.Data.OleDb.OleDbDataAdapter((System.Data.OleDb.OleDbCommand)this.GetCommand(strSQL));
        }

        #region "属性，直接调用内嵌类型或配置类型的成员"

        public new System.Data.OleDb.OleDbConnection Connection
        {
            get{return (System.Data.OleDb.OleDbConnection)base.Connection;}
            // The base setter is used, so the assigned connection is not owned by this helper.
            set{base.Connection=value;}
        }

        public new System.Data.OleDb.OleDbTransaction Transaction
        {
            get {
                return (OleDbTransaction)base.Transaction;
            }
        }
        #endregion
        public sealed override CommandGenerator CreateCommandGenerator(System.Data.DataTable dtTable, string strTableName)
        {
            return new OleDbCommandGenerator(dtTable, strTableName);
        }
        #region IDbHelperBase Members


        public sealed override bool IsTableExist(string strTableName)
        {
            // The restrictions follow the OLE DB Tables rowset order of catalog, schema, table
            // name and table type; "TABLE" leaves views and system tables out.
            object[] restrictions = { null, null, strTableName, "TABLE" };
            using (DataTable schema = Connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, restrictions))
            {
                return schema.Rows.Count > 0;
            }
        }

        #endregion
    }
}
