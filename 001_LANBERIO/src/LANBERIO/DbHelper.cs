/*
 * Wraps one ADO.NET connection and at most one open transaction behind provider-neutral calls for
 * queries, scalar reads, updates and transactions, while derived classes supply the
 * provider-specific connection, command, adapter, command generator and table-existence check. In
 * the shown providers GetCommand binds the current Connection and Transaction to each command, so
 * work done between BeginTransaction and Commit or Rollback runs inside that transaction. Whether
 * Dispose closes the connection depends on m_bNeedDispose, which is set by the constructor used or
 * by the Connection and NeedDispose setters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data.OleDb;


namespace LANBERIO {
    public abstract partial class DbHelper:System.IDisposable {
        /// <summary>
        /// Current connection; after Detach it is null, so DisposeConnection has nothing to
        /// dispose.
        /// </summary>
        private System.Data.Common.DbConnection m_con;
        /// <summary>
        /// Holds the open transaction, if any; a null handle means no transaction, which
        /// IsHasTrans, BeginTransaction, Commit and Rollback all test.
        /// </summary>
        private readonly msclr.AutoHandle m_trans;
        /// <summary>
        /// True only when this object owns m_con and must dispose it in Dispose.
        /// </summary>
        private bool m_bNeedDispose;

        #region "构造"
        /// <summary>
        /// 由连接字符串创建并打开连接，本对象负责释放该连接
        /// </summary>
        protected DbHelper(string strLinkStr) {
            this.m_trans = new msclr.AutoHandle();
            // CreateConnection is a virtual call made from the base constructor, so the derived
            // override runs before the derived constructor body; the shown overrides only build a
            // connection from the string.
            this.m_con = CreateConnection(strLinkStr);
            // The connection is opened here so queries can run at once; the other constructor
            // leaves a caller's connection open or closed as it was.
            this.m_con.Open();
            this.m_bNeedDispose = true;
        }
        /// <summary>
        /// 使用调用者的连接，保持其状态，不负责释放
        /// </summary>
        protected DbHelper(System.Data.Common.DbConnection con) {
            this.m_trans = new msclr.AutoHandle();
            this.m_con = con;
            this.m_bNeedDispose = false;
        }
        #endregion

        #region "抽象类型及不同库对应的实现类型"

        public abstract System.Data.Common.DbConnection CreateConnection(string strLinkStr);
        public abstract System.Data.Common.DbCommand GetCommand(string strSQL);
        public abstract System.Data.Common.DbDataAdapter GetDataAdapter(string strSQL);
        public abstract CommandGenerator CreateCommandGenerator(System.Data.DataTable dtTable,string strTableName);
        public abstract bool IsTableExist(string strTableName);
        #endregion

        #region "属性，直接调用内嵌的本类型中的类型"
        public System.Data.Common.DbTransaction Transaction {
            get{return this.m_trans.GetHandle();}
        }

        public System.Data.Common.DbConnection Connection {
            get{return this.m_con;}
            set{
                // Assigning a connection hands ownership back to the caller: Dispose will not
                // close the new one, and the previous connection is not closed here either.
                this.m_con=value;
                this.m_bNeedDispose=false;
            }
        }
        public System.Data.Common.DbConnection Detach(){
            // The connection is returned and forgotten; m_bNeedDispose is not changed, but with
            // m_con null Dispose has nothing to close, so the caller now owns it.
            System.Data.Common.DbConnection ret=this.m_con;
            this.m_con=null;
            return ret;
        }
        public bool NeedDispose {
            get {
                return this.m_bNeedDispose;
            }
            set {
                this.m_bNeedDispose = value;
            }
        }
        #endregion

        #region "直接调用内嵌类型或配置类型的成员"
        /// <summary>
        /// 返回查询结果集。
        /// </summary>
        /// <param name="strSQL">需要执行的Transact-SQL语句。</param>
        /// <returns>查询结果集。</returns>
        public DataTable GetDataTable(string strSQL) {
            DataTable dt = new DataTable();
            GetDataTable(dt,strSQL);
            return dt;
        }

        /// <summary>
        /// 返回查询结果集。
        /// </summary>
        /// <param name="strSQL">需要执行的Transact-SQL语句。</param>
        /// <returns>查询结果集。</returns>
        public void GetDataTable(System.Data.DataTable dt, string strSQL) {
            //设置
            using (msclr.DataAdapterHandle da = new msclr.DataAdapterHandle(GetDataAdapter(strSQL)))
            {
                // Fill adds the result rows to dt, so a table that already holds rows keeps them;
                // the adapter is disposed when the using block ends.
                da.op_MemberSelection().Fill(dt);
            }
            //清除
        }

        public object ExecuteScalar(string strSQL) {
            object ret;
            //设置
            using (msclr.CommandHandle command = new msclr.CommandHandle(GetCommand(strSQL))) {
                // Returns the first column of the first row, or null when the query returns no
                // row; the command is disposed before returning.
                ret = command.op_MemberSelection().ExecuteScalar();
            }
            //清除
            return ret;
        }

        /// <summary>
        /// 执行无返回的指令。
        /// </summary>
        /// <param name="SQL">需要执行的命令。</param>
        /// <returns>受影响的行数。</returns>
        public int ExecuteNonQuery(string strSQL) {
            int ret;
            //设置
            using (msclr.CommandHandle command = new msclr.CommandHandle(GetCommand(strSQL))) {
                ret = command.op_MemberSelection().ExecuteNonQuery();
            }
            //清除
            return ret;
        }

        /// <summary>
        /// 返回取得了查询结果集的只读数据流。
        /// </summary>
        /// <param name="strSQL">需要执行的命令。</param>
        /// <returns>只读数据流。用完后必须<see cref="SqlDataReader.Dispose" />是否释放此对象。</returns>
        public System.Data.Common.DbDataReader ExecuteReader(string strSQL) {
            System.Data.Common.DbDataReader ret;
            //设置
            using (msclr.CommandHandle command = new msclr.CommandHandle(GetCommand(strSQL))) {
                ret = command.op_MemberSelection().ExecuteReader();
            }
            //清除
            return ret;
        }
        #endregion

        #region "事务处理"
        public bool IsHasTrans {get{return !(System.Object.ReferenceEquals(this.m_trans.GetHandle(),null));}}
        public void BeginTransaction() {
            // Only one transaction at a time: a second call throws before touching the connection.
            if (!System.Object.ReferenceEquals(this.m_trans.GetHandle(),null)) {
                throw new System.Exception("当前已有一个事务在进行。");
            }
            // Once stored in the handle, the transaction is passed by GetCommand to every new
            // command.
            m_trans.reset(this.m_con.BeginTransaction());
        }
        public void Commit() {
            // Calling Commit without an open transaction trips the assert in debug builds and does
            // nothing in release builds.
            System.Diagnostics.Debug.Assert(!System.Object.ReferenceEquals(this.m_trans.GetHandle(),null));
            if (!System.Object.ReferenceEquals(this.m_trans.GetHandle(),null)) {
                this.m_trans.op_MemberSelection().Commit();
                // The handle is emptied before the transaction is disposed, so IsHasTrans turns
                // false and a new BeginTransaction is allowed.
                IDisposable ptr=m_trans.release();
                //清理托管对象
                if(ptr!=null){
                    ptr.Dispose();
                }
            }
        }
        public void Rollback() {
            // Mirrors Commit: rolls back, empties the handle and disposes the transaction; without
            // a transaction nothing happens outside debug builds.
            System.Diagnostics.Debug.Assert(!System.Object.ReferenceEquals(this.m_trans.GetHandle(),null));
            if (!System.Object.ReferenceEquals(this.m_trans.GetHandle(),null)) {
                this.m_trans.op_MemberSelection().Rollback();
                IDisposable ptr=m_trans.release();
                //清理托管对象
                if(ptr!=null){
                    ptr.Dispose();
                }
            }
        }
        #endregion

        #region "简单函数直接调用接口函数"
        public CommandGenerator CreateCommandGenerator(System.Data.DataTable dtTable) {
            // The DataTable's own TableName is used as the target table name.
            return CreateCommandGenerator(dtTable,dtTable.TableName);
        }
        public virtual int LastAutoIncrementID
        {
            get
            {
                //返回最近一次插入的Identity的值
                return System.Convert.ToInt32(this.ExecuteScalar("Select @@IDENTITY"));
            }
        }
        #endregion
        public virtual DbHelper CloneToMemory(params string[] strTables){
            // The base always throws; only an override can return an in-memory copy.
            throw new Exception("本连接不支持");
        }
        public DbHelper CloneToMemory(){
            // Passes an array holding one null entry, not an empty array, to the params overload.
            return CloneToMemory(new string[] { null });
        }

        private void DisposeConnection() {
            // The connection is disposed only when owned; a detached or caller-supplied connection
            // is left alone.
            if (this.m_bNeedDispose) {
                System.Data.Common.DbConnection con = this.m_con;
                if (con != null) {
                    con.Dispose();
                }
            }
        }
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                try {
                    DisposeConnection();
                } finally {
                    // In the finally block the transaction handle is disposed even if disposing
                    // the connection throws.
                    this.m_trans.Dispose();
                }
            }
        }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
