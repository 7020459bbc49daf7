/// <summary>
/// Kinds of damage, one for each repair room the Level builds.
/// </summary>
public enum DamageType
{
    Hull,
    Engine
}
