using System.Collections.Generic;

namespace ShiftPattern
{
    public static class ShiftPatternGenerator
    {
        /// <summary>
        /// Builds an H-pattern: neutral at the centre on a rail along the centre row, gates two columns apart
        /// centred on it, and from each gate an arm up to one gear and an arm down to the next. The last gate
        /// of an odd count has only its upper arm.
        /// </summary>
        public static ShiftGraph GenerateComplete(int width, int height, int gearCount, bool oddGearsUp)
        {
            var graph = new ShiftGraph { center = new Cell { col = width / 2, row = height / 2 } };
            int gateCount = (gearCount + 1) / 2;
            int firstGate = graph.center.col - (gateCount - 1);
            int armLength = height / 2 - 1;

            var cells = new HashSet<Cell>();
            for (int col = firstGate; col <= firstGate + 2 * (gateCount - 1); col++)
            {
                cells.Add(new Cell { col = col, row = graph.center.row });
            }

            for (int gear = 1; gear <= gearCount; gear++)
            {
                bool odd = gear % 2 == 1;
                int direction = odd == oddGearsUp || odd && gear == gearCount ? 1 : -1;
                int col = firstGate + 2 * ((gear - 1) / 2);
                for (int step = 1; step <= armLength; step++)
                {
                    cells.Add(new Cell { col = col, row = graph.center.row + direction * step });
                }
                graph.labels[new Cell { col = col, row = graph.center.row + direction * armLength }] = gear;
            }

            foreach (var cell in cells)
            {
                var neighbours = new Dictionary<Cell, Cell>();
                foreach (var next in new[]
                         {
                             new Cell { col = cell.col - 1, row = cell.row }, new Cell { col = cell.col + 1, row = cell.row },
                             new Cell { col = cell.col, row = cell.row - 1 }, new Cell { col = cell.col, row = cell.row + 1 },
                         })
                {
                    if (cells.Contains(next)) neighbours[next] = next;
                }
                graph.adjacency[cell] = neighbours;
            }

            return graph;
        }
    }
}
