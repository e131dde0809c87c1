/*
 * Defines the Snap menu command tied to the mail-merge data source command ID, with a localized
 * caption, a description and the "Datasource" image. Its enabled state follows whether document
 * content is editable.
 */
using DevExpress.Snap.Localization;
using DevExpress.Utils.Commands;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;

namespace DevExpress.Snap.Core.Commands {
    [CommandLocalization(SnapStringId.MailMergeDataSource_MenuCaption, SnapStringId.MailMergeDataSource_Description)]
    public class ChangeMailMergeDataSourceCommand : SnapMenuItemSimpleCommand {
        public ChangeMailMergeDataSourceCommand(IRichEditControl control)
            : base(control) {
        }

        public override RichEditCommandId Id { get { return SnapCommandId.MailMergeDataSource; } }
        public override string ImageName { get { return "Datasource"; } }

        protected internal override void ExecuteCore() {
        }
        protected override void UpdateUIStateCore(ICommandUIState state) {
            // The command is enabled exactly when IsContentEditable is true, and nothing else
            // changes the state.
            state.Enabled = IsContentEditable;
        }
    }
}
