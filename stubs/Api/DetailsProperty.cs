// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.

namespace Assemble.Public.Data.Details
{
    public class DetailsProperty
    {
        public enum DetailsPropertySources
        {
            Model,
            User
        }
        /// <summary>
        /// The property id.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The property name shown to the user.
        /// </summary>
        public string Label { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// "numeric" for numeric properties.
        /// </summary>
        public string Mask { get; set; }
        public bool IsNumeric { get; set; }
    }
}
