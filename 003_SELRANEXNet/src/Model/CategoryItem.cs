namespace SELRANEX.Net.Model
{
    /// <summary>
    /// An entry of an ItemCategory; nothing reads or fills entries yet.
    /// </summary>
    public class CategoryItem
    {
    }
}
