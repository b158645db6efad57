// Stand-in for Glimpse.Core (the Glimpse host runtime, not served by NuGet): the builder of a tab's layout.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Glimpse.Core.Tab.Assist
{
    /// <summary>
    /// Builds a tab's layout: keyed sections, or rows of cells.
    /// </summary>
    public class TabLayout
    {
        private readonly Dictionary<string, TabLayout> _sections = new Dictionary<string, TabLayout>();
        private readonly List<TabLayoutRow> _rows = new List<TabLayoutRow>();

        /// <summary>
        /// Creates an empty layout.
        /// </summary>
        public static TabLayout Create()
        {
            return new TabLayout();
        }

        /// <summary>
        /// Lays out the data under <paramref name="key"/> with <paramref name="layout"/>.
        /// </summary>
        public TabLayout Cell(string key, TabLayout layout)
        {
            _sections[key] = layout;
            return this;
        }

        /// <summary>
        /// Adds a row, whose cells <paramref name="row"/> adds.
        /// </summary>
        public TabLayout Row(Action<TabLayoutRow> row)
        {
            var tabLayoutRow = new TabLayoutRow();
            row(tabLayoutRow);
            _rows.Add(tabLayoutRow);
            return this;
        }

        /// <summary>
        /// Builds the layout as dictionaries and lists: keyed sections, else a list of rows, each a list of cells.
        /// </summary>
        public object Build()
        {
            if (_sections.Count > 0)
            {
                return _sections.ToDictionary(o => o.Key, o => o.Value.Build());
            }
            return _rows.Select(o => o.Cells.Select(c => c.Build()).ToList()).ToList();
        }
    }

    /// <summary>
    /// A row of a tab's layout.
    /// </summary>
    public class TabLayoutRow
    {
        internal readonly List<TabLayoutCell> Cells = new List<TabLayoutCell>();

        /// <summary>
        /// Adds a cell that shows the data under <paramref name="key"/>.
        /// </summary>
        public TabLayoutCell Cell(string key)
        {
            var cell = new TabLayoutCell(key);
            Cells.Add(cell);
            return cell;
        }
    }

    /// <summary>
    /// A cell of a tab's layout.
    /// </summary>
    public class TabLayoutCell
    {
        private readonly Dictionary<string, object> _cell = new Dictionary<string, object>();

        internal TabLayoutCell(string key)
        {
            _cell["data"] = key;
        }

        /// <summary>
        /// Sets the cell's title.
        /// </summary>
        public TabLayoutCell WithTitle(string title)
        {
            _cell["title"] = title;
            return this;
        }

        /// <summary>
        /// Sets the text shown after the cell's value.
        /// </summary>
        public TabLayoutCell Suffix(string suffix)
        {
            _cell["suffix"] = suffix;
            return this;
        }

        /// <summary>
        /// Lays out the cell's value with <paramref name="layout"/>.
        /// </summary>
        public TabLayoutCell SetLayout(TabLayout layout)
        {
            _cell["layout"] = layout;
            return this;
        }

        internal Dictionary<string, object> Build()
        {
            return _cell.ToDictionary(o => o.Key, o => o.Value is TabLayout ? ((TabLayout)o.Value).Build() : o.Value);
        }
    }
}
