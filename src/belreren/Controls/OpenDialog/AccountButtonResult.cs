/*
 * Three button outcomes, Yes, No and Cancel, implicitly numbered 0 to 2.
 */
namespace belreren.Controls.OpenDialog
{
    public enum AccountButtonResult
    {
        Yes,
        No,
        Cancel
    }
}
