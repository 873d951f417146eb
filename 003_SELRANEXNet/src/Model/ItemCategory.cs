/*
 * Groups a list of CategoryItem entries under a name and index, with two visibility flags.
 */
using System;
using System.Collections.Generic;

namespace SELRANEX.Net.Model
{
    public class ItemCategory
    {
        public int Index { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Null until assigned; no list is created here.
        /// </summary>
        public List<CategoryItem> CategoryItems { get; set; }
        public bool IsVisible { get; set; } = false;
        public bool ImageVisible { get; set; } = false;
    }
}
