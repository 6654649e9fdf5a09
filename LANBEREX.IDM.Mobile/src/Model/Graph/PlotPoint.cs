namespace LANBEREX.IDM.Mobile.Model.Graph
{
    /// <summary>
    /// A chart point that keeps its source value, so a tapped point can be traced back to its data.
    /// </summary>
    public class PlotPoint<T>
    {
        /// <summary>
        /// The X coordinate when plotting this point in its chart view
        /// </summary>
        public float X { get; set; }
        /// <summary>
        /// The Y coordinate when plotting this point in its chart view
        /// </summary>
        public float Y { get; set; }
        /// <summary>
        /// Underlying data for this plot point object
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// X and Y default to 0 so the point can be created before layout sets its position.
        /// </summary>
        public PlotPoint(T value, float x = 0.0f, float y = 0.0f)
        {
            Value = value;
            X = x;
            Y = y;
        }
    }
}
