namespace belreren.Controls.MessageBox
{
    /// <summary>
    /// The updater prompt uses YesNoCancel.
    /// </summary>
    public enum MsgBoxButtons
    {
        Ok,
        YesNoCancel
    }
}
