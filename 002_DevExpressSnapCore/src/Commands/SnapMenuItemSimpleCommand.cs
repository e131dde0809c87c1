/*
 * Snap menu commands get their caption and description by reading the CommandLocalization
 * attribute on the concrete class and looking its ids up in SnapLocalizer.
 */
using System;
using DevExpress.Snap.Localization;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;

namespace DevExpress.Snap.Core.Commands {
	public static class SnapCommandId {
		public static readonly RichEditCommandId MailMergeDataSource = new RichEditCommandId(10001);
	}

	/// <summary>
	/// Caption and description come from the localization strings named by the command's
	/// CommandLocalization attribute.
	/// </summary>
	public abstract class SnapMenuItemSimpleCommand : RichEditMenuItemSimpleCommand {
		protected SnapMenuItemSimpleCommand(IRichEditControl control)
			: base(control) {
		}

		/// <summary>
		/// Every concrete subclass needs the attribute, because GetCustomAttribute returns null
		/// without it and both properties below would then throw.
		/// </summary>
		CommandLocalizationAttribute Localization { get { return (CommandLocalizationAttribute)Attribute.GetCustomAttribute(GetType(), typeof(CommandLocalizationAttribute)); } }
		public override string MenuCaption { get { return SnapLocalizer.GetString(Localization.MenuCaption); } }
		public override string Description { get { return SnapLocalizer.GetString(Localization.Description); } }
	}
}
