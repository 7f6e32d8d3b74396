using System.Collections.Generic;

namespace ShiftPattern
{
    public class ShiftGraph
    {
        public Cell center;
        // Gear number of each gear cell; unlabelled cells are neutral.
        public Dictionary<Cell, int> labels = new Dictionary<Cell, int>();
        // For each cell, its neighbours, keyed and valued by the neighbour's cell.
        public Dictionary<Cell, Dictionary<Cell, Cell>> adjacency = new Dictionary<Cell, Dictionary<Cell, Cell>>();

        public bool HasLabel(Cell cell)
        {
            return labels.ContainsKey(cell);
        }
    }
}

namespace ShiftPattern
{
    public static class ShiftGraphExtensions
    {
        /// <summary>
        /// The gear of a cell, or the default for an unlabelled one.
        /// </summary>
        public static int GetValueOrDefault(this Dictionary<Cell, int> labels, Cell cell, int defaultValue = 0)
        {
            return labels.TryGetValue(cell, out var gear) ? gear : defaultValue;
        }
    }
}
