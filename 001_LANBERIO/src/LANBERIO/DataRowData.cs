/*
 * DataRowData wraps a DataRow together with the name of a column whose string value becomes the
 * object's text through ToString. DataRowDataEquals adds a value column and a TypeCode: Value
 * reads the value column from the wrapped row, equality and hashing are based on the row or on
 * that value, and the IConvertible members hand Value to Convert. ValueField has to be assigned
 * after construction, because the constructor leaves it unset and Value, GetHashCode, the
 * raw-value branch of Equals and every conversion read it.
 */
using System;
using System.Data;

namespace LANBERIO
{
    public class DataRowData : IDisposable
    {
        DataRow drData;
        string strDisplayField;

        public DataRowData(DataRow dr, string strDisplayField)
        {
            this.drData = dr;
            this.strDisplayField = strDisplayField;
        }


        /// <summary>
        /// 数据行
        /// </summary>
        public DataRow DataRow
        {
            get { return drData; }
            set { drData = value; }
        }

        /// <summary>
        /// 显示字段名
        /// </summary>
        public string DisplayField
        {
            get { return strDisplayField; }
            set { strDisplayField = value; }
        }

        public override string ToString()
        {
            // Field<string> casts the display column's content to string, so a column holding
            // another type fails here, and a DBNull cell gives null.
            return this.drData.Field<string>(this.strDisplayField);
        }
        #region IDisposable Members

        /// <summary>
        /// Nothing is held here, so the base cleanup is empty; subclasses override it to add their
        /// own.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
 

    public class DataRowDataEquals : DataRowData, IConvertible
    {
        string strValueField;
        TypeCode typeCode;

        public DataRowDataEquals(DataRow dr, string strDisplayField)
            : base(dr, strDisplayField)
        {
        }

        /// <summary>
        /// 值列名
        /// </summary>
        public string ValueField
        {
            get { return strValueField; }
            set { strValueField = value; }
        }

        /// <summary>
        /// 输出对象类型
        /// </summary>
        public TypeCode TypeCode
        {
            get { return typeCode; }
            set { typeCode = value; }
        }
        /// <summary>
        /// 返回值
        /// </summary>
        public object Value
        {
            // Indexes the wrapped row by the value column name, so it depends on ValueField having
            // been set first.
            get { return this.DataRow[this.strValueField]; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // DataRowData does not override Equals, so this is reference equality with this
            // instance.
            if (base.Equals(obj))
            {
                return true;
            }
            // Any wrapper, from either class, counts as equal when its DataRow is equal to this
            // one's, whatever its display or value column.
            if (obj as DataRowData != null)
            {
                return (obj as DataRowData).DataRow.Equals(this.DataRow);
            }
            // Otherwise the argument is compared with the raw cell value, so an object that equals
            // what the value column holds matches this wrapper.
            return obj.Equals(this.Value);
        }

        public override int GetHashCode()
        {
            // Hashing the cell value keeps equal hash codes for a raw value and the wrapper it
            // matches, as long as the value's own Equals and GetHashCode agree.
            return this.Value.GetHashCode();
        }

        #region IConvertible Members

        /// <summary>
        /// Returns whatever was assigned through the TypeCode property; TypeCode.Empty until then.
        /// </summary>
        public virtual TypeCode GetTypeCode()
        {
            return this.typeCode;
        }

        /// <summary>
        /// This conversion and the other typed ones ignore the provider; only ToType passes it on
        /// to Convert.ChangeType.
        /// </summary>
        public virtual bool ToBoolean(IFormatProvider provider)
        {
            return Convert.ToBoolean(this.Value);
        }

        public virtual byte ToByte(IFormatProvider provider)
        {
            return Convert.ToByte(this.Value);
        }

        public virtual char ToChar(IFormatProvider provider)
        {
            return Convert.ToChar(this.Value);
        }

        public virtual DateTime ToDateTime(IFormatProvider provider)
        {
            return Convert.ToDateTime(this.Value);
        }

        public virtual decimal ToDecimal(IFormatProvider provider)
        {
            return Convert.ToDecimal(this.Value);
        }

        public virtual double ToDouble(IFormatProvider provider)
        {
            return Convert.ToDouble(this.Value);
        }

        public virtual short ToInt16(IFormatProvider provider)
        {
            return Convert.ToInt16(this.Value);
        }

        public virtual int ToInt32(IFormatProvider provider)
        {
            return Convert.ToInt32(this.Value);
        }

        public virtual long ToInt64(IFormatProvider provider)
        {
            return Convert.ToInt64(this.Value);
        }

        public virtual sbyte ToSByte(IFormatProvider provider)
        {
            return Convert.ToSByte(this.Value);
        }

        public virtual float ToSingle(IFormatProvider provider)
        {
            return Convert.ToSingle(this.Value);
        }

        public virtual string ToString(IFormatProvider provider)
        {
            return Convert.ToString(this.Value);
        }

        public virtual object ToType(Type conversionType, IFormatProvider provider)
        {
            return Convert.ChangeType(this.Value, conversionType, provider);
        }

        public virtual ushort ToUInt16(IFormatProvider provider)
        {
            return Convert.ToUInt16(this.Value);
        }

        public virtual uint ToUInt32(IFormatProvider provider)
        {
            return Convert.ToUInt32(this.Value);
        }

        public virtual ulong ToUInt64(IFormatProvider provider)
        {
            return Convert.ToUInt64(this.Value);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
