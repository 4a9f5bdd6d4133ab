/*
 * Badge entity with a database-generated Id, a badge number and a vend limit.
 */
namespace DatabaseService
{
    public class Badge
    {
        public int Id { get; set; }

        public string BadgeNum { get; set; }

        public int VendLimit { get; set; }
    }
}
