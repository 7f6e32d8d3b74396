namespace ShiftPattern
{
    /// <summary>
    /// A grid position of the shifter; equal cells are equal values, so cells serve as dictionary keys.
    /// </summary>
    public record struct Cell
    {
        public int col;
        public int row;
    }
}
