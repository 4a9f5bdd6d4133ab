using System.Data.Entity;

namespace DatabaseService
{
    /// <summary>
    /// Entity Framework context for the kiosk's local database. Keys, identity columns and
    /// relations are set in OnModelCreating, not by attributes on the table classes.
    /// </summary>
    public class EfDbContext : DbContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EfDbContext"/> class.
        /// </summary>
        public EfDbContext()
            : base("EfDbConnection")
        {
            // The initializer is registered only by this constructor. The connection-string
            // constructor registers none, so it relies on one already being set for this context
            // type.
            Database.SetInitializer(new DbInitializer<EfDbContext>());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EfDbContext"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public EfDbContext(string connectionString)
            : base(connectionString)
        {
        }

        public DbSet<Badge> Badges { get; set; }

        public DbSet<Balance> Balances { get; set; }

        public DbSet<Bill> Bills { get; set; }

        public DbSet<DataFile> DataFiles { get; set; }

        public DbSet<Fingerprint> Fingerprints { get; set; }

        public DbSet<Language> Languages { get; set; }

        public DbSet<Message> Messages { get; set; }

        public DbSet<PlanogramSlot> PlanogramSlots { get; set; }

        public DbSet<Product> Products { get; set; }

        public DbSet<ProductImage> ProductImages { get; set; }

        public DbSet<Advertisement> Advertisements { get; set; }

        public DbSet<Displayogram> Displayograms { get; set; }

        public DbSet<DisplayogramSelection> DisplayogramSelections { get; set; }

        public DbSet<Promotion> Promotions { get; set; }

        public DbSet<PromotionProduct> PromotionProducts { get; set; }

        public DbSet<Reload> Reloads { get; set; }

        public DbSet<Sale> Sales { get; set; }

        public DbSet<SaleItem> SaleItems { get; set; }

        public DbSet<Setting> Settings { get; set; }

        public DbSet<Transaction> Transactions { get; set; }

        /// <summary>
        /// Deletes the content downloaded from the middleware or imported from USB (products,
        /// their images and files, adverts, promotions, displayograms); the next updates download
        /// it again. Sales, messages and their snapshots, settings, badges and the planogram stay.
        /// </summary>
        public void ClearContent()
        {
            Database.ExecuteSqlCommand("DELETE FROM DataFiles WHERE Id IN (SELECT DataFileId FROM ProductImages UNION SELECT DataFileGuid FROM Advertisements); DELETE FROM ProductImages; DELETE FROM Advertisements; DELETE FROM Products; DELETE FROM PromotionProducts; DELETE FROM Promotions; DELETE FROM DisplayogramSelections; DELETE FROM Displayograms;");
        }

        /// <summary>
        /// Most tables get a database-generated identity key. DataFile, Language, Advertisement and
        /// Setting do not, so callers must supply those keys before saving.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder mb)
        {
            mb.Entity<Badge>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            mb.Entity<Balance>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            mb.Entity<Bill>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            // The DataFile key is a string with no generated value. Saving two rows with the same
            // Id fails on the key.
            mb.Entity<DataFile>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired();

            mb.Entity<Fingerprint>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            // One key holds a text in each language, so Key and Code together are the key.
            mb.Entity<Language>()
                .HasKey(x => new { x.Key, x.Code })
                .Property(x => x.Key).IsRequired();

            mb.Entity<Message>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            mb.Entity<PlanogramSlot>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            mb.Entity<Product>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            mb.Entity<ProductImage>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            // A ProductImage points at its DataFile through DataFileId, or at none while its
            // download has failed. DataFile keeps no collection back to its images.
            mb.Entity<ProductImage>()
                .HasOptional(x => x.DataFile)
                .WithMany()
                .HasForeignKey(f => f.DataFileId);

            // The Advertisement Id is the middleware's: it is not generated, so callers assign it.
            mb.Entity<Advertisement>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);

            // The foreign key to DataFile is the string DataFileGuid. The file may come later
            // (the middleware saves the advert first), so the DataFile is optional.
            mb.Entity<Advertisement>()
                .HasOptional(x => x.DataFile)
                .WithMany()
                .HasForeignKey(f => f.DataFileGuid);

            mb.Entity<Displayogram>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            // Deleting a Displayogram also deletes its selections.
            mb.Entity<Displayogram>()
                .HasMany(x => x.Selections)
                .WithRequired()
                .HasForeignKey(x => x.DisplayogramId)
                .WillCascadeOnDelete();

            mb.Entity<DisplayogramSelection>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            mb.Entity<Reload>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            mb.Entity<Sale>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            // Deleting a Sale also deletes its SaleItems, and every SaleItem needs a parent Sale.
            mb.Entity<Sale>()
                .HasMany(x => x.SaleItems)
                .WithRequired(x => x.Sale)
                .HasForeignKey(x => x.SaleId)
                .WillCascadeOnDelete();

            mb.Entity<SaleItem>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            // Indexes SaleId so a sale's items can be loaded without scanning every item.
            mb.Entity<SaleItem>()
                .Property(x => x.SaleId)
                .HasColumnAnnotation("Index", new System.Data.Entity.Infrastructure.Annotations.IndexAnnotation(new System.ComponentModel.DataAnnotations.Schema.IndexAttribute("IX_SaleItems_SaleId")));

            mb.Entity<Setting>()
                .HasKey(x => x.Name)
                .Property(x => x.Name).IsRequired();

            mb.Entity<Transaction>()
                .HasKey(x => x.Id)
                .Property(x => x.Id).IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
        }
    }
}
