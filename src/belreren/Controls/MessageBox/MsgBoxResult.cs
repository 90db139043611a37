namespace belreren.Controls.MessageBox
{
    /// <summary>
    /// The updater only acts on Yes; No and Cancel both dismiss it.
    /// </summary>
    public enum MsgBoxResult
    {
        Ok,
        Yes,
        No,
        Cancel
    }
}
