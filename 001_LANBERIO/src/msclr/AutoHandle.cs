/*
 * Holds one DbTransaction and owns it: reset disposes the old transaction when a different one
 * replaces it, release hands the transaction back without disposing it, and Dispose disposes
 * whatever is still held.
 */
namespace msclr;

using System;

class AutoHandle : IDisposable
{
    #region Declarations

        private System.Data.Common.DbTransaction m_handle;

    #endregion

    #region Methods
    
    ///<summary>Create an AutoHandle that does not manage anything.</summary>
    public AutoHandle() 
    {
        m_handle = null;
    }

    public System.Data.Common.DbTransaction GetHandle() 
    {
        return m_handle;
    }

    public System.Data.Common.DbTransaction op_MemberSelection() => m_handle;
    
    public void reset(System.Data.Common.DbTransaction _new_ptr) 
    {
        var old_ptr = m_handle;
        
        // Resetting to the same transaction does nothing, so a transaction is never disposed while
        // it is still stored.
        if (old_ptr != _new_ptr) 
        {
            if(old_ptr != null)
                old_ptr.Dispose();
            
            m_handle = _new_ptr;
        }
    }
    
    /// <summary>
    /// After release the caller owns the transaction, and Dispose here no longer touches it.
    /// </summary>
    public System.Data.Common.DbTransaction release() 
    {
        System.Data.Common.DbTransaction temp = m_handle;

        m_handle = null;
        
        return temp;
    }

    void cleanup() 
    {
        if( m_handle != null )
        {
            m_handle.Dispose();
        }
    }

    bool valid() => m_handle != null;
    
	#endregion

    #region IDisposable Members

    protected virtual void Dispose( bool bDisposing )
    {
        if (bDisposing) 
        {
            cleanup();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    #endregion
}
