using System;
using System.Windows.Forms;

namespace milavan.BIMDesign.UI
{
    /// <summary>The OK/Cancel bar the dialogs share.</summary>
    internal static class DialogLayout
    {
        /// <summary>
        /// Adds btnOK and btnCancel at the bottom (after the other controls, so they dock first).
        /// OK closes the dialog with DialogResult.OK only when accept returns true.
        /// </summary>
        internal static Button AddButtons(Form form, Func<bool> accept)
        {
            var ok = new Button { Name = "btnOK", Text = "确定" };
            var cancel = new Button { Name = "btnCancel", Text = "取消", DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) => { if (accept()) form.DialogResult = DialogResult.OK; };
            var bar = new FlowLayoutPanel { Name = "pnlButtons", Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            bar.Controls.Add(cancel);
            bar.Controls.Add(ok);
            form.Controls.Add(bar);
            form.CancelButton = cancel;
            form.StartPosition = FormStartPosition.CenterScreen;
            return ok;
        }
    }
}
