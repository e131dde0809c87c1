/*
 * Shared data-layer helpers that keep no state of their own. They bind a generated command's
 * parameters from a DataRow and run it in the caller's transaction, and map column types to
 * SqlDbType or OleDbType. They also classify formula characters, detect pending row changes, and
 * copy or free BSTR pointers held in unmanaged slots. Both type maps check the TypeCode first,
 * then Guid and byte[] (which report TypeCode.Object), and fall back to Variant.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Runtime.InteropServices;

/// <summary>
/// 模块级的公共函数（电子锁部分见 stubs/ElectronicLock）
/// </summary>
internal static partial class Module1
{
    #region "生成命令的执行"
    /// <summary>
    /// 按行执行一条生成的命令：参数取该行 SourceColumn 在 SourceVersion 下的值
    /// </summary>
    internal static void Execute(DbCommand cmd, DataRow dr, DbConnection con, DbTransaction trans)
    {
        // The command is attached to the caller's connection and transaction on every call, so one
        // command can be reused for many rows of one save.
        cmd.Connection = con;
        cmd.Transaction = trans;
        foreach (DbParameter dp in cmd.Parameters)
        {
            // Each parameter reads the row version it names, so a delete command must use
            // Original, because reading Current from a deleted row throws.
            dp.Value = dr[dp.SourceColumn, dp.SourceVersion] ?? DBNull.Value;
        }
        cmd.ExecuteNonQuery();
    }
    #endregion

    #region "数据列类型对应的数据库类型"
    internal static SqlDbType GetSqlDbTypeByType(Type type)
    {
        // Nullable types such as int? report TypeCode.Object and end as Variant, as do char and
        // the unsigned types. A null type gives TypeCode.Empty and ends the same way.
        switch (Type.GetTypeCode(type))
        {
            case TypeCode.String: return SqlDbType.NVarChar;
            case TypeCode.Int32: return SqlDbType.Int;
            case TypeCode.Int64: return SqlDbType.BigInt;
            case TypeCode.Int16: return SqlDbType.SmallInt;
            case TypeCode.Byte: return SqlDbType.TinyInt;
            case TypeCode.Boolean: return SqlDbType.Bit;
            case TypeCode.Decimal: return SqlDbType.Decimal;
            case TypeCode.Double: return SqlDbType.Float;
            case TypeCode.Single: return SqlDbType.Real;
            case TypeCode.DateTime: return SqlDbType.DateTime;
        }
        if (type == typeof(Guid)) return SqlDbType.UniqueIdentifier;
        if (type == typeof(byte[])) return SqlDbType.VarBinary;
        return SqlDbType.Variant;
    }

    internal static OleDbType GetOleDbTypeByType(Type type)
    {
        switch (Type.GetTypeCode(type))
        {
            case TypeCode.String: return OleDbType.VarWChar;
            case TypeCode.Int32: return OleDbType.Integer;
            case TypeCode.Int64: return OleDbType.BigInt;
            case TypeCode.Int16: return OleDbType.SmallInt;
            case TypeCode.Byte: return OleDbType.UnsignedTinyInt;
            case TypeCode.Boolean: return OleDbType.Boolean;
            case TypeCode.Decimal: return OleDbType.Decimal;
            case TypeCode.Double: return OleDbType.Double;
            case TypeCode.Single: return OleDbType.Single;
            case TypeCode.DateTime: return OleDbType.Date;
        }
        if (type == typeof(Guid)) return OleDbType.Guid;
        if (type == typeof(byte[])) return OleDbType.VarBinary;
        return OleDbType.Variant;
    }
    #endregion

    #region "公式计算表的列和行"
    /// <summary>
    /// 字符串结果用第1列，数值结果用第0列
    /// </summary>
    internal static int GetFormulaParserColumnIndex(bool bString)
    {
        return bString ? 1 : 0;
    }

    internal static int GetFormulaParserValueIndex()
    {
        return 0;
    }

    /// <summary>
    /// 公式字符分类：1 括号，2 操作符（含IIF参数间的逗号），0 其它
    /// </summary>
    internal static int GetFormulaCharCategory(char ch)
    {
        switch (ch)
        {
            case '(':
            case ')':
                return 1;
            case '+':
            case '-':
            case '*':
            case '/':
            case '%':
            case '<':
            case '>':
            case '=':
            case '!':
            case ',':
                return 2;
        }
        // Digits, letters, dots, spaces and full-width symbols all fall into category 0.
        return 0;
    }
    #endregion

    internal static bool IsDataTableModified(DataTable dt)
    {
        foreach (DataRow dr in dt.Rows)
        {
            // Unchanged and Detached rows don't count, and an empty table gives false.
            if (dr.RowState == DataRowState.Added || dr.RowState == DataRowState.Modified || dr.RowState == DataRowState.Deleted)
            {
                return true;
            }
        }
        return false;
    }

    #region "BSTR"
    internal static unsafe void CopyBstr(BstrWrapper* target, BstrWrapper* source)
    {
        IntPtr* pTarget = (IntPtr*)target;
        IntPtr pSource = *(IntPtr*)source;
        // Equal pointers leave the target alone, since freeing first would release the very string
        // about to be copied.
        if (*pTarget != pSource)
        {
            FreeBstr(target);
            // The copy goes through a managed string into a new BSTR, so target and source own
            // separate allocations. A zero source leaves the target zero after the free.
            if (pSource != IntPtr.Zero)
            {
                *pTarget = Marshal.StringToBSTR(Marshal.PtrToStringBSTR(pSource));
            }
        }
    }

    internal static unsafe void FreeBstr(BstrWrapper* target)
    {
        IntPtr* pTarget = (IntPtr*)target;
        if (*pTarget != IntPtr.Zero)
        {
            // The slot is zeroed after freeing, so a second call does not free it again.
            Marshal.FreeBSTR(*pTarget);
            *pTarget = IntPtr.Zero;
        }
    }
    #endregion
}
