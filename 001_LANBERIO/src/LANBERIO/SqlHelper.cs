/*
 * Binds DbHelper to SQL Server through SqlClient: connections, commands, adapters and command
 * generators are the SqlClient types, and the typed Connection and Transaction properties cast the
 * base values. Table existence is tested with OBJECT_ID.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace LANBERIO
{
    public sealed class SqlHelper:DbHelper
    {
        public SqlHelper(String strLinkStr)
            : base(strLinkStr) { 
        }
        public SqlHelper(System.Data.SqlClient.SqlConnection con)
            : base(con) {
        }

        public sealed override System.Data.Common.DbConnection CreateConnection(string strLinkStr)
        {
            return new System.Data.SqlClient.SqlConnection(strLinkStr);
        }

        public sealed override System.Data.Common.DbCommand GetCommand(string strSQL)
        {
            // SqlClient requires a command on a connection with a pending local transaction to
            // carry that transaction, so both are always passed.
            return new System.Data.SqlClient.SqlCommand(strSQL, this.Connection, this.Transaction);
        }

        public sealed override System.Data.Common.DbDataAdapter GetDataAdapter(string strSQL)
        {
            return new System.Data.SqlClient.SqlDataAdapter((System.Data.SqlClient.SqlCommand)this.GetCommand(strSQL));
        }

        #region "属性，直接调用内嵌类型或配置类型的成员"

        public new System.Data.SqlClient.SqlConnection Connection
        {
            get{return (System.Data.SqlClient.SqlConnection)base.Connection;}
            set{base.Connection=value;}
        }

        public new System.Data.SqlClient.SqlTransaction Transaction
        {
            get {
                return (SqlTransaction)base.Transaction;
            }
        }
        #endregion
        public sealed override CommandGenerator CreateCommandGenerator(System.Data.DataTable dtTable, string strTableName)
        {
            return new SqlCommandGenerator(dtTable, strTableName);
        }
        #region IDbHelperBase Members


        public sealed override bool IsTableExist(string strTableName)
        {
            using (System.Data.Common.DbCommand command = GetCommand("Select object_id(@TableName)"))
            {
                // A null name is sent as DBNull so the parameter still exists.
                command.Parameters.Add(new SqlParameter("@TableName", (object)strTableName ?? DBNull.Value));
                object ret = command.ExecuteScalar();
                // OBJECT_ID yields an int when an object of that name exists and NULL otherwise,
                // which ExecuteScalar returns as DBNull; any kind of object with that name counts,
                // not only tables.
                return ret.GetType() == typeof(int);
            }
        }

        #endregion
    }
}
