/// <summary>
/// Nests BookType, the set of book kinds, as lowercase enum names.
/// </summary>
public class EnumCollection
{
    public enum BookType
    {
        story,
        topic,
        color,
        letter
    }
}
