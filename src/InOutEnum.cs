/// <summary>
/// Marks input or output with the values 1 and 2.
/// </summary>
public enum InOutEnum
{
    Input = 1, Output = 2
}
