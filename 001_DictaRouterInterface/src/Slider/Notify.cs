namespace DictaRouterInterface.Slider
{
    /// <summary>
    /// One toast of the Notification window (its template binds Id, Title, ImageUrl, Message and Colour).
    /// </summary>
    public class Notify
    {
        /// <summary>
        /// These are plain properties without change notification, so a change after the toast is
        /// bound does not update it.
        /// </summary>
        public int Id { get; set; }
        public string Title { get; set; }
        public string ImageUrl { get; set; }
        public string Message { get; set; }
        public string Colour { get; set; }
    }
}
