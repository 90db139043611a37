namespace belreren.Classes
{
    /// <summary>
    /// Member order fixes the underlying values at 0 to 3.
    /// </summary>
    public enum MathOperation
    {
        Add,
        Subtract,
        Multiply,
        Divide
    }
}
