namespace RalviDor
{
    /// <summary>
    /// One entry of the priority combo list of the grid: the value written into the file name
    /// (PriorityName), its display text (PriorityInfo) and the key of its picture (PriorityPicture).
    /// </summary>
    public class PriorityValue
    {
        /// <summary>
        /// Plain values with no checks; any of the three may be null.
        /// </summary>
        public string PriorityName { get; set; }
        public string PriorityInfo { get; set; }
        public string PriorityPicture { get; set; }
    }
}
