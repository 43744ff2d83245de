/// <summary>
/// A NotFound hat shows as ??? on a disabled button.
/// </summary>
public enum HatState
{
    NotFound,
    Found,
}
