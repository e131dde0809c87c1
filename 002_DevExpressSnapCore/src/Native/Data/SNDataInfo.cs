namespace DevExpress.Snap.Core.Native.Data {
	/// <summary>
	/// Data information of the field selected in a design binding.
	/// </summary>
	public class SNDataInfo {
	}
}
