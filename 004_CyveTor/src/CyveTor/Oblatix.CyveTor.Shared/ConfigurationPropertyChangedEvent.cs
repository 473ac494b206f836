namespace Oblatix.CyveTor.Shared
{
    /// <summary>
    /// Represents configuration changed event.
    /// </summary>
    public class ConfigurationPropertyChangedEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationPropertyChangedEvent"/> class.
        /// </summary>
        /// <param name="propertyName">Name of property.</param>
        public ConfigurationPropertyChangedEvent(string propertyName)
        {
            // Holds only a name such as "AutoSync". The new value is read from the Configuration
            // that raised it.
            ChangedProperty = propertyName;
        }

        /// <summary>
        /// Gets name of changed property.
        /// </summary>
        public string ChangedProperty { get; private set; }
    }
}
