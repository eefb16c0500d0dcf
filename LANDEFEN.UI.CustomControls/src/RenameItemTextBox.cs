using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    // event args for EndEdit event
    public class EndEditEventArgs
    {
        string mText;

        bool mIsCanceled;

        public EndEditEventArgs(string text, bool isCanceled)
        {
            mText = text;
            mIsCanceled = isCanceled;
        }

        public string Text
        {
            get { return mText; }
        }

        public bool IsCanceled
        {
            get { return mIsCanceled; }
        }
    }

/// <summary>
/// This textbox is used to rename an item in the ListView or TreeView.
/// </summary>
internal class RenameItemTextBox : TextBox
{
    const char kESCKey = (char)27;
    const char kEnterKey = (char)13;
    /// <summary>
    /// Typing stops at 255 characters; control characters still pass so editing and Enter/Esc work.
    /// </summary>
    const int kNameMaxLength = 255;

    /// <summary>
    /// This delegate is used to inform the ListView or the TreeView that editing
    /// should be finished and the new text can be applied to the item. 
    /// </summary>
    public delegate void EndEditEventHandler(EndEditEventArgs e);

    /// <summary>
    /// This event is used to inform the ListView or the TreeView that editing
    /// should be finished and the new text can be applied to the item. 
    /// </summary>
    public event EndEditEventHandler EndEdit;

    bool mIgnoreLostFocus;

    #region Constructors

    public RenameItemTextBox()
    {
        mIgnoreLostFocus = false;
        // Multiline lets long names wrap; EnsureHeight then grows the box to fit.
        Multiline = true;
        TextAlign = HorizontalAlignment.Center;
        // The box starts hidden and is only shown through Show.
        HideTextBox();
    }

    #endregion

    #region Overridden methods

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);

        EnsureHeight();
    }

    /// <summary>
    /// Call this method to initialize renaming the item.
    /// </summary>
    public void Show(string text)
    {
        BringToFront();
        Visible = true;
        Text = text;
        Select();
        EnsureHeight();
        // Reset last, so the focus change caused by Select does not fire an edit end.
        mIgnoreLostFocus = false;
    }

    /// <summary>
    /// This method is called by OnKey(Up|Down) only during renaming
    /// the item is active.
    /// </summary>
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        // Blocks printable characters at the length limit, though base.OnKeyPress still runs
        // afterwards.
        if (this.Text.Length >= kNameMaxLength && !char.IsControl(e.KeyChar))
        {
            e.Handled = true;
        }

        base.OnKeyPress(e);

        if (e.KeyChar == kEnterKey) // Enter key
        {
            Finish(false);
            e.Handled = true;
            return;
        }

        if (e.KeyChar == kESCKey) // Esc key
        {
            Finish(true);
            e.Handled = true;
            return;
        }

    }

    /// <summary>
    /// base.OnTextChanged is not called, so TextChanged handlers are never raised.
    /// </summary>
    protected override void OnTextChanged(EventArgs e)
    {
        EnsureHeight();
    }

    /// <summary>
    /// Sets the height of the control so, the whole text is displayed.
    /// </summary>
    private void EnsureHeight()
    {
        if (IsHandleCreated == false)
        {
            return;
        }

        // Measuring needs a window handle, hence the early return before handle creation.
        using (Graphics grfx = CreateGraphics())
        {
            int chars, lines;
            string str = Text;
            System.Drawing.StringFormat strfmt = new System.Drawing.StringFormat();
            // Mono counts no lines in a layout height of 0, which .NET takes as no limit.
            grfx.MeasureString(str, Font,
                new SizeF((float)(Width - Margin.Left), float.MaxValue),
                strfmt, out chars, out lines);

            Height = lines * Font.Height + Margin.Top + Margin.Bottom;

            // some special cases: when string is shorter than one line
            if (str.Equals(string.Empty))
            {
                Height = Font.Height + Margin.Top + Margin.Bottom;
            }
        }
    }

    /// <summary>
    /// Finishes renaming when the mouse wheel is used.
    /// </summary>
    protected override void OnMouseWheel(MouseEventArgs e)
    {
        base.OnMouseWheel(e);
        Finish(false);
    }

    /// <summary>
    /// Used setup this window to look and feel like a unselected window.
    /// </summary>
    protected override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);
        HideTextBox();

        // After Enter, Esc or the wheel, Finish has already raised EndEdit, so losing focus must
        // not raise it again.
        if (mIgnoreLostFocus == false)
        {
            OnEndEdit(false);
        }
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Informs the ListView or the TreeView that renaming of the item should be finished and
    /// the way how the renaming was finished - i.e. if renaming was canceled or not.
    /// </summary>
    /// <param name="isCanceled">True if renaming is canceled.</param>
    protected void OnEndEdit(bool isCanceled)
    {
        EndEditEventArgs args = new EndEditEventArgs(Text, isCanceled);

        if (EndEdit != null)
        {
            EndEdit(args);
        }
    }

    /// <summary>
    /// Called as a result of cancel or committing the textbox user input.
    /// </summary>
    private void Finish(bool isCanceled)
    {
        // The flag is set before hiding, because hiding moves focus and triggers OnLostFocus.
        mIgnoreLostFocus = true;
        HideTextBox();
        OnEndEdit(isCanceled);
    }

    public void HideTextBox()
    {
        SendToBack();
        Visible = false;
    }
    #endregion

}
}
