/*
 * Plain data holder with no DbSet in EfDbContext: a product id, names and a sort order.
 */
namespace DatabaseService
{
    public class HotButton
    {
        public int ProductId { get; set; }
        public string ShortName { get; set; }
        public string GlyphiconName { get; set; }
        public int SortOrder { get; set; }
    }
}
