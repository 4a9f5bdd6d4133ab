/*
 * Mirrors a full product list into the database, keyed by product code. Stored products whose code
 * is absent from the incoming list are deleted and saved first. Each incoming DTO then updates its
 * matching row or adds a new one, and a second save commits those changes. Errors are logged and
 * reported as a false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vengo;
using DatabaseService;
using NLog;
using MiddlewareService;

namespace Discover.Ui.Extensions
{
    public static class ProductExtension
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Treats productDTOs as the complete catalogue: an empty list deletes every stored product
        /// and still returns true.
        /// </summary>
        public static bool ImportProducts(List<ProductDTO> productDTOs)
        {
            var importSuccess = false;
            try
            {
                using (var db = new EfDbContext())
                {
                    // Load up all existing products to data in memory.
                    var productsToRemove = db.Products.ToList().GroupJoin(productDTOs, p => p.Code, d => d.Code, (p, g) => new { p, g })
                                                         .SelectMany(x => x.g.DefaultIfEmpty(), (d, g1) => new { d, g1 })
                                                         .Where(x => x.g1 == null)
                                                         .Select(x => x.d.p)
                                                         .ToList();

                    // remove dtos that are to be removed
                    if (productsToRemove.Any())
                    {
                        db.Products.RemoveRange(productsToRemove);
                        // Saved on its own, so deletions stay committed even if the update pass
                        // below throws and the method returns false.
                        db.SaveChanges();
                    }

                    foreach (var importProduct in productDTOs)
                    {
                        // Queries the database once per DTO; products removed above are no longer
                        // found, and a missing code gets a new row.
                        var product = db.Products.Where(p => p.Code == importProduct.Code).FirstOrDefault();

                        if (product == null)
                        {
                            product = new Product();
                            product.Code = importProduct.Code;
                            db.Products.Add(product);
                        }

                        // Each field below is assigned only when it differs from the stored value.
                        if (product.Name != importProduct.Name)
                        {
                            product.Name = importProduct.Name;
                        }

                        if (product.Area != importProduct.Area)
                        {
                            product.Area = importProduct.Area;
                        }

                        if (product.Deposit != importProduct.Deposit)
                        {
                            product.Deposit = importProduct.Deposit;
                        }

                        if (product.Discount != importProduct.Discount)
                        {
                            product.Discount = importProduct.Discount;
                        }

                        if (product.Fee != importProduct.Fee)
                        {
                            product.Fee = importProduct.Fee;
                        }

                        if (product.Price != importProduct.Price)
                        {
                            product.Price = importProduct.Price;
                        }

                        if (product.TaxRate1 != importProduct.TaxRate1)
                        {
                            product.TaxRate1 = importProduct.TaxRate1;
                        }

                        if (product.HotButton != importProduct.HotButton)
                        {
                            product.HotButton = importProduct.HotButton;
                        }

                        // Barcodes are stored as one comma-separated string. They are sorted, so a
                        // different order in the DTO does not count as a change, and a null or
                        // empty list becomes an empty string. Example: ["B2", "A1"] gives "A1,B2".
                        string barcodes = string.Empty;
                        if (importProduct.Barcodes != null && importProduct.Barcodes.Any())
                        {
                            barcodes = string.Join(",", importProduct.Barcodes.OrderBy(x => x).Select(x => x));
                        }

                        if (product.Barcodes != barcodes)
                        {
                            product.Barcodes = barcodes;
                        }
                    }

                    db.SaveChanges();
                    // Set only after the final save succeeds; any exception before it leaves the
                    // result false.
                    importSuccess = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }
            return importSuccess;
        }
    }
}
