/*
 * Planogram slot entity. CheckInventory looks up its product by ProductCode, counts matching sale
 * lines sold since FillDate, and compares the count with Par.
 */
using System;

namespace DatabaseService
{
    public class PlanogramSlot
    {
        public int Id { get; set; }

        public int SlotNum { get; set; }

        public string ProductCode { get; set; }

        public bool Active { get; set; }

        public int Par { get; set; }

        public DateTime FillDate { get; set; }

        public DateTime Created { get; set; }

        public DateTime LastUpdated { get; set; }
    }
}
