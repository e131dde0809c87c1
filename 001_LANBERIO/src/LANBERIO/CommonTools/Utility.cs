/*
 * Gathers native interop support and application helpers for a WinForms program. The fixed-size
 * structs reserve byte blocks for native types, and the exception and ModuleUninitializer classes
 * in namespace b report module load failures and run registered handlers when the domain unloads
 * or the process exits. The msclr handle classes each own one disposable object and dispose it
 * with themselves; WaitCursor shows a wait cursor on a control for the length of a using block.
 * Utility is a static facade: some members read or call into Module1 state (lock index, check
 * flags, buffers), and others build connection strings, show message boxes, create objects and
 * modal forms by reflection, and shape a form from a bitmap's alpha channel.
 * ShowDialogHasParameter depends on CreateObject, and the ShowDialog family wraps each form in a
 * FormHandle so the form is disposed after it closes.
 */
using System;
using msclr;
using System.IO;
using System.Drawing;
using System.Security;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Net.NetworkInformation;
using System.Windows.Forms;

/// <summary>
/// The Size in StructLayout fixes the struct at 19 bytes whatever its single field is, so managed
/// code treats it as an opaque block of that size; the other NativeBlock structs below follow the
/// same pattern with their own sizes.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 19)]
[System.Runtime.CompilerServices.NativeCppClass]
[System.Runtime.CompilerServices.UnsafeValueType]
internal struct NativeBlock19
{
	private long _data;
}

namespace b
{
	[Serializable]
	internal class ModuleLoadException : Exception
	{
		/// <summary>
		/// Fixed text for a second failure that follows the primary load failure; it ends in a
		/// newline so more text can follow on its own line.
		/// </summary>
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public ModuleLoadException(string message) : base(message)
		{
		}
	}
}

namespace b
{
	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		/// <summary>
		/// Placeholders: {0} is the runtime type, {1} the message, {2} the primary exception
		/// (InnerException) and {3} the nested one.
		/// </summary>
		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// The key "NestedException" must match the one written in GetObjectData, or
			// deserialization cannot find the value and the round trip fails.
			NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
		}

		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
		{
			NestedException = nestedException;
		}

		public Exception NestedException { get; set; }

		public override string ToString()
		{
			// A null inner or nested exception leaves its section empty between the start and end
			// markers, and a null Message becomes an empty string, so the format call never
			// receives null text.
			string inner = InnerException != null ? InnerException.ToString() : string.Empty;
			string nested = NestedException != null ? NestedException.ToString() : string.Empty;
			return string.Format(formatString, GetType(), Message ?? string.Empty, inner, nested);
		}

		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Base data is written first, then the nested exception under the same key the
			// serialization constructor reads back.
			info.AddValue("NestedException", NestedException, typeof(Exception));
		}
	}
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 51)]
[System.Runtime.CompilerServices.NativeCppClass]
[System.Runtime.CompilerServices.UnsafeValueType]
internal struct NativeBlock51
{
	private long _data;
}

namespace b
{
	internal class ModuleUninitializer : System.Collections.Stack
	{
		/// <summary>
		/// One lock object guards both registration and the unload run, so a handler cannot be
		/// pushed while the stack is being enumerated.
		/// </summary>
		private static object @lock;

		/// <summary>
		/// The single instance, created by the static constructor; its creation is what hooks the
		/// unload events.
		/// </summary>
		internal static ModuleUninitializer _ModuleUninitializer;

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			bool lockTaken = false;
			// Marks the following try as a constrained execution region, so the finally that
			// releases the lock is prepared ahead of time.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				// The ref flag is set only once the lock is actually held, so the finally calls
				// Exit only after a successful Enter.
				Monitor.Enter(@lock, ref lockTaken);
				// Prepares the handler's code ahead of time so it can run during unload without
				// further preparation.
				RuntimeHelpers.PrepareDelegate(handler);
				// Handlers sit on a stack, so the one added last runs first during unload.
				Push(handler);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}

		[SecurityCritical]
		static ModuleUninitializer()
		{
			// The lock is created before the instance, so it already exists by the time AddHandler
			// can be reached.
			@lock = new object();
			_ModuleUninitializer = new ModuleUninitializer();
		}

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			// The same delegate is attached to both DomainUnload and ProcessExit, so the stack's
			// handlers run on whichever of those events is raised.
			EventHandler handler = new EventHandler(SingletonDomainUnload);
			AppDomain.CurrentDomain.DomainUnload += handler;
			AppDomain.CurrentDomain.ProcessExit += handler;
		}

		[System.Runtime.ConstrainedExecution.PrePrepareMethod]
		[SecurityCritical]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(@lock, ref lockTaken);
				// Stack enumeration runs from top to bottom, so the most recently added handler
				// runs first; if a handler throws, the loop stops and the remaining handlers do
				// not run, while the finally still releases the lock.
				foreach (EventHandler handler in this)
				{
					handler(source, arguments);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}
	}
}

/// <summary>
/// Eight bytes, one pointer-sized slot; copying and release go through Module1 rather than through
/// managed code.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct BstrWrapper
{
	private long _data;

	public static unsafe void CopyFrom(BstrWrapper* target, BstrWrapper* source)
	{
		// Both pointers must refer to valid BstrWrapper memory; the copy itself is done by
		// Module1.CopyBstr.
		Module1.CopyBstr(target, source);
	}

	public static unsafe void Release(BstrWrapper* target)
	{
		// Hands the wrapper to Module1.FreeBstr.
		Module1.FreeBstr(target);
	}
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 12)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock12Int
{
	private int _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 20)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock20
{
	private int _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 28)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock28Int
{
	private int _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 36)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock36Int
{
	private int _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 28)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock28Long
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 30)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock30
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 31)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock31
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock32
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 33)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock33
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 34)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock34
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 36)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock36Long
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 50)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock50
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 22)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock22
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 52)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock52
{
	private int _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 44)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock44
{
	private int _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 12)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock12IntB
{
	private int _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct AFX_MSGMAP
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock24A
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock24B
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBlock24C
{
	private long _data;
}

/// <summary>
/// One of the larger blocks, 112 bytes; its layout comes only from the Size value, not from its
/// field.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 112)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct CArchive
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct CBitmap
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 40)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct CByteArray
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct CDC
{
	private long _data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct CDumpContext
{
	private long _data;
}

namespace msclr
{
	/// <summary>
	/// Owns the wrapped FileStream: disposing the handle disposes the stream, so callers must not
	/// keep using the stream afterwards. GetStream and op_MemberSelection return the same
	/// reference.
	/// </summary>
	internal class FileStreamHandle : IDisposable
	{
		private FileStream m_handle;

		public FileStream GetStream()
		{
			return m_handle;
		}

		public FileStream op_MemberSelection()
		{
			return m_handle;
		}

		private void DestroyHandle()
		{
			// A handle built around null is allowed; disposing it then does nothing.
			if (m_handle != null)
			{
				m_handle.Dispose();
			}
		}

		private bool valid()
		{
			return m_handle != null;
		}

		protected virtual void Dispose(bool disposing)
		{
			// With disposing false nothing is released, because there is no finalizer path that
			// should touch the managed stream.
			if (disposing)
			{
				DestroyHandle();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public FileStreamHandle(FileStream _ptr)
		{
			m_handle = _ptr;
		}
	}
}

namespace msclr
{
	/// <summary>
	/// Same ownership pattern as FileStreamHandle, but for a BinaryWriter; disposing the handle
	/// disposes the writer.
	/// </summary>
	internal class BinaryWriterHandle : IDisposable
	{
		private BinaryWriter m_handle;

		public BinaryWriter op_MemberSelection()
		{
			return m_handle;
		}

		private void DestroyHandle()
		{
			if (m_handle != null)
			{
				m_handle.Dispose();
			}
		}

		private bool valid()
		{
			return m_handle != null;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				DestroyHandle();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public BinaryWriterHandle(BinaryWriter _ptr)
		{
			m_handle = _ptr;
		}
	}
}

namespace msclr
{
	/// <summary>
	/// Same ownership pattern for a Ping, which is disposed together with the handle.
	/// </summary>
	internal class PingHandle : IDisposable
	{
		private Ping m_handle;

		public Ping op_MemberSelection()
		{
			return m_handle;
		}

		private void DestroyHandle()
		{
			if (m_handle != null)
			{
				m_handle.Dispose();
			}
		}

		private bool valid()
		{
			return m_handle != null;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				DestroyHandle();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public PingHandle(Ping _ptr)
		{
			m_handle = _ptr;
		}
	}
}

namespace msclr
{
	/// <summary>
	/// Same ownership pattern for a Form; the ShowDialog helpers rely on it so each dialog form is
	/// disposed once the dialog returns or an exception leaves the using block.
	/// </summary>
	internal class FormHandle : IDisposable
	{
		private Form m_handle;

		public Form GetForm()
		{
			return m_handle;
		}

		public Form op_MemberSelection()
		{
			return m_handle;
		}

		private void DestroyHandle()
		{
			if (m_handle != null)
			{
				m_handle.Dispose();
			}
		}

		private bool valid()
		{
			return m_handle != null;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				DestroyHandle();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public FormHandle(Form _ptr)
		{
			m_handle = _ptr;
		}
	}
}

namespace LANBERIO.CommonTools
{
	/// <summary>
	/// Use in a using block: the constructor switches the control to the wait cursor, and Dispose
	/// restores its normal cursor.
	/// </summary>
	public sealed class WaitCursor : IDisposable
	{
		private Control m_pCtrl;

		public WaitCursor(Control pCtrl)
		{
			m_pCtrl = pCtrl;
			// pCtrl must not be null, since the cursor is set on it directly.
			pCtrl.Cursor = Cursors.WaitCursor;
		}

		private void ResetControlCursor()
		{
			Control ctrl = m_pCtrl;
			if (ctrl != null)
			{
				ctrl.ResetCursor();
				// Clearing the field makes a second Dispose a no-op.
				m_pCtrl = null;
			}
		}

		protected void Dispose(bool disposing)
		{
			if (disposing)
			{
				ResetControlCursor();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// 系统通用工具
	/// </summary>
	public sealed partial class Utility
	{
		/// <summary>
		/// Form委托
		/// </summary>
		public delegate void InitialFormEventHandler(Form form);

		/// <summary>
		/// Form委托
		/// </summary>
		public delegate void EndFormEventHandler(Form form, DialogResult result);

		/// <summary>
		/// Target object for the reflection call in GetSoftIndex; that call needs it to refer to an
		/// object with a public GetSoftIndex method.
		/// </summary>
		private static object m_pThisObject = null;

		/// <summary>
		/// 是否是"配置信息"版
		/// </summary>
		public static bool ThisData
		{
			// Read through Module1 each time it is accessed, not cached here.
			get => Module1.GetThisData();
		}

		/// <summary>
		/// 设置相关不定信息，目前在配置转换是需要）
		/// </summary>
		public static void SetSomeInfo(params string[] strs)
		{
		}

		/// <summary>
		/// 重新缓冲通用配置数据
		/// </summary>
		public static void ReloadGARLETORBuffer()
		{
			// Asks Module1 to rebuild its buffered common configuration data.
			Module1.DoReloadGARLETORBuffer();
		}

		/// <summary>
		/// 当前锁序号
		/// </summary>
		public static int LockIndex
		{
			// Reads the Module1 global directly on each access.
			get => Module1.g_nLockIndex;
		}

		/// <summary>
		/// 获取标准字符串
		/// </summary>
		public static string GetACEConnectionString(string strJetFileName)
		{
			// Equivalent to passing an empty password.
			return GetACEConnectionString(strJetFileName, "");
		}

		/// <summary>
		/// 获取标准字符串
		/// </summary>
		public static string GetACEConnectionString(string strJetFileName, string strPWD)
		{
			// A null password becomes an empty string, so the Password key is always present in
			// the result.
			string str = (strPWD == null) ? "" : strPWD;
			// Example: ("a.accdb", null) gives "Provider=Microsoft.ACE.OLEDB.12.0;Data
			// Source=a.accdb;Jet OLEDB:Database Password=". The file name is inserted as given,
			// without quoting.
			return $"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={strJetFileName};Jet OLEDB:Database Password={str}";
		}

		public static string GetJetConnectionString(string strJetFileName)
		{
			// The Jet overloads produce the same ACE provider string as GetACEConnectionString.
			return GetACEConnectionString(strJetFileName, "");
		}

		public static string GetJetConnectionString(string strJetFileName, string strPWD)
		{
			return GetACEConnectionString(strJetFileName, strPWD);
		}

		/// <summary>
		/// 数据表是否已被修改
		/// </summary>
		public static bool IsDataTableModified(DataTable dt)
		{
			// The check is made entirely by Module1.
			return Module1.IsDataTableModified(dt);
		}

		public static DialogResult GARLETORMessageBox(string text, string caption)
		{
			// Form.ActiveForm owns the box; when no form of this application is active it is null
			// and the box has no owner.
			return MessageBox.Show(Form.ActiveForm, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		public static DialogResult GARLETORMessageBox(string text, string caption, MessageBoxButtons buttons)
		{
			return MessageBox.Show(Form.ActiveForm, text, caption, buttons, MessageBoxIcon.Asterisk);
		}

		public static DialogResult GARLETORMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(Form.ActiveForm, text, caption, buttons, icon);
		}

		public static DialogResult GARLETORAlertMessageBox(string text)
		{
			// Fixed caption "提示" with OK only.
			return MessageBox.Show(Form.ActiveForm, text, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		public static DialogResult GARLETORWaringMessageBox(string text)
		{
			// Fixed caption "错误"; the icon is the same Asterisk used by the other helpers.
			return MessageBox.Show(Form.ActiveForm, text, "错误", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		public static DialogResult GARLETORExceptionMessageBox(System.Exception ee)
		{
			// Shows only the exception's Message, not its type or stack trace.
			return GARLETORWaringMessageBox(ee.Message);
		}

		/// <summary>
		/// 检查模块，封装
		/// </summary>
		public static unsafe bool CheckModule()
		{
			object[] ar = new object[1];
			// The two GetWindowLong calls run first, in this order; the returned value comes only
			// from Module1.GetModule.
			ar[0] = (ValueType)Module1.GetWindowLong(Module1.ww);
			Module1.GetWindowLong(67895L);
			return Module1.GetModule();
		}

		/// <summary>
		/// 离开系统
		/// </summary>
		public static bool LogOut()
		{
			// Returns true without doing any other work.
			return true;
		}

		/// <summary>
		/// g_bCheckedOK
		/// </summary>
		public static bool FindAuth
		{
			// Exposes the Module1 flag g_bCheckedOK unchanged.
			get => Module1.g_bCheckedOK;
		}

		/// <summary>
		/// 得到电子锁的相关标识
		/// </summary>
		public static string GetSoftIndex(int nIndex)
		{
			// The index is boxed into the argument array for the reflection call.
			object[] ar = { nIndex };
			// The method is found by name among public instance or static members; a result that
			// is not a string comes back as null through the as cast.
			return m_pThisObject.GetType().InvokeMember("GetSoftIndex",
				BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
				null, m_pThisObject, ar) as string;
		}

		/// <summary>
		/// 得到电子锁的相关标识
		/// </summary>
		public static int SoftNumber
		{
			// Reads Module1.nSoftNumber on each access.
			get => Module1.nSoftNumber;
		}

		/// <summary>
		/// 单钥匙
		/// </summary>
		public static bool SingleLockVersion
		{
			// Reads Module1.g_bSingleLockVersion on each access.
			get => Module1.g_bSingleLockVersion;
		}

		/// <summary>
		/// 是否是XP系统
		/// </summary>
		public static bool IsXP
		{
			// IsXP, Is64BitProcess, Is64BitOperatingSystem and ModuleType return fixed values and
			// do not inspect the machine or process.
			get => false;
		}

		/// <summary>
		/// 是否是64位程序
		/// </summary>
		public static bool Is64BitProcess
		{
			get => true;
		}

		/// <summary>
		/// 是否是64位操作系统
		/// </summary>
		public static bool Is64BitOperatingSystem
		{
			get => true;
		}

		/// <summary>
		/// 程序模块类型
		/// </summary>
		public static int ModuleType
		{
			get => 1;
		}

		/// <summary>
		/// 为了某些需要
		/// </summary>
		public static void PrepareTable3AInfo(object pObject)
		{
			// A result of 0 throws; any other value returns normally.
			if (Module1.GetSoftBaseInfoForTable3A() == 0)
			{
				throw new System.Exception("无法做某些表!");
			}
		}

		public static object InitialData(Type type)
		{
			// Passing null as the params array means no constructor arguments, so the public
			// parameterless constructor is used.
			return CreateObject(type, null);
		}

		/// <summary>
		/// 创建新对象
		/// </summary>
		public static unsafe object CreateObject(Type type, params object[] @params)
		{
			// 由系统提供专用参数
			object[] ar = new object[1];
			// The boxed Module1 value is prepared as a possible activation attribute.
			ar[0] = (ValueType)Module1.GetWindowLong(Module1.ww);
			// The activation attributes are passed only when the Module1 value is above 721;
			// otherwise null is passed.
			object[] temp = Module1.GetWindowLong(20470L) > 721 ? ar : null;
			// Looks up a public instance constructor whose parameters fit @params (null means the
			// parameterless one) and calls it; ignoreCase is false, so the full name must match
			// exactly. If the assembly has no such type, CreateInstance returns null instead of
			// throwing.
			return type.Assembly.CreateInstance(type.FullName, false,
				BindingFlags.Instance | BindingFlags.Public,
				null, @params, null, temp);
		}

		/// <summary>
		/// 具备参数的模式窗体
		/// </summary>
		public static DialogResult ShowDialog(IWin32Window owner, Type type, InitialFormEventHandler handlerInitial, EndFormEventHandler handlerEnd)
		{
			// Every failure inside, such as a type that is not a Form, a missing constructor, or
			// an exception from a handler, is caught and shown as a message box.
			try
			{
				// 创建对象
				using (var form = new FormHandle((Form)type.Assembly.CreateInstance(type.FullName)))
				{
					// The initial handler runs before the form is shown, so it can set fields or
					// controls that the dialog reads on load.
					if (handlerInitial != null)
						handlerInitial(form.GetForm());
					// Blocks until the dialog closes; owner may be null.
					var result = form.op_MemberSelection().ShowDialog(owner);
					// The end handler runs after the dialog closes but before the using block
					// disposes the form, so the form's controls are still readable there.
					if (handlerEnd != null)
						handlerEnd(form.GetForm(), result);
					return result;
				}
			}
			catch (System.Exception ee)
			{
				Utility.GARLETORWaringMessageBox(ee.Message);
			}
			// Reached only after an exception, so callers cannot tell this Abort from a dialog
			// that itself returned Abort.
			return DialogResult.Abort;
		}

		public static DialogResult ShowDialog(IWin32Window owner, Type type, InitialFormEventHandler handlerInitial)
		{
			// The overloads below fill the missing handler arguments with null.
			return ShowDialog(owner, type, handlerInitial, null);
		}

		public static DialogResult ShowDialog(IWin32Window owner, Type type, EndFormEventHandler handlerEnd)
		{
			return ShowDialog(owner, type, null, handlerEnd);
		}

		public static DialogResult ShowDialog(IWin32Window owner, Type type)
		{
			return ShowDialog(owner, type, null, null);
		}

		/// <summary>
		/// 具备参数的模式窗体
		/// </summary>
		public static DialogResult ShowDialogHasParameter(IWin32Window owner, Type type, InitialFormEventHandler handlerInitial, EndFormEventHandler handlerEnd, params object[] @params)
		{
			// Same flow as ShowDialog, except that the form comes from CreateObject, so @params
			// choose the constructor and the Module1 activation rule applies.
			try
			{
				// 创建对象
				using (var form = new FormHandle((Form)CreateObject(type, @params)))
				{
					if (handlerInitial != null)
						handlerInitial(form.GetForm());
					var result = form.op_MemberSelection().ShowDialog(owner);
					if (handlerEnd != null)
						handlerEnd(form.GetForm(), result);
					return result;
				}
			}
			catch (System.Exception ee)
			{
				Utility.GARLETORWaringMessageBox(ee.Message);
			}
			// Reached only after an exception, shown to the user as a message box first.
			return DialogResult.Abort;
		}

		public static DialogResult ShowDialogHasParameter(IWin32Window owner, Type type, EndFormEventHandler handlerEnd, params object[] @params)
		{
			// These overloads pass null for whichever handler is omitted.
			return ShowDialogHasParameter(owner, type, null, handlerEnd, @params);
		}

		public static DialogResult ShowDialogHasParameter(IWin32Window owner, Type type, InitialFormEventHandler handlerInitial, params object[] @params)
		{
			return ShowDialogHasParameter(owner, type, handlerInitial, null, @params);
		}

		public static DialogResult ShowDialogHasParameter(IWin32Window owner, Type type, params object[] @params)
		{
			return ShowDialogHasParameter(owner, type, null, null, @params);
		}

		/// <summary>
		/// 属性、方法接口
		/// </summary>
		public static object RunMethod(object obj, string strMethod, params object[] @params)
		{
			// Searches public instance and static methods by name; the default binder picks the
			// overload from the runtime types of @params. An exception thrown inside the invoked
			// method reaches the caller wrapped in TargetInvocationException.
			return obj.GetType().InvokeMember(strMethod, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, obj, @params);
		}

		public static object GetProperty(Type obj, string strProperty)
		{
			// Passing a Type chooses this overload, which reads a static property (null target);
			// to read a property of the Type object itself, cast it to object. An unknown name
			// makes GetProperty return null, so the call then throws NullReferenceException.
			return obj.GetProperty(strProperty).GetValue(null, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, null);
		}

		public static object GetProperty(object obj, string strProperty)
		{
			// Reads an instance or static property from the object's runtime type; the same null
			// result for an unknown name applies.
			return obj.GetType().GetProperty(strProperty).GetValue(obj, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, null);
		}

		public static void SetProperty(Type obj, string strProperty, object value)
		{
			// Writes a static property (null target); the property needs a public setter.
			obj.GetProperty(strProperty).SetValue(null, value, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, null);
		}

		public static void SetProperty(object obj, string strProperty, object value)
		{
			// Writes through the object's runtime type, so a property declared only on a derived
			// type is still found.
			obj.GetType().GetProperty(strProperty).SetValue(obj, value, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, null);
		}

		/// <summary>
		/// 获得相关消息
		/// </summary>
		public static uint MarkMessage
		{
			// Returns a fixed value and does not consult Module1.
			get => 74;
		}

		/// <summary>
		/// 根据背景色修改窗体显示区域
		/// 避免背景色最大尺度匹配
		/// </summary>
		public static void SetPNGRegionToForm(Bitmap img, Form form)
		{
			// With alpha 255 only fully opaque pixels stay in the form's region.
			SetPNGRegionToForm(img, form, 255);
		}

		/// <summary>
		/// 窗体只保留图片中透明度不小于alpha的像素
		/// </summary>
		public static void SetPNGRegionToForm(Bitmap img, Form form, int alpha)
		{
			// Starts from an empty region and adds only the qualifying pixels, so a bitmap with no
			// pixel at or above alpha leaves the form with an empty visible area.
			Region region = new Region();
			region.MakeEmpty();
			for (int y = 0; y < img.Height; y++)
			{
				for (int x = 0; x < img.Width; x++)
				{
					int x0 = x;
					// Extends a run of adjacent pixels whose alpha is at least the threshold.
					// Example with alpha 255 and a row of alphas [0,255,255,0,255] at y=3: x=0
					// fails; from x=1 the run ends at 3 and adds (1,3,2,1); the loop's x++ skips
					// index 3, which already failed; from x=4 it adds (4,3,1,1).
					while (x < img.Width && img.GetPixel(x, y).A >= alpha)
					{
						x++;
					}
					if (x > x0)
					{
						// Each run becomes a one-pixel-high rectangle, so the region follows the
						// bitmap row by row in bitmap coordinates.
						region.Union(new Rectangle(x0, y, x - x0, 1));
					}
				}
			}
			// The region is assigned only after the whole bitmap has been scanned, so the form's
			// shape changes once.
			form.Region = region;
		}

		public static void JustDoIt20081121()
		{
		}

		/// <summary>
		/// 是否有"基本表格"
		/// </summary>
		public static bool HasVerTable
		{
			// Reads Module1.g_bHasVerTable on each access.
			get => Module1.g_bHasVerTable;
		}
	}
}
