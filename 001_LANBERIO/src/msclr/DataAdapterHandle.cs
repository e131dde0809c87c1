/*
 * Owns one DbDataAdapter for a using block: op_MemberSelection exposes it, and Dispose disposes it
 * unless it is null.
 */
using System;
using System.Data.Common;

namespace msclr {
    internal class DataAdapterHandle : IDisposable {
        private DbDataAdapter m_handle;

        public DataAdapterHandle(DbDataAdapter adapter) {
            // Ownership passes to the handle, so the adapter is not usable once the handle is
            // disposed.
            m_handle = adapter;
        }

        public DbDataAdapter op_MemberSelection() {
            return m_handle;
        }

        private void ReleaseHandle() {
            if (m_handle != null) {
                m_handle.Dispose();
            }
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                ReleaseHandle();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
