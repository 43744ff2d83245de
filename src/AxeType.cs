/// <summary>
/// The axe kinds; AllAxesCheck waits for all three to be broken.
/// </summary>
public enum AxeType
{
    Wood,
    Stone,
    Iron,
}
