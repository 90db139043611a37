namespace belreren.Controls.MessageBox
{
    /// <summary>
    /// OkOnly is the only layout, used for validation errors.
    /// </summary>
    public enum MessageBoxId
    {
        OkOnly
    }
}
