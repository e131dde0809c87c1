/*
 * Builds parameterised INSERT, UPDATE and DELETE commands for one DataTable and runs them row by
 * row against a DbConnection. Column roles are kept as upper-cased name lists (primary key,
 * ignored, force-update) plus an auto-increment column name. The Is… helpers read these lists
 * while the Create…Command methods assemble SQL text and bind parameters to row versions. Execute
 * walks the rows, GetCommand picks or builds the command for each row state, and after an insert
 * the generated identity can be read back into the row. Subclasses supply parameter naming,
 * placeholders, parameter types and the command object itself.
 */
namespace LANBERIO;

using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.ComponentModel;

public abstract partial class CommandGenerator : IDisposable
{
    /// <summary>
    /// Table whose rows are written; its column set drives every generated statement.
    /// </summary>
    protected DataTable m_dtTable;
    protected string m_strTableName;
    /// <summary>
    /// Auto-increment column name, compared ignoring case; null means only DataColumn.AutoIncrement
    /// marks such columns.
    /// </summary>
    protected string m_strAutoIncField;
    /// <summary>
    /// Key, ignore and force-update lists hold upper-cased names, and lookups upper-case the column
    /// name, so a list assigned through a property matches only on its upper-case entries.
    /// </summary>
    protected List<string> m_aPKFields;
    protected List<string> m_aIgnoreFields;
    protected List<string> m_aForceUpdateFields;
    /// <summary>
    /// Insert and delete commands are built once and reused; the update command is rebuilt for each
    /// modified row.
    /// </summary>
    private DbCommand m_cmdInsert;
    private DbCommand m_cmdUpdate;
    private DbCommand m_cmdDelete;
    private DbCommand m_cmdIdentity;
    /// <summary>
    /// When true, updates set every column that is not ignored or auto-increment, not only those
    /// whose value changed.
    /// </summary>
    private bool _bSetAllValues;
    /// <summary>
    /// When true, the update WHERE clause reads key values from the Original row version, so a row
    /// whose key was edited is found by its old key.
    /// </summary>
    private bool _bUpdateKeyUseOriginal;

    protected bool m_bDisposed;
    /// <summary>
    /// Shared by both constructors: the lists start null and are created on the first add, and the
    /// commands are built on first use.
    /// </summary>
    private void Initial(DataTable dtTable,string strTableName)
    {
        m_bDisposed = false;

        m_dtTable = dtTable;
        m_strTableName = strTableName;
        
        m_strAutoIncField = null;
        m_aPKFields = null;
        m_aIgnoreFields = null;

        m_cmdInsert = null;
        m_cmdUpdate = null;
        m_cmdDelete = null;
        m_cmdIdentity = null;

        m_aForceUpdateFields = null;

        _bSetAllValues = false;
        _bUpdateKeyUseOriginal = true;
    }

    /// <summary>
    /// Creates the list if it is missing; with bExistClear an existing list is emptied instead, as
    /// SetIFFromUF and SetAutoIncFieldAsPKField need.
    /// </summary>
    private void CreateIFFields(bool bExistClear)
    {
        if(m_aIgnoreFields == null )
        {
            m_aIgnoreFields = new List<string>();
        }
        else if(bExistClear)
        {
            m_aIgnoreFields.Clear();
        }
    }

    private void CreatePKFields(bool bExistClear)
    {
        if(m_aPKFields == null )
        {
            m_aPKFields = new List<string>();
        }
        else if(bExistClear)
        {
            m_aPKFields.Clear();
        }
    }

    private void CreateFUFields(bool bExistClear)
    {
        if(m_aForceUpdateFields == null )
        {
            m_aForceUpdateFields = new List<string>();
        }
        else if(bExistClear)
        {
            m_aForceUpdateFields.Clear();
        }
    }


    ///<summary>返回该数据列是否是自动增加的</summary>
    protected bool IsAutoIncrement(DataColumn dc)
    {
        // True if the column is flagged AutoIncrement or its name equals AutoIncField ignoring
        // case; such columns are left out of INSERT and out of the changed-value UPDATE columns.
        return (dc.AutoIncrement || ((m_strAutoIncField != null )&& (string.Compare(dc.ColumnName,m_strAutoIncField,true) == 0)));
    }

    ///<summary>返回该数据列是否应该忽略</summary>
    protected bool IsColumnIgnore(DataColumn dc)
    {
        // A null list counts as no match, because null == true is false.
        return m_aIgnoreFields?.Contains(dc.ColumnName.ToUpper()) == true;
    }

    ///<summary>返回该数据列是否是主键列</summary>
    protected bool IsPKColumn(DataColumn dc)
    {
        return m_aPKFields?.Contains(dc.ColumnName.ToUpper()) == true;
    }

    ///<summary>返回该数据列是否是强制更新列</summary>
    protected bool IsFUFColumn(DataColumn dc)
    {
        return m_aForceUpdateFields?.Contains(dc.ColumnName.ToUpper()) == true;
    }

    /// <summary>
    /// Returns null for Unchanged or Detached rows and for a modified row with nothing to update;
    /// Execute then skips the row.
    /// </summary>
    protected DbCommand GetCommand(DataRow dr,DataRowState rowState)
    {
        DbCommand cmd = null;

        switch(rowState)
        {
            case DataRowState.Added:
                if(m_cmdInsert == null )
                {
                    CreateInsertCommand();
                }
                cmd = m_cmdInsert;
                break;
            
            case DataRowState.Deleted:
                if(m_cmdDelete == null )
                {
                    CreateDeleteCommand();
                }
                cmd = m_cmdDelete;
                break;
            
            case DataRowState.Modified:
                // Rebuilt on every call because the SET list depends on which columns changed in
                // this particular row.
                CreateUpdateCommand(dr);
                cmd = m_cmdUpdate;
                break;
        }
        return cmd;
    }

    /// <summary>
    /// Per-row AcceptChanges is on and step order is off; the connection comes from trans.
    /// </summary>
    public void Execute(DbTransaction trans,bool bAutoReplaceAutoInc)
    {
        Execute(trans,bAutoReplaceAutoInc,true,false);
    }
    
    public void Execute(DbTransaction trans,bool bAutoReplaceAutoInc,bool bAcceptChange,bool bStepExecute)
    {
        Execute(trans.Connection,trans,bAutoReplaceAutoInc,bAcceptChange,bStepExecute);
    }

    [Description("更新全部DataTable^同时AcceptChange,如果bAutoReplaceAutoInc为true，将取回自动增加") ]
    public void Execute( DbConnection con,DbTransaction trans, bool bAutoReplaceAutoInc)
    {
        Execute(con,trans,bAutoReplaceAutoInc, true, false);
    }

    //如果bStepExecute==true则按先顺序(Delete->Update->Insert)操作
    [Description("更新全部DataTable^,如果bAutoReplaceAutoInc为true，将取回自动增加,"
    +"如果bAcceptChange==true则最后会AcceptChange;"
    +"如果bStepExecute==true则按先顺序(Delete->Update->Insert)操作")]
    public void Execute(
        DbConnection con,DbTransaction trans, bool bAutoReplaceAutoInc,
        bool bAcceptChange,
        bool bStepExecute
    )
    {
        bool bNeedCloseCon = false;

        // When the connection is opened here, the caller's transaction is dropped and the commands
        // run without one.
        if(con.State != ConnectionState.Open)
        {
            con.Open();
            bNeedCloseCon = true;
            trans = null;
        }
        try
        {
            if(bStepExecute)
            {
                DataRow[] drs;
                // Select returns a snapshot array, so rows that per-row AcceptChanges removes from
                // the table do not disturb the loop.
                drs = m_dtTable.Select(null,null,DataViewRowState.Deleted);
                for(int i=0;i<drs.Length;i++)
                {
                    DataRow dr = drs[i];
                    Execute(dr,con,trans,bAutoReplaceAutoInc,bAcceptChange,dr.RowState);
                }
                drs = m_dtTable.Select(null,null,DataViewRowState.ModifiedCurrent);
                for(int i=0;i<drs.Length;i++)
                {
                    DataRow dr = drs[i];
                    Execute(dr,con,trans,bAutoReplaceAutoInc,bAcceptChange,dr.RowState);
                }
                drs = m_dtTable.Select(null,null,DataViewRowState.Added);
                for(int i=0;i<drs.Length;i++)
                {
                    DataRow dr = drs[i];
                    Execute(dr,con,trans,bAutoReplaceAutoInc,bAcceptChange,dr.RowState);
                }
            }
            else
            {
                DataRowCollection drc = m_dtTable.Rows;

                for(int i=0;i<drc.Count;i++)
                {
                    DataRow dr = drc[i];
                    // Per-row AcceptChanges is held back here: accepting a deleted row removes it
                    // from Rows and would shift the indices this loop walks, so the whole table is
                    // accepted after the loop instead.
                    Execute(dr,con,trans,bAutoReplaceAutoInc, false, dr.RowState);
                }

                if(bAcceptChange)
                {
                    m_dtTable.AcceptChanges();
                }
            }
        }
        finally
        {
            // Only a connection opened here is closed, also when a command throws; one opened by
            // the caller stays open.
            if(bNeedCloseCon)
            {
                con.Close();
            }
        }
    }

    public void Execute(DataRow dr, DbConnection con,DbTransaction trans, 
        bool bAutoReplaceAutoInc,bool bAcceptChange, DataRowState drState)
    {
        DbCommand cmd = GetCommand(dr,drState);

        if(cmd != null)
        {
            Module1.Execute(cmd,dr,con,trans);
            // The identity is read only after the cached insert command, which includes forced
            // inserts; with AutoIncField null nothing is read.
            if( bAutoReplaceAutoInc && object.ReferenceEquals(cmd,m_cmdInsert)  && (m_strAutoIncField != null))
            {
                CreateIdentityCommand();
                // The identity command is bound to this connection and transaction only for this
                // call, then unbound so it holds neither between rows.
                m_cmdIdentity.Connection = con;
                m_cmdIdentity.Transaction = trans;
                // Convert.ToInt32 throws OverflowException if the returned identity is outside the
                // Int32 range.
                dr[m_strAutoIncField] = Convert.ToInt32(m_cmdIdentity.ExecuteScalar());
                m_cmdIdentity.Connection = null;
                m_cmdIdentity.Transaction = null;
            }
            // Sits inside the cmd check, so a row that had no command keeps its pending state.
            if(bAcceptChange)
            {
                dr.AcceptChanges();
            }
        }
    }

    [Description("按DataRow执行命令,如果bAutoReplaceAutoInc为true，将取回自动增加")]
    public void Execute(DataRow dr, DbConnection con,DbTransaction trans, 
        bool bAutoReplaceAutoInc,bool bAcceptChange
    )
    {
        Execute(dr,con,trans,bAutoReplaceAutoInc,bAcceptChange,dr.RowState);
    }

    /// <summary>
    /// Runs each row by its own state, in array order; the connection is used as given and is not
    /// opened.
    /// </summary>
    protected void Execute(DataRow[] drs,DbConnection con, DbTransaction trans, 
        bool bAutoReplaceAutoInc,bool bAcceptChange)
    {
        for(int i=0;i<drs.Length;i++)
        {
            DataRow dr = drs[i];
            Execute(dr, con,trans,bAutoReplaceAutoInc, bAcceptChange, dr.RowState);
        }
    }

    protected void Execute(DataRow dr, DbTransaction trans, bool bAutoReplaceAutoInc,bool bAcceptChange)
    {
        // The connection comes from trans, so trans must not be null.
        Execute(dr,trans.Connection, trans,bAutoReplaceAutoInc, bAcceptChange, dr.RowState); 
    }

    /// <summary>
    /// The DataTable's own TableName becomes the table name in the SQL.
    /// </summary>
    public CommandGenerator(DataTable dtTable)
    {
        Initial(dtTable,dtTable.TableName);
    }

    ///<summary>构造,用表名strTableName生成SQL语句 </summary>
    public CommandGenerator(DataTable dtTable, string strTableName)
    {
        Initial(dtTable,strTableName);
    }

    [Description("获取或设置表名")]
    public string TableName
    {
        get
        {
            return m_strTableName;
        }
        set
        {
            // Changing the name does not touch insert or delete commands already built, which keep
            // the old text until they are replaced.
            m_strTableName = value;
        }
    }

    [Description("获取或设置表")]
    public DataTable Table
    {
        get
        {
            return m_dtTable;
        }
        set
        {
            m_dtTable = value;
        }
    }

    ///<summary>获取或设置自动增加的列名</summary>
    [Description("获取或设置自动增加的列名") ]
    public string AutoIncField
    {
        get
        {
            return m_strAutoIncField;
        }
        set
        {
            m_strAutoIncField = value;
        }
    }
    ///<summary>获取或设置更新时强制加入的字段</summary>
    [Description("获取或设置更新时强制加入的字段")]
    public List<string> ForceUpdateFields
    {
        get
        {
            return m_aForceUpdateFields;
        }
        set
        {
            m_aForceUpdateFields = value;
        }
    }

    ///<summary>加入更新时强制加入的字段 </summary>
    [Description("加入更新时强制加入的字段") ]
    public void AddFUF(string strFUF)
    {
        CreateFUFields(false);

        strFUF = strFUF.ToUpper();
        // Names are stored upper-cased and added only once; for example AddFUF("Name") after
        // AddFUF("NAME") leaves the single entry "NAME".
        if(!m_aForceUpdateFields.Contains(strFUF))
        {
            m_aForceUpdateFields.Add(strFUF);
        }
    }
    ///<summary>加入一些更新时强制加入的字段 </summary>
    [Description("加入一些更新时强制加入的字段") ]
    public void AddRangeFUF(string[] strFUFs)
    {
        CreateFUFields(false);

        for(int i=0;i<strFUFs.Length;i++)
        {
            string strFUF = strFUFs[i].ToUpper();
            if(!m_aForceUpdateFields.Contains(strFUF))
            {
                m_aForceUpdateFields.Add(strFUF);
            }
        }
    }

    public void AddForceUpdateFields(params string[] strFUFs)
    {
        // Length is int?; a null array gives null, and null > 0 is false, so nothing is added. One
        // name goes to AddFUF, several to AddRangeFUF.
        var uNumber = strFUFs?.Length;

        if(uNumber > 0)
        {
            if(uNumber == 1)
            {
                AddFUF(strFUFs[0]);
            }
            else
            {
                AddRangeFUF(strFUFs);
            }
        }
    }

    ///<summary>移去更新时强制加入的字段</summary>
    [Description("移去更新时强制加入的字段")]
    public void RemoveFUF(string strFUF)
    {
        // Upper-cases the name to match how it was stored; a missing list or a missing name makes
        // this a no-op.
        m_aForceUpdateFields?.Remove(strFUF.ToUpper());
    }
    ///<summary>获取或设置忽略的字段</summary>
    [Description("获取或设置忽略的字段")]
    public List<string> IgnoreFields
    {
        get
        {
            return m_aIgnoreFields;
        }
        set
        {
            m_aIgnoreFields = value;
        }
    }

    ///<summary>加入忽略的字段 </summary>
    [Description("加入忽略的字段")]
    public void AddIF(string strIF)
    {
        CreateIFFields(false);

        strIF = strIF.ToUpper();
        if(!m_aIgnoreFields.Contains(strIF))
        {
            m_aIgnoreFields.Add(strIF);
        }
    }
    ///<summary>加入一些忽略的字段 </summary>
    [Description("加入一些忽略的字段") ]
    public void AddRangeIF(string[] strIFs)
    {
        CreateIFFields(false);

        for(int i=0;i<strIFs.Length;i++)
        {
            string strIF = strIFs[i].ToUpper();
            if(!m_aIgnoreFields.Contains(strIF))
            {
                m_aIgnoreFields.Add(strIF);
            }
        }
    }

    public void AddIgnoreFields(params string[] strIFs)
    {
        // Same dispatch as AddForceUpdateFields, but for the ignore list.
        var uNumber = strIFs?.Length;
        
        if(uNumber > 0)
        {
            if(uNumber == 1)
            {
                AddIF(strIFs[0]);
            }
            else
            {
                AddRangeIF(strIFs);
            }
        }
    }

    ///<summary>移去忽略的字段</summary>
    [Description("移去忽略的字段")]
    public void RemoveIF(string strIF)
    {
        m_aIgnoreFields?.Remove(strIF.ToUpper());
    }

    ///<summary>根据使用的字段确定忽略的字段</summary>
    [Description("根据使用的字段确定忽略的字段")]
    public void SetIFFromUF(string[] strUFs)
    {
        // Replaces rather than extends the list: it is emptied first, then every table column not
        // named in strUFs is added. For example, columns ID, NAME and AGE with strUFs
        // {"id","name"} leave the ignore list as {"AGE"}.
        CreateIFFields(true);

        List<string> as_strUFs = new List<string>();
        
        for(int i=0;i<strUFs.Length;i++)
        {
            as_strUFs.Add(strUFs[i].ToUpper());
        }

        DataColumnCollection dcc = m_dtTable.Columns;
        for(int i=0;i<dcc.Count;i++)
        {
            DataColumn dc = dcc[i];
            string strColName = dc.ColumnName.ToUpper();
            
            if(!as_strUFs.Contains(strColName))
            {
                m_aIgnoreFields.Add(strColName);
            }
        }
    }

    public void SetIgnoreFieldsFromUesedFields(params string[] strUFs)
    {
        // A null or empty argument leaves the ignore list unchanged instead of ignoring every
        // column.
        if(strUFs?.Length > 0)
        {
            SetIFFromUF(strUFs);
        }
    }

    ///<summary>获取或设置主键</summary>
    [Description("获取或设置主键")]
    public List<string> PKFields
    {
        get
        {
            return m_aPKFields;
        }
        set
        {
            m_aPKFields = value;
        }
    }

    ///<summary>加入主键 </summary>
    [Description("加入主键")]
    public void AddPK(string strPK)
    {
        CreatePKFields(false);

        strPK = strPK.ToUpper();
        if(!m_aPKFields.Contains(strPK))
        {
            m_aPKFields.Add(strPK);
        }
    }
    ///<summary>加入一些主键</summary>
    [Description("加入一些主键")]
    public void AddRangePK(string[] strPKs)
    {
        CreatePKFields(false);

        for(int i=0;i<strPKs.Length;i++)
        {
            string strPK = strPKs[i].ToUpper();
            if(!m_aPKFields.Contains(strPK))
            {
                m_aPKFields.Add(strPK);
            }
        }
    }

    public void AddPKFields(params string[] strPKs)
    {
        // Same dispatch as AddForceUpdateFields, but for the key list.
        var uNumber = strPKs?.Length;

        if(uNumber > 0)
        {
            if(uNumber == 1)
            {
                //单列
                AddPK(strPKs[0]);
            }
            else
            {
                AddRangePK(strPKs);
            }
        }
    }

    ///<summary>移去主键</summary>
    [Description("移去主键")]
    public void RemovePK(string strPK)
    {
        m_aPKFields?.Remove(strPK.ToUpper());
    }

    ///<summary>将自动增加字段设为主键,如果AutoIncField==nullptr 返回false</summary>
    [Description("将自动增加字段设为主键,如果AutoIncField==nullptr,返回false")]
    public bool SetAutoIncFieldAsPKField()
    {
        if(m_strAutoIncField == null )
        {
            return false;
        }
        // The key list is cleared first, so afterwards the auto-increment column is the only key.
        CreatePKFields(true);
        
        m_aPKFields.Add(m_strAutoIncField.ToUpper());

        return true;
    }

    ///<summary>获取或设置Insert命令</summary>
    [Description("获取或设置Insert命令")]
    public DbCommand InsertCommand
    {
        get
        {
            return m_cmdInsert;
        }
        set
        {
            m_cmdInsert = value;
        }
    }
    ///<summary>获取或设置Update命令</summary>
    [Description("获取或设置Update命令")]
    public DbCommand UpdateCommand
    {
        get
        {
            return m_cmdUpdate;
        }
        set
        {
            m_cmdUpdate = value;
        }
    }

    ///<summary>获取或设置Delete命令</summary>
    [Description("获取或设置Delete命令")]
    public DbCommand DeleteCommand
    {
        get
        {
            return m_cmdDelete;
        }
        set
        {
            m_cmdDelete = value;
        }
    }


    private void AddDbParameter(DbCommand dcThis, int nParaIndex, DataColumn dc, DataRowVersion drv)
    {
        DbParameter dp = dcThis.CreateParameter();
        // Parameters are named by position, and the placeholder written into the SQL uses the same
        // index.
        dp.ParameterName = GetParameterName(nParaIndex);
        if(NeedSetSize)
        {
            dp.Size = 0;
        }
        // SourceColumn and SourceVersion let the parameter take its value from the row: Current
        // for inserted or set values, Original for delete keys and, by default, update keys.
        dp.SourceColumn = dc.ColumnName;
        dp.SourceVersion = drv;

        GetDbTypeByType(dp, dc.DataType);

        dcThis.Parameters.Add(dp);
    }

    // SqlClient 的参数名须以 @ 开头；OLE DB 按位置绑定，名称不影响
    protected virtual string GetParameterName(int nParaIndex) => "@p" + nParaIndex;
    /// <summary>
    /// Gives the text written into the SQL for parameter nParaIndex; it is called with the same
    /// index as GetParameterName, so placeholders and parameters pair up by position.
    /// </summary>
    protected abstract string GetParameterPlaceholder(int nParaIndex);
    /// <summary>
    /// Sets the provider-specific type on dp for a column of the given .NET type.
    /// </summary>
    protected abstract void GetDbTypeByType(DbParameter dp, System.Type type);

    /// <summary>
    /// Creates an empty provider command; every generated command starts from here.
    /// </summary>
    public abstract DbCommand CreateCommand();


    /// <summary>
    /// When true, each parameter's Size is set to 0 before its type is applied.
    /// </summary>
    protected virtual bool NeedSetSize => true;


    public bool SetAllValues
    {
        get
        {
            return _bSetAllValues;
        }
        set
        {
            _bSetAllValues = value;
        }
    }

    public bool UpdateKeyUseOriginal
    {
        get
        {
            return _bUpdateKeyUseOriginal;
        }
        set
        {
            _bUpdateKeyUseOriginal = value;
        }
    }

    ///<summary>生成Insert命令：除忽略列和自动增加列外的全部列，取Current值</summary>
    private void CreateInsertCommand()
    {
        // For example, columns ID (auto-increment), NAME and AGE in table T give INSERT INTO T
        // (NAME,AGE) VALUES (x0,x1), where x0 and x1 are the placeholders for indices 0 and 1.
        DbCommand cmd = CreateCommand();
        StringBuilder sbFields = new StringBuilder();
        StringBuilder sbValues = new StringBuilder();
        int nParaIndex = 0;
        foreach(DataColumn dc in m_dtTable.Columns)
        {
            if(IsColumnIgnore(dc) || IsAutoIncrement(dc))
            {
                continue;
            }
            if(nParaIndex > 0)
            {
                sbFields.Append(',');
                sbValues.Append(',');
            }
            sbFields.Append(dc.ColumnName);
            sbValues.Append(GetParameterPlaceholder(nParaIndex));
            AddDbParameter(cmd, nParaIndex++, dc, DataRowVersion.Current);
        }
        cmd.CommandText = $"INSERT INTO {m_strTableName} ({sbFields}) VALUES ({sbValues})";
        m_cmdInsert = cmd;
    }

    ///<summary>生成Delete命令：按主键，取Original值</summary>
    private void CreateDeleteCommand()
    {
        DbCommand cmd = CreateCommand();
        // Deleted rows keep only their Original version, so the key parameters read Original
        // values; the key WHERE clause is the whole filter.
        StringBuilder sb = new StringBuilder($"DELETE FROM {m_strTableName}");
        int nParaIndex = 0;
        AppendKeyWhere(cmd, sb, ref nParaIndex, DataRowVersion.Original);
        cmd.CommandText = sb.ToString();
        m_cmdDelete = cmd;
    }

    ///<summary>生成Update命令：修改过的列（SetAllValues时为全部列）加强制更新列，没有可更新的列时为null</summary>
    private void CreateUpdateCommand(DataRow dr)
    {
        // The previous row's update command is disposed before a new one is built.
        m_cmdUpdate?.Dispose();
        m_cmdUpdate = null;

        DbCommand cmd = CreateCommand();
        StringBuilder sb = new StringBuilder($"UPDATE {m_strTableName} SET ");
        int nParaIndex = 0;
        foreach(DataColumn dc in m_dtTable.Columns)
        {
            // Force-update columns are always set, even when ignored or auto-increment; other
            // columns only when changed, or always with SetAllValues.
            bool bSet = IsFUFColumn(dc);
            if(!bSet && !IsColumnIgnore(dc) && !IsAutoIncrement(dc))
            {
                // A change is detected with object.Equals on the two versions, so DBNull in both
                // counts as unchanged.
                bSet = _bSetAllValues || !object.Equals(dr[dc, DataRowVersion.Original], dr[dc, DataRowVersion.Current]);
            }
            if(bSet)
            {
                if(nParaIndex > 0)
                {
                    sb.Append(',');
                }
                sb.Append(dc.ColumnName).Append('=').Append(GetParameterPlaceholder(nParaIndex));
                AddDbParameter(cmd, nParaIndex++, dc, DataRowVersion.Current);
            }
        }
        // With no column to set, m_cmdUpdate stays null, so GetCommand returns null and the row is
        // skipped rather than sent with an empty SET.
        if(nParaIndex == 0)
        {
            cmd.Dispose();
            return;
        }
        // Key parameters continue the numbering after the SET parameters; for example, a changed
        // NAME with key ID gives UPDATE T SET NAME=x0 WHERE ID=x1.
        AppendKeyWhere(cmd, sb, ref nParaIndex, _bUpdateKeyUseOriginal ? DataRowVersion.Original : DataRowVersion.Current);
        cmd.CommandText = sb.ToString();
        m_cmdUpdate = cmd;
    }

    ///<summary>加入按主键的条件，没有主键时抛出异常，以免更新或删除全部行</summary>
    private void AppendKeyWhere(DbCommand cmd, StringBuilder sb, ref int nParaIndex, DataRowVersion drv)
    {
        if(m_aPKFields == null || m_aPKFields.Count == 0)
        {
            // The half-built command is disposed before throwing.
            cmd.Dispose();
            throw new Exception("没有主键字段，不能生成Update或Delete命令");
        }
        string strAnd = " WHERE ";
        // Key columns are written in table column order, not in PKFields order, joined by AND.
        foreach(DataColumn dc in m_dtTable.Columns)
        {
            if(IsPKColumn(dc))
            {
                sb.Append(strAnd).Append(dc.ColumnName).Append('=').Append(GetParameterPlaceholder(nParaIndex));
                AddDbParameter(cmd, nParaIndex++, dc, drv);
                strAnd = " AND ";
            }
        }
    }

    private void CreateIdentityCommand()
    {
        // Built once and reused; only its connection and transaction change per call.
        if( m_cmdIdentity == null)
        {
            m_cmdIdentity = CreateCommand();
            m_cmdIdentity.CommandText = IdentitySQL;
        }
    }

    /// <summary>
    /// Query that returns the last generated identity; subclasses override it for databases that
    /// use other syntax.
    /// </summary>
    protected virtual string IdentitySQL
    {
        get
        {
            return "Select @@IDENTITY";
        }
    }

    ///<summary>自动取得自动增加字段</summary>
    [Description("自动取得自动增加字段")]
    public void GetAutoIncField()
    {
        // Reset first, so a table without an AutoIncrement column leaves AutoIncField null; the
        // first such column found is taken.
        m_strAutoIncField = null;

        DataColumnCollection dcc = m_dtTable.Columns;
        int n = dcc.Count;
        for(int i=0;i<n;i++)
        {
            DataColumn dc = dcc[i];
            if(dc.AutoIncrement)
            {
                m_strAutoIncField = dc.ColumnName;
                break;
            }
        }
    }

    ///<summary>顺序更新全部DataTable^同时AcceptChange,如果bAutoReplaceAutoInc为true，将取回自动增加 </summary>
    public void StepExecute(DbTransaction trans,bool bAutoReplaceAutoInc)
    {
        // Step order with per-row AcceptChanges; the connection comes from trans, so trans must
        // not be null.
        Execute(trans.Connection,trans,bAutoReplaceAutoInc,true,true);
    }

    ///<summary>顺序更新全部DataTable^同时AcceptChange,如果bAutoReplaceAutoInc为true，将取回自动增加 </summary>
    [Description("顺序更新全部DataTable^同时AcceptChange,如果bAutoReplaceAutoInc为true，将取回自动增加") ]
    public void StepExecute(DbConnection con,DbTransaction trans, bool bAutoReplaceAutoInc)
    {
        Execute(con,trans,bAutoReplaceAutoInc,true, true); 
    }

    //不管状态是什么，都插入操作 ForceInsert
    public void ForceInsertExecute(DbConnection con
        ,DbTransaction trans
        , bool bAutoReplaceAutoInc
        , bool bAcceptChange
    )
    {
        // Every row goes through the insert command whatever its real state, and, unlike the
        // table-wide Execute, the connection is not opened here.
        DataRowCollection drc = m_dtTable.Rows;
        for(int i=0;i<drc.Count;i++)
        {
            DataRow dr = drc[i];
            Execute(dr, con,trans,bAutoReplaceAutoInc,bAcceptChange, DataRowState.Added);
        }
    }
    public void ForceInsertExecute(DbTransaction trans
        , bool bAutoReplaceAutoInc
        , bool bAcceptChange
    )
    {
        ForceInsertExecute(trans.Connection
        , trans
        , bAutoReplaceAutoInc
        , bAcceptChange);
    }

    /// <summary>
    /// Clears the lists and disposes the cached commands once; later calls only set the flag again.
    /// </summary>
    protected virtual void Dispose(bool bDisposing)
    {
        if(bDisposing)
        {
            if(!m_bDisposed)
            {
                m_aPKFields?.Clear();
                m_aIgnoreFields?.Clear();
                m_aForceUpdateFields?.Clear();

                m_cmdInsert?.Dispose();
                m_cmdUpdate?.Dispose();
                m_cmdDelete?.Dispose();
                m_cmdIdentity?.Dispose();
            }
            m_bDisposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
