using DevExpress.XtraRichEdit;
namespace DevExpress.Snap.Core {
	/// <summary>
	/// The Snap editor control; the library's caller hands it in.
	/// </summary>
	public interface ISnapControl : IRichEditControl {
	}
}
