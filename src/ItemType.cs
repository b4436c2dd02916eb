public enum ItemType
{
    DoubleJump,
    Bowling,
    Weapon
}
