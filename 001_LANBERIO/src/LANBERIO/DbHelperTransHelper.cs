/*
 * Scopes a transaction on a DbHelper to a using block: on construction it starts a transaction
 * unless the helper already has one, and on Dispose it commits or rolls back only a transaction it
 * started itself. Rollback is the default, so the caller sets UseCommit to true once the work has
 * succeeded. When it joins an outer transaction, Dispose does nothing and the outer owner decides
 * the outcome.
 */
using System;
using System.Data;

namespace LANBERIO
{
    public sealed class DbHelperTransHelper:IDisposable
    {
        private DbHelper m_dbHelper;
        /// <summary>
        /// True when a transaction was already open at construction; then this scope neither began
        /// it nor ends it.
        /// </summary>
        private bool m_bDisposeNeednotTreat;
        private bool m_bUseCommit;
        public DbHelper DbHelper
        {
            get {
                return this.m_dbHelper;
            }
        }
        private void Initial(DbHelper dbHelper,bool bUseCommit)
        {
            this.m_dbHelper = dbHelper;
            this.m_bUseCommit = bUseCommit;
            // Example: an outer scope begins a transaction, a nested scope sees IsHasTrans true
            // and skips BeginTransaction, and the nested Dispose leaves the outer transaction
            // running.
            this.m_bDisposeNeednotTreat = dbHelper.IsHasTrans;
            if (this.m_bDisposeNeednotTreat==false)
            {
                m_dbHelper.BeginTransaction();
            }
        }
        public bool UseCommit {
            get {
                return this.m_bUseCommit;
            }
            set {
                this.m_bUseCommit = value;
            }
        }
        public DbHelperTransHelper(DbHelper dbHelper) 
        {
            // Without bUseCommit, disposing the scope rolls back unless UseCommit is set to true
            // first.
            Initial(dbHelper, false);
        }
        public DbHelperTransHelper(DbHelper dbHelper,bool bUseCommit)
        {
            Initial(dbHelper, bUseCommit);
        }
        public System.Data.Common.DbTransaction Transaction
        {
            get{
                return this.m_dbHelper.Transaction;
            }
        }
        public CommandGenerator CreateCommandGenerator(System.Data.DataTable dtTable)
        {
            return m_dbHelper.CreateCommandGenerator(dtTable);
        }
        public CommandGenerator CreateCommandGenerator(System.Data.DataTable dtTable, string strTableName)
        {
            return m_dbHelper.CreateCommandGenerator(dtTable, strTableName);
        }


        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(this.m_bDisposeNeednotTreat==false){
                    if(m_dbHelper!=null){
                        // UseCommit is read only at dispose time, so it can be set after the last
                        // statement has succeeded.
                        if (this.m_bUseCommit)
                        {
                            m_dbHelper.Commit();
                        }
                        else
                        {
                            m_dbHelper.Rollback();
                        }
                    }
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    
    }
}
