using System;
using System.Collections.Generic;

namespace DatabaseService
{
    /// <summary>
    /// A screen layout of products shown on the given Days between StartTime and EndTime.
    /// </summary>
    public class Displayogram
    {
        public int Id { get; set; }

        public string Days { get; set; }

        public bool Default { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public virtual ICollection<DisplayogramSelection> Selections { get; set; }
    }

    /// <summary>
    /// One product at a row and position of a displayogram.
    /// </summary>
    public class DisplayogramSelection
    {
        public int Id { get; set; }

        public int DisplayogramId { get; set; }

        public int Row { get; set; }

        public int Position { get; set; }

        public string ProductCode { get; set; }

        public string AlternateName { get; set; }
    }

    /// <summary>
    /// The kind of kiosk sent on provisioning; an OMNIA unit also downloads planograms, product
    /// images and displayograms.
    /// </summary>
    public enum EquipmentTypes
    {
        OMNIA = 1
    }
}
